/*
 * Keeps the latest player instance and caches its sibling PlayerPhysics, PlayerAnimation and
 * PlayerInput in Awake so other code can reach them through Instance. Each getter returns null if
 * that component is missing.
 */
using UnityEngine;

using Welderix.Util;

public class PlayerController : MonoBehaviour
{
	// --- components - physics
	private PlayerPhysics _physics;
	public PlayerPhysics playerPhysics 
	{
		get { return(_physics); }
	}

	// --- components - input
	private PlayerInput _input;
	public PlayerInput playerInput 
	{
		get { return(_input); }
	}

	// --- components - animation
	private PlayerAnimation _anim;
	public PlayerAnimation playerAnim 
	{
		get { return(_anim); }
	}


	// --- singleton...
	private static PlayerController _instance;
	public static PlayerController Instance
	{
		get { return(_instance); }
	}

	// Use this for initialization
	void Awake() {

		_instance = this;

		// --- cache components...
		_physics = GetComponent<PlayerPhysics> ();
		_anim = GetComponent<PlayerAnimation> ();
		_input = GetComponent<PlayerInput> ();
	}
}
