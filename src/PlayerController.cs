/*
 * Drives a 2D character from Unity's Input axes and buttons through a Prime31
 * CharacterController2D, playing Animator states by name. Awake derives gravity and two jump
 * speeds from the height and apex-time fields. Each Update turns input into a horizontal target
 * and a vertical velocity, eases toward the target, adds gravity, moves, then reads back the
 * controller's velocity. The isMoveBusy and isDashBusy flags are shared with two timer coroutines,
 * which lock input during a slide or backward dash and release it in stages.
 */
using UnityEngine;
using System.Collections;
using InControl;
using Com.LuisPedroFonseca.ProCamera2D;

public class PlayerController : MonoBehaviour {

	private float maxJumpVelocity;
	private float minJumpVelocity;

	public float runSpeed = 8f;
	public float groundDamping = 20f;
	public float inAirDamping = 5;
	public float maxJumpHeight = 4;
	public float minJumpHeight = 1;
	public float timeToJumpApex = .4f;
	public float moveSpeed = 5;
	public float dashSpeed = 8;
	private float gravity = -25;

	private bool isDucking;
	private bool isMoveBusy;
	private bool isDashBusy;

	[HideInInspector]
	private float normalizedHorizontalSpeed;

	private Prime31.CharacterController2D _controller;
	private Animator _animator;
	private RaycastHit2D _lastControllerColliderHit;
	private Vector3 _velocity;

	// Use this for initialization
	void Awake () {
		
		_animator = GetComponent<Animator> ();
		_controller = GetComponent<Prime31.CharacterController2D>();
		
		// listen to some events for illustration purposes
		_controller.onControllerCollidedEvent += onControllerCollider;
		_controller.onTriggerEnterEvent += onTriggerEnterEvent;
		_controller.onTriggerExitEvent += onTriggerExitEvent;

		// With the defaults, maxJumpHeight 4 and timeToJumpApex 0.4 give gravity -8/0.16 = -50,
		// maxJumpVelocity 50 × 0.4 = 20 and minJumpVelocity sqrt(2 × 50 × 1) = 10.
		gravity = -(2 * maxJumpHeight) / Mathf.Pow (timeToJumpApex, 2);
		maxJumpVelocity = Mathf.Abs (gravity) * timeToJumpApex;
		minJumpVelocity = Mathf.Sqrt (2 * Mathf.Abs (gravity) * minJumpHeight);
			
	}
	
	// Update is called once per frame
	void Update () {
	
		// Reset Y velocity on ground, only if not jumping
		if( _controller.isGrounded ) {
			_velocity.y = 0;
		}

		// Input Management
		if( !isMoveBusy ) {
			if( _controller.isGrounded && Input.GetAxisRaw ("Vertical") < 0 ) { // Ducking

				if( !isDucking )
					isDucking = true;

				normalizedHorizontalSpeed = 0;
				_animator.Play (Animator.StringToHash ("Duck"));
	
				// Swap Sprite Direction
				if (Input.GetAxisRaw ("Horizontal") > 0) {
					if (transform.localScale.x < 0)
						transform.localScale = new Vector3 (-transform.localScale.x, transform.localScale.y, transform.localScale.z);
				} else if (Input.GetAxisRaw ("Horizontal") < 0) {
					if (transform.localScale.x > 0)
						transform.localScale = new Vector3 (-transform.localScale.x, transform.localScale.y, transform.localScale.z);
				}

				// While ducking, Jump drops through a one-way platform; on other ground it starts
				// a forward slide, unless a dash or slide is still cooling down.
				if( Input.GetButtonDown ("Jump") ){ // Jump through
					if (_controller.isPlatform) {
						// Grounded velocity.y was just set to 0, so at 60 fps this gives about
						// -0.83, times 5 is about -4.2, before Update adds gravity again.
						_velocity.y += gravity * Time.deltaTime;
						_velocity.y *= 5;
						_controller.ignoreOneWayPlatformsThisFrame = true;

						_animator.Play (Animator.StringToHash ("Jump"));
					} else if( !isDashBusy ){ // Slide
						// Cancel movement
						isMoveBusy = true;
						isDashBusy = true;
						if (transform.localScale.x > 0) {
							normalizedHorizontalSpeed = 1;
						} else {
							normalizedHorizontalSpeed = -1;
						}
						runSpeed = dashSpeed;
						StartCoroutine (slideTimer ());
					}
				}
			} else { // Standard
				if(isDucking && _controller.isGrounded) {
					isDucking = false;
				}

				// Movement
				if (Input.GetAxisRaw ("Horizontal") > 0) {
					normalizedHorizontalSpeed = 1;
					if (transform.localScale.x < 0)
						transform.localScale = new Vector3 (-transform.localScale.x, transform.localScale.y, transform.localScale.z);

					if( _controller.isGrounded ) { _animator.Play (Animator.StringToHash ("Run")); }
				
				} else if (Input.GetAxisRaw ("Horizontal") < 0) {
					normalizedHorizontalSpeed = -1;
					if (transform.localScale.x > 0)
						transform.localScale = new Vector3 (-transform.localScale.x, transform.localScale.y, transform.localScale.z);

					if( _controller.isGrounded ) { _animator.Play (Animator.StringToHash ("Run")); }
				} else {
					normalizedHorizontalSpeed = 0;

					if( _controller.isGrounded ) { _animator.Play (Animator.StringToHash ("Idle")); }
				}

				// Jumping
				if (_controller.isGrounded && Input.GetButtonDown ("Jump")) {
					_velocity.y = maxJumpVelocity;
					_animator.Play (Animator.StringToHash ("Jump"));
				}
				// Releasing Jump early caps upward speed at minJumpVelocity, which makes the short
				// hop.
				if (Input.GetButtonUp ("Jump") && _velocity.y > minJumpVelocity) {
					_velocity.y = minJumpVelocity;
				}

				// Dashing
				if ( _controller.isGrounded && Input.GetButtonDown ("Fire3") && !isDashBusy ) {

					// Cancel movement
					isMoveBusy = true;
					isDashBusy = true;
					// A sprite facing right (positive x scale) moves at -1, so this dash goes
					// backward.
					if (transform.localScale.x < 0) {
						normalizedHorizontalSpeed = 1;
					} else {
						normalizedHorizontalSpeed = -1;
					}
					runSpeed = dashSpeed;
					StartCoroutine (dashTimer ());
				}
			}
		}
			
		// Once airborne during a dash or slide, the horizontal target drops to zero.
		if( !_controller.isGrounded && isDashBusy ){
			normalizedHorizontalSpeed = 0;
			_animator.Play (Animator.StringToHash ("Jump"));
		}
		var smoothedMovementFactor = _controller.isGrounded ? groundDamping : inAirDamping; // how fast do we change direction?	

		// Horizontal movement
		_velocity.x = Mathf.Lerp (_velocity.x, normalizedHorizontalSpeed * runSpeed, Time.deltaTime * smoothedMovementFactor);

		// Gravity
		_velocity.y += gravity * Time.deltaTime;

		// Move Controllers
		_controller.move (_velocity * Time.deltaTime);

		// grab our current _velocity to use as a base for all calculations
		_velocity = _controller.velocity;
	}


	#region Event Listeners

	void onControllerCollider(RaycastHit2D hit)
	{
		// bail out on plain old ground hits cause they arent very interesting
		if (hit.normal.y == 1f)
			return;
	}

	void onTriggerEnterEvent( Collider2D col )
	{
		Debug.Log( "onTriggerEnterEvent: " + col.gameObject.name );
	}

	void onTriggerExitEvent( Collider2D col )
	{
		Debug.Log( "onTriggerExitEvent: " + col.gameObject.name );
	}

	#endregion

	/// <summary>
	/// Input is locked for 0.3 s, then runSpeed goes back to moveSpeed; another dash is allowed 0.8
	/// s after the start.
	/// </summary>
	IEnumerator dashTimer() {
		yield return new WaitForSeconds (0.3f);
		runSpeed = moveSpeed;
		isMoveBusy = false;
		yield return new WaitForSeconds (0.5f);
		isDashBusy = false;
	}

	/// <summary>
	/// The slide keeps its speed for 0.3 s, then stops and shows Idle; input is freed at 0.8 s and
	/// another slide or dash is allowed at 1.3 s.
	/// </summary>
	IEnumerator slideTimer() {
		yield return new WaitForSeconds (0.3f);
		normalizedHorizontalSpeed = 0;
		_animator.Play (Animator.StringToHash ("Idle"));
		yield return new WaitForSeconds (0.5f);
		runSpeed = moveSpeed;
		isMoveBusy = false;
		yield return new WaitForSeconds (0.5f);
		isDashBusy = false;
	}
}
