/*
 * Bootstraps a scene started directly: instantiates the GameManager and UIManager prefabs when
 * their singletons are missing and a prefab is assigned, then destroys its own GameObject.
 */
using UnityEngine;

public class DevLoader : MonoBehaviour 
{
	public GameObject GameManagerPrefab;
	public GameObject UIManagerPrefab;

	void Awake() 
	{
		if(GameManager.Instance == null && GameManagerPrefab != null)
		{
			Debug.LogWarning("GameManager not found.  Instantiating...");
			Instantiate( GameManagerPrefab );
		}
		
		if( UIManager.Instance == null && UIManagerPrefab != null )
		{
			Debug.LogWarning( "UIManager not found.  Instantiating...");
			Instantiate( UIManagerPrefab );
		}

		Destroy( this.gameObject );
	}

	void OnDestroy()
	{
	}
}
