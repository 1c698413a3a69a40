/*
 * Shows a gesture prompt when the player reaches it. Each swipe direction plays the same interface
 * sound and its own tutorial effect at a fixed offset. The object never sets Activated or turns
 * off a collider, so every activation replays the prompt, and reset has nothing to restore.
 */
using UnityEngine;

public class TutorialObject : _TriggeredObject {
	
	public enum swipeDirection {
		
		T_SWIPE_UP = 0,
		T_SWIPE_DOWN,
		T_SWIPE_LEFT,
		T_SWIPE_RIGHT,
	}
	
	public swipeDirection tutorialType;
	
	public override void ActivateObject (PlayerPhysics player)
	{
		switch (tutorialType) {
			case swipeDirection.T_SWIPE_UP :
                AudioManager.Instance.PlayAudio(AudioManager.SourceType.USERINTERFACETRANSITION, "gestureanim",false,1f);
				EffectsManager.Instance.PlayTutorialEffect("VFX_TutorialSwipeUp", 
				                                           new Vector3(0f,-0.7f,1.575f));
			break;
		
			case swipeDirection.T_SWIPE_DOWN :
                AudioManager.Instance.PlayAudio(AudioManager.SourceType.USERINTERFACETRANSITION, "gestureanim", false, 1f);
				EffectsManager.Instance.PlayTutorialEffect("VFX_TutorialSwipeDown", 
				                                           new Vector3(0,0.55f,1.575f));
			break;
			
			case swipeDirection.T_SWIPE_LEFT :
                AudioManager.Instance.PlayAudio(AudioManager.SourceType.USERINTERFACETRANSITION, "gestureanim", false, 1f);
				// The left and right prompts use mirrored x offsets of 0.375 and -0.375. All four
				// prompts share the z offset of 1.575.
				EffectsManager.Instance.PlayTutorialEffect("VFX_TutorialSwipeLeft", 
				                                           new Vector3(.375f,0,1.575f));
				
			break;
			
			case swipeDirection.T_SWIPE_RIGHT :
                AudioManager.Instance.PlayAudio(AudioManager.SourceType.USERINTERFACETRANSITION, "gestureanim", false, 1f);
				EffectsManager.Instance.PlayTutorialEffect("VFX_TutorialSwipeRight", 
				                                           new Vector3(-0.375f,0f,1.575f));

			break;
		}
	}
	
	public override void ResetObject ()
	{
	}
}
