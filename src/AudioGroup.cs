/*
 * Inspector-editable set of clips sharing one volume, keyed by groupID.
 */
using UnityEngine;

[System.Serializable]
public class AudioGroup
{
	public string groupID;
	public float volume;
	
	public AudioClip[] clips;
}
