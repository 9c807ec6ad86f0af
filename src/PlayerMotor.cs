/*
 * Runs a move-and-jump loop over a Prime31 CharacterController2D, reading the InControl action set
 * PlayerControls.Default and setting the Animator parameters ground, ducking, vSpeed and speed.
 * Ducking refreshes the controller's ray bounds. Jump while ducking drops through a one-way
 * platform or starts a forward slide, BackSlide starts a backward dash, and Attack and SpellAttack
 * fire triggers. Coroutines hold isMoveBusy, isDashBusy and isAttacking for fixed times.
 * slideTimer also sets isDuckStuck, which keeps the character crouched while the way up is
 * blocked.
 */
using UnityEngine;
using System.Collections;

public class PlayerMotor : MonoBehaviour {

	private float maxJumpVelocity;
	private float minJumpVelocity;
	
	public float runSpeed = 5;
	public float groundDamping = 10f;
	public float inAirDamping = 4;
	public float maxJumpHeight = 4;
	public float minJumpHeight = .5f;
	public float timeToJumpApex = .6f;
	public float moveSpeed = 5;		// the normal movement speed
	public float dashSpeed = 10; 	// character's dash speed
	private float gravity = -25;

	private bool isDucking;
	private bool isDuckStuck;
	private bool isMoveBusy;
	private bool isDashBusy;
	private bool isAttacking;
	private bool isHit;
	private bool hasJumped;
	private bool isDead;
	private bool isDeadStart;

	
	[HideInInspector]
	private float normalizedHorizontalSpeed;
	
	private Prime31.CharacterController2D _controller;
	private Animator _animator;
	private RaycastHit2D _lastControllerColliderHit;
	private Vector3 _velocity;

	// Input with InControl
	public PlayerControls playerControls;
	
	// Use this for initialization
	void Awake () {
	
		_animator = GetComponent<Animator> ();
		_controller = GetComponent<Prime31.CharacterController2D>();

		// With the defaults, height 4 and apex time 0.6 give gravity -8/0.36 ≈ -22.2,
		// maxJumpVelocity ≈ 13.3 and minJumpVelocity sqrt(2 × 22.2 × 0.5) ≈ 4.7.
		gravity = -(2 * maxJumpHeight) / Mathf.Pow (timeToJumpApex, 2);
		maxJumpVelocity = Mathf.Abs (gravity) * timeToJumpApex;
		minJumpVelocity = Mathf.Sqrt (2 * Mathf.Abs (gravity) * minJumpHeight);
		
		playerControls = PlayerControls.Default;
		Debug.Log (playerControls.Actions.Count);

	}
	
	// Update is called once per frame
	void Update () {
	
		// Reset Y velocity on ground, only if not jumping
		if( _controller.isGrounded ) {
			_velocity.y = 0;
		} else {
			// Leaving the ground clears the ducking animator flag, while isDucking itself stays
			// set until the character stands up on the ground.
			_animator.SetBool("ducking", false);
		}

		_animator.SetBool ("ground", _controller.isGrounded);

		// Input Management
		if( !isMoveBusy ) {
			if( _controller.isGrounded && playerControls.Down.IsPressed ) { // Ducking

				// Entering a duck runs once. It tells the controller it is ducking and refreshes
				// its ray bounds so the next move uses them.
				if( !isDucking ){ 
					isDucking = true; 
					_controller.isDucking = true;	
					_controller.refreshRayBounds();
					_animator.SetBool("ducking", true); 
					_animator.Play( Animator.StringToHash("PlayerDuck") );
				}

				normalizedHorizontalSpeed = 0;
		
				// Swap Sprite Direction
				if( playerControls.Right.IsPressed ) {
					if (transform.localScale.x < 0f)
						transform.localScale = new Vector3( -transform.localScale.x, transform.localScale.y, transform.localScale.z );
				}
				else if( playerControls.Left.IsPressed ) {
					if (transform.localScale.x > 0f)
						transform.localScale = new Vector3( -transform.localScale.x, transform.localScale.y, transform.localScale.z );
				}

				if ( playerControls.Attack.WasPressed )  {
					StartCoroutine( attackToggle() );
				}

				if( playerControls.Jump.WasPressed ) { // Jump through
					if (_controller.isPlatform) {
						_velocity.y += gravity * Time.deltaTime;
						// With gravity ≈ -22.2 at 60 fps this gives about -0.37 × 15 ≈ -5.6
						// downward before gravity is added again.
						_velocity.y *= 15;
						_controller.ignoreOneWayPlatformsThisFrame = true;
						_animator.SetBool("ground", false);

					} else if( !isDashBusy){ // Slide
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
						_animator.Play( Animator.StringToHash ("PlayerSlide") );
					}
				}
			} else { // Standard

				// While isDuckStuck is set, the character cannot stand, walk, jump or backslide;
				// only attack and spell attack below still run.
				if (!isDuckStuck) {
				
					if(isDucking && !isDuckStuck && _controller.isGrounded) {
						isDucking = false;
						_controller.isDucking = false;		
						_controller.refreshRayBounds();
						_animator.SetBool("ducking", false); 
					}

					// Movement
					if( playerControls.Right.IsPressed ) {
						normalizedHorizontalSpeed = 1;
						if (transform.localScale.x < 0f)
							transform.localScale = new Vector3( -transform.localScale.x, transform.localScale.y, transform.localScale.z );
					}
					else if (playerControls.Left.IsPressed) {
						normalizedHorizontalSpeed = -1;
						if (transform.localScale.x > 0f)
							transform.localScale = new Vector3( -transform.localScale.x, transform.localScale.y, transform.localScale.z );
					}
					else {
						normalizedHorizontalSpeed = 0;
					}
					
					// Dash
					if ( playerControls.Dash.WasPressed ){
						Debug.Log("Dash Now!");
					}

					// Jumping
					if( _controller.isGrounded && playerControls.Jump.WasPressed ) {
						_velocity.y = maxJumpVelocity;
						_animator.SetBool("ground", false);
					}
					if (playerControls.Jump.WasReleased){
						if (_velocity.y > minJumpVelocity){
							_velocity.y = minJumpVelocity;
						}
					}
					
					// Dashing
					if( _controller.isGrounded && playerControls.BackSlide.WasPressed && !isDashBusy ) {

						// Cancel movement
						isMoveBusy = true;
						isDashBusy = true;
						// Backward dash: facing left (negative x scale) moves at +1, and facing
						// right moves at -1.
						if (transform.localScale.x < 0) {
							normalizedHorizontalSpeed = 1;
						} else {
							normalizedHorizontalSpeed = -1;
						}
						runSpeed = dashSpeed;
						StartCoroutine(dashTimer());
					}
				}

				// Attacking
				if ( playerControls.Attack.WasPressed )  {
					StartCoroutine( attackToggle() );
				}

				// Spell Attack
				if (playerControls.SpellAttack.WasPressed) {
					Debug.Log("SpellAttack Pressed");
					StartCoroutine(weaponToggle());
				}
			}
		}

		if( !_controller.isGrounded && isDashBusy ){
			normalizedHorizontalSpeed = 0;
		}
		float smoothedMovementFactor = _controller.isGrounded ? groundDamping : inAirDamping;

		// Speed follows input unless attacking or hit. A grounded attack with hasJumped false
		// stops x outright. A hit waits for that same grounded case, then clears isHit and
		// isAttacking, or zeroes all velocity when dead.
		if (!isAttacking && !isHit) {
			_velocity.x = Mathf.Lerp (_velocity.x, normalizedHorizontalSpeed * runSpeed, Time.deltaTime * smoothedMovementFactor);
		} else if (!isHit) {
			if (_controller.isGrounded && !hasJumped) {
				_velocity.x = 0;	
			} else {
				_velocity.x = Mathf.Lerp (_velocity.x, normalizedHorizontalSpeed * runSpeed, Time.deltaTime * smoothedMovementFactor);
			}
		} else if (_controller.isGrounded && !hasJumped) {
			if (!isDead) {
				_velocity.x = 0;
				isHit = false;
				isAttacking = false;
			} else {
				_velocity = new Vector2 (0, 0);
				if (!isDeadStart) {
				}
			}
		}

		// apply gravity before moving
		_velocity.y += gravity * Time.deltaTime;
		
		// move
		_controller.move( _velocity * Time.deltaTime );
		
		// grab our current _velocity to use as a base for all calculations
		_velocity = _controller.velocity;
		
		// vSpeed is the vertical velocity after the move. speed is 0 or 1 from the input target,
		// not the eased velocity.
		_animator.SetFloat ("vSpeed", _velocity.y);
	
		_animator.SetFloat ("speed", Mathf.Abs (normalizedHorizontalSpeed));
		
	}
	
	
	IEnumerator dashTimer() {
		yield return new WaitForSeconds (0.3f);
		runSpeed = moveSpeed;
		isMoveBusy = false;
		yield return new WaitForSeconds (0.5f);
		isDashBusy = false;
	}

	/// <summary>
	/// The slide coasts for 0.3 s, stops, and frees input at 0.8 s. At that point a blocked upward
	/// direction sets isDuckStuck. Another slide or dash is allowed at 1.3 s.
	/// </summary>
	IEnumerator slideTimer() {
		yield return new WaitForSeconds (0.3f);
		normalizedHorizontalSpeed = 0;
		yield return new WaitForSeconds (0.5f);
		runSpeed = moveSpeed;
		isMoveBusy = false;

		// Stuck in Duck Position
		if (_controller.IsDirectionBlocked (Vector3.up)) {
			isDuckStuck = true;
		} else {
			isDuckStuck = false;
		}

		yield return new WaitForSeconds (0.5f);
		isDashBusy = false;
	}

	/// <summary>
	/// Because isMoveBusy is set, no input branch runs for these 0.5 s.
	/// </summary>
	IEnumerator attackToggle() {
		isMoveBusy = true;
		isAttacking = true;
		if (_controller.isGrounded) {
			_animator.SetTrigger ("attack");
		} else {
			_animator.SetTrigger ("attack");
		}
		yield return new WaitForSeconds (0.5f);
		isMoveBusy = false;
		isAttacking = false;
	}

	/// <summary>
	/// Spell attack leaves isMoveBusy clear, so movement input is still read during its 0.4 s.
	/// </summary>
	IEnumerator weaponToggle() {
		isAttacking = true;
		_animator.SetTrigger ("weapon");
		yield return new WaitForSeconds (0.4f);			
		isAttacking = false;
	}
}
