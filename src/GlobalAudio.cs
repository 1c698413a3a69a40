/*
 * Turns nine inspector-filled AudioGroup arrays into dictionaries keyed by groupID for gameplay
 * sound lookup. The public dictionaries stay null until Initialize runs, and each run rebuilds all
 * nine from the arrays.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalAudio : MonoBehaviour
{
	public AudioGroup[] _playerActionSFX;
	public AudioGroup[] _playerAmbientSFX;
	public AudioGroup[] _playerStateSFX;
	public AudioGroup[] _enviroSFX;
	public AudioGroup[] _obstacleSFX;
	public AudioGroup[] _collectibleSFX;
	public AudioGroup[] _materialSFX;
	public AudioGroup[] _powerupSFX;
	public AudioGroup[] _footstepSFX;
	
	public Dictionary<string,AudioGroup> PlayerActionSFX;
	public Dictionary<string,AudioGroup> PlayerAmbientSFX;
	public Dictionary<string,AudioGroup> PlayerStateSFX;
	public Dictionary<string,AudioGroup> EnviroSFX;
	public Dictionary<string,AudioGroup> ObstacleSFX;
	public Dictionary<string,AudioGroup> CollectibleSFX;
	public Dictionary<string,AudioGroup> MaterialSFX;
	public Dictionary<string,AudioGroup> PowerupSFX;
	public Dictionary<string,AudioGroup> FootstepSFX;

	public void Initialize() 
	{
		// Each call replaces the earlier dictionary, so running Initialize again picks up edited
		// arrays.
		LoadDictionary(ref PlayerActionSFX, _playerActionSFX);
		LoadDictionary(ref PlayerAmbientSFX, _playerAmbientSFX);
		LoadDictionary(ref PlayerStateSFX, _playerStateSFX);
		LoadDictionary(ref EnviroSFX, _enviroSFX);
		LoadDictionary(ref ObstacleSFX, _obstacleSFX);
		LoadDictionary(ref CollectibleSFX, _collectibleSFX);
		LoadDictionary(ref MaterialSFX, _materialSFX);
		LoadDictionary(ref PowerupSFX, _powerupSFX);
		LoadDictionary(ref FootstepSFX, _footstepSFX);
	}
	
	void LoadDictionary(ref Dictionary<string,AudioGroup> dictionary, AudioGroup[] audioGroups) 
	{
		// The ref parameter lets the new instance land in the field itself. A duplicate groupID
		// makes Add throw ArgumentException and a null array throws in the foreach, leaving later
		// tables unbuilt.
		dictionary = new Dictionary<string, AudioGroup>();
		foreach (AudioGroup group in audioGroups) 
		{
			dictionary.Add(group.groupID, group);
		}
	}
}
