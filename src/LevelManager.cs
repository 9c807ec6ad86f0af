/*
 * Owns level flow: pausing through Time.timeScale, placing the player at a checkpoint, door spawn
 * point or restart point, swapping the outdoor and cave backgrounds, and the load, quit and
 * restart coroutines that GUIManager runs. Start schedules GUIManager.ShowStart two seconds in.
 * Door travel cuts input, despawns the exiting room and respawns the entering one by broadcast,
 * moves the player, and changes music or background only where the door's values differ from the
 * destination's. LoadLevel respawns the first area, starts scrolling and music, hides the loading
 * overlay and plays a short scripted walk to the right.
 */
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;
using System.Collections;
using InControl;

public class LevelManager : MonoBehaviour {
	/// <summary>
	/// Assigned in Start rather than Awake, so Instance is still null to code reading it during any
	/// Awake.
	/// </summary>
	private static LevelManager instance;

	public bool IsShortDemoMode;
	public enum RoomBackgroundType
	{
		Outdoor,
		Cave,
	}

	public PlayerManager playerManager;
	public GUIManager guiManager;
	public GameObject currentCheckpoint;
	public GameObject[] weapons;
	public GameObject[] dropWeapons;


	public GameObject BackgroundOutdoor;
	public GameObject BackgroundCave;

	ParallaxScroller scroller;
	ItemController item;

	WeaponDrop weaponDrop;
	
	int CurrentWeaponValue;

	//sound
	int musicSound = 1;

	

	public static LevelManager Instance
	{
		get
		{
			return instance;
		}
	}


	void Start()
	{
		instance = this;

		StartCoroutine(loadStart());
	}

	/// <summary>
	/// At timeScale 0, scaled WaitForSeconds and deltaTime-driven movement stop; GUI transitions
	/// rely on unscaled time instead.
	/// </summary>
	public void PauseGame(){
		Time.timeScale = 0f;
	}

	public void ResumeGame(){
		Time.timeScale = 1f;
	}

	/// <summary>
	/// Moves the player to this object's own position, the spot RestartGame uses.
	/// </summary>
	public void ResetPlayer()
	{
		playerManager.transform.position = this.gameObject.transform.position;
	}

	public void MovePlayer()
	{
		playerManager.transform.position = currentCheckpoint.transform.position;
	}

	/// <summary>
	/// The exit transition is skipped while the player is dead; lastEnteredDoor is recorded so
	/// returnToTitle can despawn that room.
	/// </summary>
	public void MoveBetweenDoor(DoorController door, GameObject exitingRoom, GameObject enteringRoom, AudioManager.Music enteringRoomMusic, RoomBackgroundType enteringRoomBackground)
	{
		//transition
		if (!PlayerManager.Instance.isDead)
		{
			ProCamera2DTransitionsFX.Instance.TransitionExit();

		}

		PlayerManager.Instance.lastEnteredDoor = door;
		StartCoroutine(this.transitionDoor(door, exitingRoom, enteringRoom, enteringRoomMusic, enteringRoomBackground));
	}
	
	IEnumerator transitionDoor(DoorController door, GameObject exitingRoom, GameObject enteringRoom, AudioManager.Music enteringRoomMusic, RoomBackgroundType enteringRoomBackground)
	{
		PlayerManager.Instance.IsInputEnabled = false;
		yield return new WaitForSeconds(0.4f);

		if (exitingRoom)
			exitingRoom.BroadcastMessage("DeSpawn", SendMessageOptions.DontRequireReceiver);
		if (enteringRoom)
			enteringRoom.BroadcastMessage("ReSpawn", SendMessageOptions.DontRequireReceiver);
		
		playerManager.transform.position = door.ToDoor.SpawnPosition;

		Debug.Log("IsMusicPlaying: " + AudioManager.Instance.IsPlayingMusic);

		// Music restarts only when the door's music differs from the entering room's, so passing
		// between rooms with the same track leaves it playing.
		if (door.RoomMusic != enteringRoomMusic)
		{
			AudioManager.Instance.PlayMusic(enteringRoomMusic);
		}

		if (door.RoomBackground != enteringRoomBackground)
		{
			ChangeRoomBackground(enteringRoomBackground);
		}


			yield return new WaitForSeconds(0.1f);

			//transition
		PlayerManager.Instance.IsInputEnabled = true;
		PlayerManager.Instance.controller.OnDuckInputUp();

		if (!PlayerManager.Instance.isDead)
		{
			ProCamera2DTransitionsFX.Instance.TransitionEnter();

		}
	}

	/// <summary>
	/// Stage music is played again one scaled second after the player is moved.
	/// </summary>
	public void RespawnPlayer()
	{
		playerManager.transform.position = currentCheckpoint.transform.position;

		StartCoroutine(deathToggle());

	}

	IEnumerator deathToggle()
	{
		yield return new WaitForSeconds(1f);

		AudioManager.Instance.PlayMusic(AudioManager.Music.Stage);
	}

	IEnumerator loadStart()
	{
		yield return new WaitForSeconds(2f);

		StartCoroutine(guiManager.ShowStart());
	}

	/// <summary>
	/// Sound is muted while the player is placed and the area respawned, and stays off for the
	/// following second; this needs an active object named Entrance01, since GameObject.Find
	/// returns null otherwise.
	/// </summary>
	public IEnumerator LoadLevel()
	{
		AudioManager.Instance.soundOn = false;
		this.MovePlayer();
		GameObject.Find("Entrance01").BroadcastMessage("ReSpawn", SendMessageOptions.DontRequireReceiver);

		scroller = FindObjectOfType<ParallaxScroller>();

		yield return new WaitForSeconds(1);

		scroller.StartScrolling();

		AudioManager.Instance.soundOn = true;

		AudioManager.Instance.PlayMusic(AudioManager.Music.StartArea);

		guiManager.HideLoad();


		//automate player walk
		ManagerCinematic.CinematicAction movePlayerRight = new ManagerCinematic.CinematicAction (ManagerCinematic.CinematicAction.ActionType.MovePlayer, 0, null, Vector3.right, 3, string.Empty, 0);
		PlayerManager.Instance.controller.SetCharacterFacing(Vector3.right.x);
		
		// Runs one MovePlayer step of 3 seconds; ManagerCinematic locks player input for its
		// length unless a dialogue is active.
		ManagerCinematic.Instance.Begin (new System.Collections.Generic.List<ManagerCinematic.CinematicAction> () { movePlayerRight });

		yield return new WaitForSeconds (.5f);

		// Called 0.5 s after the walk begins, while it is still running.
		playerManager.TogglePlayable();
	}

	public IEnumerator QuitLevel()
	{
		playerManager.TogglePlayable();
		yield return new WaitForSeconds(.5f);
	}
	
	/// <summary>
	/// Resets timeScale to 1 so the scaled waits below can progress; title music starts after 1 s
	/// and the overlay hides after 2 s.
	/// </summary>
	public IEnumerator RestartGame()
	{
		this.ResetPlayer ();
		ChangeRoomBackground(RoomBackgroundType.Outdoor);
		PlayerManager.Instance.IsInputEnabled = false;

		ResumeGame ();

		yield return new WaitForSeconds(1f);

		AudioManager.Instance.PlayMusic(AudioManager.Music.Title);

		yield return new WaitForSeconds(1f);
		guiManager.HideLoad();
	}

	/// <summary>
	/// Keeps exactly one of the two backgrounds active for either enum value.
	/// </summary>
	public void ChangeRoomBackground(RoomBackgroundType backgroundType)
	{
		switch (backgroundType)
		{
			case RoomBackgroundType.Outdoor:
				BackgroundOutdoor.SetActive(true);
				BackgroundCave.SetActive(false);
				break;

			case RoomBackgroundType.Cave:
				BackgroundOutdoor.SetActive(false);
				BackgroundCave.SetActive(true);
				break;

		}
	}
}
