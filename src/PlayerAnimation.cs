/*
 * Drives the player's legacy Animation component from gameplay calls such as run, slide, jump,
 * lane switch, stumble, shoot, fail and continue. Start assigns layers so stumbles and switches
 * (10), fail poses (20) and continue poses (25) take priority over the run. Most methods stop or
 * cross-fade into a one-off clip and queue the Nav_F run behind it. The returned state is kept in
 * navState so Set_Nav_Speed can change the speed of the run that is actually playing.
 */
using UnityEngine;

public class PlayerAnimation : MonoBehaviour
{
    private bool _shooting = false;
    private bool _oldDevice = false;
    /// <summary>
    /// Holds the queued Nav_F state from the latest call that queued the run. It stays unset until
    /// such a call happens.
    /// </summary>
    AnimationState navState;

    public float navSpeed = 1.0f;
    // Use this for initialization
    void Start()
    {
        // When states on several layers play together, the higher layer takes priority. These
        // one-off clips therefore sit above the run on the default layer 0.
        animation.animatePhysics = true;
        animation["Nav_Stumble"].layer = 10;
        animation["Nav_Stumble_Left"].layer = 10;
        animation["Nav_Stumble_Right"].layer = 10;

        animation["Nav_Switch_L"].layer = 10;
        animation["Nav_Switch_R"].layer = 10;
        
        // --- Failing additive animations...
        animation["Nav_Fail_Over"].layer = 20;
        animation["Nav_Fail_Back"].layer = 20;
        animation["Nav_Fail_Fall"].layer = 20;
        animation["Nav_Fail_Left"].layer = 20;
        animation["Nav_Fail_Right"].layer = 20;

        // --- Continue additive animations...
        animation["Nav_Continue_Idle"].layer = 25;
        animation["Nav_Continue_Entry"].layer = 25;
    }

    public void Play_Idle()
    {
        animation.Stop();
		
        // PlayQueued returns its own state for the queued clip, so the speed is set on that state
        // and not only on the named Nav_F.
        navState = animation.PlayQueued("Nav_F");
		navState.speed = navSpeed;
    }

    public void Play_Stand()
    {
        animation.Stop();
        animation.Play("Nav_StartIdle");
    }

    public void Play_Start()
    {
        animation.Stop();
        animation.Play("Nav_Run_Start");
        navState = animation.PlayQueued("Nav_F");
		navState.speed = navSpeed;
    }

    public void Play_Jump(bool withJump)
    {
		animation.CrossFade("Jump_Up",0.15f);
    }

	public void Play_Slide()
	{
		// A second slide during a slide restarts Nav_Slide_Again. Stopping it first rewinds it, so
		// the cross-fade starts from its beginning.
		if (animation.IsPlaying("Nav_Slide") || animation.IsPlaying("Nav_Slide_Again"))
		{
            animation.Stop("Nav_Slide_Again");
            animation.CrossFade("Nav_Slide_Again",0.2f);
		}
		else
		{
			animation.Play("Nav_Slide");
		}
		navState = animation.PlayQueued("Nav_F");
		navState.speed = navSpeed;		
	}

    public void Play_ShootNav(bool enable)
    {
        _shooting = enable;
        if (enable)
        {
            animation.CrossFade("Nav_Shooting", 0.2f);
        }
        else
        {
            animation.CrossFade("Nav_F", 0.2f);
        }        
    }

    public void Play_ShootLeft()
    {
        animation.Stop();
        animation.Play("Nav_Shoot_Left");
        animation.PlayQueued("Nav_Shooting");
    }

    public void Play_ShootUp()
    {
        animation.Stop();
        animation.Play("Nav_Shoot_Up");
        animation.PlayQueued("Nav_Shooting");
    }

    public void Play_ShootRight()
    {
        animation.Stop();
        animation.Play("Nav_Shoot_Right");
        animation.PlayQueued("Nav_Shooting");
    }

	public void Play_Stumble(int dir)
	{
        switch (dir)
        {
		// -1 plays the left stumble, 0 the plain one and 1 the right one. Any other value plays
		// nothing.
		case -1:
			animation.Stop("Nav_Stumble_Left");
			animation.CrossFade("Nav_Stumble_Left",0.1f);
			break;
		case 0:
				animation.Stop("Nav_Stumble");
				animation.CrossFade("Nav_Stumble",0.15f);
			break;
		case 1:
			animation.Stop("Nav_Stumble_Right");
			animation.CrossFade("Nav_Stumble_Right",0.1f);
			break;
		}
	}
	
	public void Play_Switch(int dir)
	{
		// --- cancel other switch animations to prevent stiff twisting
		animation.Stop("Nav_Switch_L");
		animation.Stop("Nav_Switch_R");
		
		// Switch clips are skipped while landing or sliding, so those clips are not overridden by
		// the higher switch layer.
		if (!animation.IsPlaying("Jump_Land") && !animation.IsPlaying("Nav_Slide") && !animation.IsPlaying("Nav_Slide_Again"))
		{
			if (dir < 0)
			{
				animation.CrossFade("Nav_Switch_L", 0.1f);
			}
			else
			{
				animation.CrossFade("Nav_Switch_R", 0.1f);
			}
		}
	}
	
	public void Play_Land()
	{
        animation.Play("Jump_Land");
		// _shooting is set by Play_ShootNav, so after landing the player returns to the shooting
		// loop if shooting was on.
		if(_shooting)
		{
			animation.CrossFadeQueued("Nav_Shooting",0.2f);
		}
		else
		{
        	navState = animation.CrossFadeQueued("Nav_F",0.2f);
			navState.speed = navSpeed;
		}
	}

	public void Play_Continue(bool idle)
	{
        animation.Stop();
        if (idle)
        {
		    animation.Play("Nav_Continue_Idle");			
        }
        else
        {
            animation.Play("Nav_Continue_Entry");
            navState = animation.CrossFadeQueued("Nav_F", 0.1f);
			navState.speed = navSpeed;
        }
	}
	
	public void FootStep()
	{
        if (!_oldDevice)
        {
            AudioManager.Instance.PlayAudio(AudioManager.SourceType.FOOTSTEP, "footstep", false, 1.0f);
        }
	}
	
	public void Set_Nav_Speed(float speed = 1.0f)
	{
		navSpeed = speed;
		// --- adjust the animation-- 
		animation["Nav_F"].speed = navSpeed;
		// An AnimationState converts to false when none is held, so the speed of the queued run
		// changes only once one exists.
		if (navState) { //SETS ANIMATION TO CURRENT STATE
			navState.speed = navSpeed;
		}
		
	}
	
	#region - Fail

	public void Play_Bail(int type) {

		animation.Stop();
		
		switch (type) {
			case 0 :
			animation.CrossFade("Nav_Fail_Over", 0.15f);
			break;

			case 1 :
			animation.CrossFade("Nav_Fail_Back", 0.15f);

			break;

			case 2 :
			animation.CrossFade("Nav_Fail_Fall", 0.25f);
			break;

			case 3 :
			animation.CrossFade("Nav_Fail_Left", 0.15f);
			break;

			// Types 4 and 5 share the right-side fail. Any value outside 0 to 5 stops everything
			// and plays nothing.
			case 4 :
			case 5 :
			animation.CrossFade("Nav_Fail_Right", 0.15f);
			break;
		}

	}

	#endregion
}
