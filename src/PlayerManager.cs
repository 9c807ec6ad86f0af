using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using Com.LuisPedroFonseca.ProCamera2D;

/// <summary>
/// This is the player's health, mana, damage, death and respawn logic; movement is in
/// PlayerController2D.
/// </summary>
public class PlayerManager : BaseActorManager {
	
	///////////////////////////
	///   C L A S S   V A R   /
	//////========================== 

	// Static Instance 
	private static PlayerManager instance;

	// Last door entered
	public DoorController lastEnteredDoor;

	// Boss Fight
	public bool IsInBossFight;

	// Best practice to cache components you're going to use a lot
	private Rigidbody2D body;
	[HideInInspector] public Animator anim;
	[HideInInspector] public PlayerController2D controller;

	// Level Manager
	public LevelManager levelManager;

	// GUI Manager
	public GUIManager guiManager;

	// Sound and Noises
	private int soundJump = 1;
	private int soundLand = 2;
	private int soundHit = 4;
	private int soundDeath = 2;
	public AudioClip climbGripSound;
	public AudioClip hitSound;
	public AudioClip attackSound;

	// Actor Manager
	public GameObject weaponSpawn;

	// State Management
	private bool isAttacking;
	private bool isHit;
	private bool justHit;
	public bool isHitImmune;
	private bool isDeadStart;

	// Orientation
	private bool facingRight = true;

	// Jumping
	private bool hasJumped = true;
	private bool knockRight;
	private bool isPlayable;

	// On Death Action Executed
	public List<ActionHost> ActionsOnDeath = new List<ActionHost> ();

	// Mana Regeneration Rate
	public float manaRegenRate = 10f;

	///////////////////////////
	///  C L A S S   M E T H O D S   /
	//////========================== 

	///////////////////////
	// P U B L I C 

	public static PlayerManager Instance {
	get { return instance;}
	}

	// Enable or Disable Inputs
	public bool IsInputEnabled { 
		set {
			Debug.LogWarning("Player Input: " + (value == true ? "Enabled" : "Disabled"));
			controller.isInputEnabled = value;
		}
		get { return controller.isInputEnabled; }
	}

	///////////////////////
	// U N I T Y   P U B L I C

	// Use this for initialization
	void Start () {
		// Instance is set only in Start, so other scripts reading it earlier in the same frame get
		// null.
		instance = this;
		body = GetComponent<Rigidbody2D> ();
		anim = GetComponent<Animator> ();
		controller = GetComponent<PlayerController2D> ();
		// Any death actions added before Start are thrown away here.
		ActionsOnDeath = new List<ActionHost> ();

		// Mana Regeneration
		StartCoroutine(GUIManager.Instance.RegenMana(manaRegenRate));
	}

	public void TogglePlayable() {
		this.isPlayable = !isPlayable;
	}

	private void OnConversationStart(Transform actor) {
		IsInputEnabled = false;
		// Clearing directional input stops the player from sliding on stale input while input is
		// disabled.
		controller.SetDirectionalInput(Vector2.zero);
	}

	private void OnConversationEnd(Transform actor) {
		IsInputEnabled = true;
	}

	// Add and manage death actions
	public void AddDeathAction(ActionHost trigger) {
		ActionsOnDeath.Add (trigger);
	}

	public void ClearDeathActions() {
		ActionsOnDeath.Clear ();
	}

	// Called upon to the Action Manager from within the Level Manager
	public void ExecuteDeathActions () {
		Debug.LogWarning ("Executing Death Actions...");
		// Actions run in the order they were added; the list is cleared only once the death
		// sequence finishes.
		foreach (ActionHost action in ActionsOnDeath) {
			ActionManager.TriggerAction(action);
		}
	}
	
	// Cheeky collision detections, bask in their glory
	private void OnTriggerEnter2D(Collider2D col) {
		if (col.tag == "Enemy") { 
		}

		if (col.tag == "Border") {
			// Touching a Border respawns straight away without going through the death sequence.
			levelManager.RespawnPlayer();
		}
			
		if (col.tag == "Checkpoint") {
			levelManager.currentCheckpoint = col.gameObject;
		}

		if (col.tag == "Weapon") {
			CollectWeapon(col.transform.parent.GetComponent<WeaponDrop>());
		}
	}

	#region Weapon Management

	protected override void spawnWeapon ()
	{
		Debug.Log ("PlayerManager.spawnWeapon(): " + currentWeapon);
		// Testing for script references in base class
		if (currentWeapon) {
			Debug.Log("Weapon Mana Cost:" + currentWeapon.manaCost);
			if (GUIManager.Instance.UseMana(currentWeapon.manaCost)) {

				// Weapon Spawn depending on the sprite direction of the character
				Vector3 weaponSpawnOffset = new Vector3 (controller.controllerBase.standingSize.x / 2f, 0f, 0f);
				weaponSpawnOffset.x *= controller.characterFacing.x;
				Vector3 weaponPosition = transform.position + weaponSpawnOffset;
		
				// Nothing spawns if UseMana refuses the cost.
				PoolManager.Pools ["Items"].Spawn (currentWeapon.transform, weaponPosition, Quaternion.identity);
			}
		}
	}
	#endregion

	// Take damage from enemies
	public void takeDamage(int damage, float posx) {
		// While immune, hits are ignored completely, including their damage.
		if (!isHitImmune) {
			Debug.Log ("i'm hit");
			StartCoroutine (justHitTimer ());
			StartCoroutine (hitToggle (damage, posx));
		}
	}

	#region State Management
	// Play attack sound
	public void PlayAttackSound() {
		AudioManager.Instance.PlayAttack(attackSound);
	}

	// Attacking
	private IEnumerator attackToggle() {
		isAttacking = true;
		anim.SetTrigger ("attack");
		AudioManager.Instance.PlayAttack(attackSound);
		yield return new WaitForSeconds (0.4f);
		isAttacking = false;
	}

	// Weapon Attack Toggle
	private IEnumerator weaponToggle() {
		isAttacking = true;
		anim.SetTrigger ("weapon");
		yield return new WaitForSeconds (0.4f);			
		isAttacking = false;
	}

	// Toggle the flag for whether or not we've just been hit
	private IEnumerator justHitTimer() {
		justHit = true;
		yield return new WaitForSeconds (0.1f);
		justHit = false;
	}

	// Generic toggle to check for damage, animation triggers, and collision response
	private IEnumerator hitToggle(int damage, float posx) {
		currentHealth -= damage;
		guiManager.UpdateHealth(currentHealth, maxHealth);
		isHit = true;
		isHitImmune = true;
		hasJumped = true;
		// isAttacking is also set so movement code treats the hit like a busy state.
		isAttacking = true;

		// Release hanging state
		if (controller.isHanging) {
			controller.LetGoFromHanging ();
		}

		// Health at or below 2 already counts as dead, not only at zero.
		if (currentHealth <= 2) { isDead = true; }
	
		anim.SetTrigger ("hit");
		AudioManager.Instance.PlayPlayerSound(hitSound);

		// The knockback points away from the hitter's x: 5 right or -5 left, with 8 upward.
		if (gameObject.transform.position.x > posx)
			knockRight = true;
		else
			knockRight = false;

		controller.BumpIntoEnemy(new Vector2 (knockRight == true ? 5 : -5, 8f));
		
		// On a killing hit, immunity is never cleared here; the death sequence resets it.
		if (!isDead){
			yield return new WaitForSeconds (1.6f);
			knockRight = false;
			isHitImmune = false;
			anim.SetTrigger ("effectdone");		
		}						
	}

	#endregion

	#region Death Management

	// External Death state trigger
	public void TriggerDeath() {
		StartCoroutine (deathToggle ());
	}

	// Dying
	private IEnumerator deathToggle() {
		// Disabling input first stops player actions during the death animation.
		IsInputEnabled = false;
		IsInBossFight = false;
		isDeadStart = true;
		isHit = true;
		isHitImmune = true;
		isAttacking = true;
		body.velocity = new Vector2(0f, 0f);

		AudioManager.Instance.StopMusic();
		AudioManager.Instance.PlayPlayerDeath();
		anim.SetTrigger ("dead");
		anim.SetTrigger ("effectdone");
		yield return new WaitForSeconds (3);

		// Outside short demo mode the player goes back to the title and health and mana are not
		// restored.
		if (!LevelManager.Instance.IsShortDemoMode) {
			GUIManager.Instance.ReturnToTitleButton();
			yield return new WaitForSeconds (1);			
			isHit = false;
			isDead = false;
			isHitImmune = false;
			isAttacking = false;
			isDeadStart = false;
			ClearDeathActions();
	
			anim.SetTrigger ("done");
		} else {

			Com.LuisPedroFonseca.ProCamera2D.ProCamera2DTransitionsFX.Instance.TransitionExit();

			yield return new WaitForSeconds(0.5f);

			// Let's grab the music from the last entered door
			if (LevelManager.Instance.IsShortDemoMode) {
				// This needs lastEnteredDoor set; it carries the player back to that door's target
				// room.
				AudioManager.Instance.PlayMusic (lastEnteredDoor.ToDoor.RoomMusic, 0f);
				
				LevelManager.Instance.MoveBetweenDoor (
					   lastEnteredDoor, 
					   lastEnteredDoor.ToDoor.Room,
				       lastEnteredDoor.ToDoor.Room,
					   lastEnteredDoor.ToDoor.RoomMusic,
					   lastEnteredDoor.ToDoor.RoomBackground);
			}

			yield return new WaitForSeconds(0.5f);

			// Death actions run after the room move and before the flags are cleared.
			ExecuteDeathActions();
			
			yield return new WaitForSeconds(0.5f);		
			isHit = false;
			isDead = false;
			isHitImmune = false;
			isAttacking = false;
			isDeadStart = false;
			ClearDeathActions();
			currentHealth = maxHealth;
			guiManager.UpdateHealth(currentHealth, maxHealth);

			currentMana = maxMana;
			guiManager.UpdateMana(currentMana, maxMana);
			
			anim.SetTrigger ("done");
			Com.LuisPedroFonseca.ProCamera2D.ProCamera2DTransitionsFX.Instance.TransitionEnter();
		}
	}

	// End Dying
	#endregion
}
