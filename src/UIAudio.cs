/*
 * Builds groupID-keyed dictionaries from four interface and music group arrays; they stay null
 * until Initialize runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAudio : MonoBehaviour
{	
	public AudioGroup[] _userInterfaceSFX;
	public AudioGroup[] _userInterfaceInGameSFX;
	public AudioGroup[] _userInterfaceTransitionSFX;
	public AudioGroup[] _musicSFX;
	
	public Dictionary<string,AudioGroup> UISFX;
	public Dictionary<string,AudioGroup> UIInGameSFX;
	public Dictionary<string,AudioGroup> UITransitionSFX;
	public Dictionary<string,AudioGroup> MusicSFX;

	public void Initialize() 
	{
		LoadDictionary(ref UISFX, _userInterfaceSFX);
		LoadDictionary(ref UIInGameSFX, _userInterfaceInGameSFX);
		LoadDictionary(ref UITransitionSFX, _userInterfaceTransitionSFX);
		LoadDictionary(ref MusicSFX, _musicSFX);
	}
	void LoadDictionary(ref Dictionary<string,AudioGroup> dictionary, AudioGroup[] audioGroups) 
	{
		dictionary = new Dictionary<string, AudioGroup>();
		foreach (AudioGroup group in audioGroups) 
		{
			// A duplicate or null groupID makes Add throw, so later dictionaries in Initialize
			// stay unbuilt.
			dictionary.Add(group.groupID, group);
		}
	}
}
