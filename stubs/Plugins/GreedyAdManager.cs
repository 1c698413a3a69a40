// Stands in for the GreedyGame SDK's float-ad manager: there is never an ad, so nothing is shown.
using UnityEngine;

namespace GreedyGame.Runtime.Common
{
    public class GreedyAdManager
    {
        public static readonly GreedyAdManager Instance = new GreedyAdManager();

        public void FetchAdHead(string unitId)
        {
            Debug.Log("GreedyGame: no float ad for unit " + unitId);
        }

        public void RemoveAllAdHead()
        {
            Debug.Log("GreedyGame: float ads removed");
        }
    }
}
