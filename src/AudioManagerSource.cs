/*
 * Wraps one AudioSource whose output is the clip's own volume times a manager-level currentVolume,
 * so muting, pausing and AdjustVolume rescale whatever is playing. PlayAudio starts a clip at once
 * and also sets Time.timeScale from the level's pause flag. PlayAudioQueued runs QueueAudio, which
 * waits, fades out the old clip, fades in the new one and may fade it out before its end.
 * PlayAudioQueued, FadeAudio and StopAudio first stop running coroutines, so only the latest one
 * drives the volume.
 */
using UnityEngine;
using System.Collections;

public class AudioManagerSource : MonoBehaviour
{		
	public AudioSource audioSource;
	
	public bool IsPlaying
	{
		get { return audioSource.isPlaying; }
	}
	
	private bool _mute = false;
	public bool Mute
	{
		get { return _mute; }
		set
		{
			_mute = value;
			if(value == false) {
				Debug.Log("Setting source back to "+lastVolume);
				AdjustVolume(lastVolume);
			}
			else {
				// lastVolume holds the level restored on unmute and is shared with PauseAudio.
				lastVolume = currentVolume;
				AdjustVolume(0);
			}
		}
	}		
	
	private bool _paused = false;
	private float lastVolume;
	private float lastTime;
	private float currentClipVolume;
	private float currentVolume = 1;
	bool bPaused;

	public void PlayAudio(AudioClip clip, float volume, bool loop = false, float pitch = 1f) {
		if(LevelManager.Instance != null)
		{
			bPaused = LevelManager.Instance.isGamePaused;
		}
		currentClipVolume = volume;
		audioSource.clip = clip;
		audioSource.loop = loop;
		audioSource.pitch = pitch;
		// Example: volume 0.5 with currentVolume 0.8 plays at 0.4, while currentClipVolume keeps
		// 0.5 so AdjustVolume can rescale later.
		audioSource.volume = volume * currentVolume;
		// bPaused keeps its last value when no LevelManager exists.
		if(bPaused)
		{
			Time.timeScale = 0;
		}
		else
		{
			Time.timeScale = 1;
		}
		audioSource.Play();
		
		if(blastValue)
		{
			Time.timeScale = 0;
		}
	}
	bool blastValue;
	public void PlayAudioQueued(AudioClip clip, float volume, bool loop, float pitch, float fadeIn, float fadeOut, float prevFadeOut, float delay = 0) {
		if(!Mute) {
			currentClipVolume = volume;
			StopAllCoroutines();
			// The target level is fixed at this call; an AdjustVolume during a fade is overwritten
			// by the fade's next step.
			StartCoroutine(QueueAudio(clip, volume*currentVolume, loop, pitch, fadeIn, fadeOut, prevFadeOut, delay));
		}
	}
	
	public void PauseAudio(bool pause) {
		_paused = pause;
		if (pause) {
			lastVolume = currentVolume;
			AdjustVolume(0);
		}
		else{
			AdjustVolume(lastVolume);
		}
	}		
	
	public void StopAudio() {
		StopAllCoroutines();
		audioSource.Stop();
	}
	
	IEnumerator QueueAudio(AudioClip clip, float volume, bool loop, float pitch, float fadeIn, float fadeOut, float prevFadeOut, float delay) {
		if(delay > 0)
			yield return new WaitForSeconds(delay);
			
		if(audioSource.isPlaying && prevFadeOut > 0)
		{
			float vol = audioSource.volume;
			// The step uses one frame's deltaTime and is applied each frame, e.g. volume 1,
			// prevFadeOut 2, deltaTime 0.02 gives -0.01 per frame.
			float volChange = -(audioSource.volume/prevFadeOut)*Time.deltaTime;
			while(audioSource.isPlaying && vol > 0)
			{
				vol += volChange;
				audioSource.volume = vol;
				yield return 0;
			}
		}
		else if(audioSource.isPlaying)
		{
			// Without a fade-out time the old clip is cut at once.
			audioSource.Stop();
		}
		
		if(clip != null)
		{
			audioSource.clip = clip;
			audioSource.loop = loop;
			audioSource.pitch = pitch;
			
			if(fadeIn > 0)
			{
				float vol = audioSource.volume = 0;
				float volChange = (volume/fadeIn)*Time.deltaTime;
				audioSource.Play();
				while(vol < volume)
				{
					vol += volChange;
					audioSource.volume = vol;
					yield return 0;
				}
			}
			else
			{
				audioSource.volume = volume;
				audioSource.Play();
			}
			
			if(fadeOut > 0)
			{
				float vol = audioSource.volume = volume;
				float volChange = (-volume/fadeOut)*Time.deltaTime;
				// Example: a 10 s clip with prevFadeOut 1, fadeIn 1 and fadeOut 2 waits 6 s before
				// fading.
				float waitTime = clip.length-prevFadeOut-fadeIn-fadeOut;
				yield return new WaitForSeconds(waitTime);
				while(vol > 0)
				{
					vol += volChange;
					audioSource.volume = vol;
					yield return 0;
				}
			}
		}
	}
	
	public void FadeAudio(float fade) {
		StopAllCoroutines();
		StartCoroutine("DelayedFadeAudio", fade);
	}
	
	IEnumerator DelayedFadeAudio(float fade) {
		if(fade > 0)
		{
			float vol = audioSource.volume;
			float volChange = (-(audioSource.volume/fade)*Time.deltaTime);
			while(audioSource.isPlaying && vol > 0)
			{
				// While paused the loop waits without lowering volume, so the fade resumes where
				// it stopped.
				if(_paused == false) {
					vol += volChange;
					audioSource.volume = vol;
				}
				yield return 0;
			}
		}
		audioSource.Stop();
	}
	
	public void AdjustVolume(float v) {
		currentVolume = v;
		if(audioSource != null)
		audioSource.volume = currentClipVolume * currentVolume;
	}
}
