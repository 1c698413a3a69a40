// Stands in for the PlayHaven SDK's manager (the "Prefabs/PlayHavenManager" object): purchase tracking requests are logged.
using UnityEngine;

namespace PlayHaven
{
    public class PlayHavenManager : MonoBehaviour
    {
        private static PlayHavenManager _instance;
        public static PlayHavenManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("PlayHavenManager").AddComponent<PlayHavenManager>();
                }
                return _instance;
            }
        }

        void Awake()
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public void ProductPurchaseTrackingRequest(Purchase purchase, PurchaseResolution resolution)
        {
            // Only logs, while PlayHaven's SDK sends this record to its servers.
            Debug.Log("PlayHaven: purchase of " + purchase.quantity + " x " + purchase.productIdentifier + " tracked as " + resolution);
        }
    }
}
