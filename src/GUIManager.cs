/*
 * Drives the title, option, pause and loading screens and the in-game HUD, reading pad input
 * through InControl and switching panels with coroutines that fade a CanvasGroup's alpha or slide
 * its RectTransform between fixed anchored positions. The menu handlers share the flags atStart,
 * atOption, atPause and isIngame. Each handler sets isBusy before it starts a transition, and each
 * fade or slide coroutine clears it when done, so presses are ignored until then. Starting play
 * hides the menu panels, shows the HUD and hands off to LevelManager.LoadLevel. Returning to the
 * title reverses this and resets the player, chests, spawners and the item pool.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using MelbeLix;
using InControl;
using UnityEngine.EventSystems;

public class GUIManager : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake with no check, so Instance returns the last GUIManager to awake.
	/// </summary>
	private static GUIManager instance;

	public bool atLogo = true;

	//Sound Index
	int soundPressed = 11;
	int soundBack = 12;
	int soundStart = 13;

	//Quit Game
	float resetPressedTime = 3f;

	//progressbar
	public bool isRecordingSize;
	/// <summary>
	/// Set to scaled Time.time once startGame's one-second load wait ends, marking when play began.
	/// </summary>
	public float TimeGameStart;

	//Mana Regen Rate in Second
	float manaRegenInterval = 2f;

	//util
	CanvasGroup canvas;

	/// <summary>
	/// The Image on CurrentWeapon; its first sprite is kept in defaultWeaponSprite so returnToTitle
	/// can restore it.
	/// </summary>
	Image weaponImage;
	/// <summary>
	/// Anchored positions of the vertically sliding panels, set in Start: hidden above at y 368,
	/// shown at y -360.
	/// </summary>
	Vector2 startPosition;
	Vector2 endPosition;

	/// <summary>
	/// Anchored positions of the pause panel when it slides sideways: hidden at x -223, shown at x
	/// 80.
	/// </summary>
	Vector2 pauseStartPos;
	Vector2 pauseEndPos;

	//glow testing
	float glowValue;

	//collection
	int collectedGems;

	//state
	bool isIngame;
	/// <summary>
	/// Transition lock: every handler except QuitButton returns at once while it is set; the fade
	/// and slide coroutines, startGame, returnToTitle and animationDone clear it.
	/// </summary>
	bool isBusy;

	/// <summary>
	/// Set by ShowStart and at the end of returnToTitle; while true, Jump in Update acts as
	/// StartButton.
	/// </summary>
	bool atStart;
	bool atOption;
	bool atPause;

	public LevelManager LevelManager;
	public GameObject DefaultPauseMenuSelection;
	public exampleUI DialogueUI;

	public VIDE_Assign CurrentAssignedDialogue;

	public BoxCollider2D introDialogueTrigger;
	public BoxCollider2D finalBossDialogueTrigger;

	public GameObject CurrentWeapon;
	public GameObject CurrentWepIcon;
	public Slider SliderHP;
	public Slider SliderMP;

	public Text GemText;

	public CanvasGroup playerHealthHud;
	/// <summary>
	/// Read by fixed index: 4 pause screen, 6 loading overlay, 11 HUD, 3 options, plus 0, 1, 2 and
	/// 7 on the title side, so the array needs at least 12 entries.
	/// </summary>
	public CanvasGroup[] MenuPanels;
	public GameObject[] MenuButtons;

	public Animator LogoPanel;
	public Animator StartText;

	PlayerControls playerControls;

	Sprite defaultWeaponSprite;

	/// <summary>
	/// Unscaled seconds Start has been held in game; cleared on any frame it is not.
	/// </summary>
	float currentResetPressedTime;

	float currentManaRegenTarget;
	float currentManaTime;
	bool isManaRegenResting;

	public static GUIManager Instance
	{
		get
		{
			return instance;
		}
	}


	/// <summary>
	/// With isRecordingSize on, the window is forced to a windowed 1280x720.
	/// </summary>
	void Awake()
	{
		instance = this;

		//FOR RECORDING PURPOSE
		if (isRecordingSize)
			Screen.SetResolution(1280, 720, false);
	}

	/// <summary>
	/// GameDataManager loads GemsCollected in its Awake, which Unity runs before Start for objects
	/// present at scene load, so the HUD shows the saved count.
	/// </summary>
	void Start()
	{
		//set utils
		Cursor.lockState = CursorLockMode.Locked;
		
		weaponImage = CurrentWeapon.GetComponent<Image>();
		defaultWeaponSprite = weaponImage.sprite;

		startPosition = new Vector2 (0, 368);
		endPosition = new Vector2 (0, -360);

		pauseStartPos = new Vector2 (-223, 0);
		pauseEndPos = new Vector2 (80, 0);

		//Hud
		UpdateGems(GameDataManager.GemsCollected);

		playerControls = PlayerControls.Default;
		// UI submit, cancel and move use the gameplay bindings, so Jump confirms and Dash backs
		// out in menus.
		InControlInputModule inputModule = FindObjectOfType<InControlInputModule> ();
		inputModule.SubmitAction = playerControls.Jump;
		inputModule.CancelAction = playerControls.Dash;
		inputModule.MoveAction = playerControls.Move;


		// Listen to when an InputDevice is connected.
		InputManager.OnDeviceAttached += inputDevice => InputDeviceAttached( inputDevice );

		// Listen to when an InputDevice is disconnected. This could also be done in response to a
		// USB device disappearing, or Bluetooth device powering down or going out of range.
		InputManager.OnDeviceDetached += inputDevice => InputDeviceDetatched( inputDevice );

		// Listen to when the active device changes, either by activity or by hotkey. You can use
		// this to automatically switch control and button prompts to match the active device.
		InputManager.OnActiveDeviceChanged += inputDevice => ActiveInputDeviceChanged( inputDevice );

	}

	void InputDeviceAttached( InputDevice device )
	{
		Debug.Log( "Attached: " + device.Name );
	}

	void InputDeviceDetatched( InputDevice device )
	{
		Debug.Log( "Detatched: " + device.Name );
	}

	void ActiveInputDeviceChanged( InputDevice device )
	{
		Debug.Log( "Switched: " + device.Name );
	}

	void Update()
	{
		if (atStart && playerControls.Jump.WasPressed) {
			StartButton ();

		}

		// Counts unscaled time so the hold still advances while paused at timeScale 0; 60 frames
		// of 0.05 s reach the 3-second limit and return to the title.
		if (isIngame && playerControls.Start.IsPressed) {
			currentResetPressedTime += Time.unscaledDeltaTime;

			if (currentResetPressedTime >= resetPressedTime) {
				Debug.Log ("Quit Game");
				currentResetPressedTime = 0;
				ReturnToTitleButton ();
			}

		} else {
			currentResetPressedTime = 0;
		}

		// WasPressed fires on the first frame of a hold too, so a 3-second hold first pauses and
		// then quits from the pause screen.
		if(isIngame && playerControls.Start.WasPressed)
		{
			PauseButton ();

		}



	}

	public void UpdateGems(int newGems)
	{
		collectedGems = newGems;
		GemText.text = ""+ collectedGems;
	}

	public void updateWeapon(Sprite weaponSprite)
	{
		weaponImage.sprite = weaponSprite;
	}

	public void UpdateHealth(int newHealth, int maxHealth)
	{
		SliderHP.value = newHealth;

	}

	public void UpdateMana(int newMana, int maxMana)
	{
		SliderMP.value = newMana;
	}

	public void RegenerateMana(float amount)
	{
		StartCoroutine(RegenMana(amount));
	}

	/// <summary>
	/// Loops until stopped, adding 1 mana every 0.25 scaled seconds, clamped to maxMana, and
	/// mirrors it on the MP slider: from 6 with a max of 10 it is full after four ticks. Each
	/// RegenerateMana call starts another loop, and pausing halts it because WaitForSeconds uses
	/// scaled time.
	/// </summary>
	public IEnumerator RegenMana(float amount)
	{

		while(true)
		{
			currentManaTime += Time.deltaTime;

			int mana = Mathf.Clamp (Player.currentMana+1, 0, Player.maxMana);
			Player.currentMana = mana;
			SliderMP.value = mana;

			yield return new WaitForSeconds(.25f);
		}
	}

	/// <summary>
	/// Leaves mana unchanged and returns false when the cost would go below zero: with 3 mana a
	/// cost of 5 fails, while a cost of 3 succeeds and leaves 0.
	/// </summary>
	public bool UseMana(int amount)
	{
		if ((Player.currentMana - amount) < 0)
		{
			Debug.LogWarning("Not Enough Mana");
			return false;

		}
		Player.currentMana -= amount;

		currentManaRegenTarget -= amount;
		SliderMP.value = Player.currentMana;

		return true;
	}

	PlayerManager player;
	/// <summary>
	/// Fetches PlayerManager.Instance lazily and tries again on each access while it is still null.
	/// </summary>
	PlayerManager Player
	{
		get
		{
			if (player == null)
			{
				player = PlayerManager.Instance;

			}

			return player;
		}
	}
	/// <summary>
	/// With atStart set, it hides the prompt, stops music and starts the game; otherwise it fades
	/// panels 1 and 2 out and shows the prompt again.
	/// </summary>
	public void StartButton(){
		if(!isBusy)
		{
			isBusy = true;

			if(atStart)
			{
				atStart = false;
				StartText.SetBool("visible", false);

				AudioManager.Instance.StopMusic();

				AudioManager.Instance.PlayUISound(soundStart);

				StartCoroutine (startGame());
			}else
			{
				atStart = true;

				AudioManager.Instance.PlayUISound(soundBack);

				StartCoroutine(fadeOutMenu(MenuPanels[2],4));
				StartCoroutine(fadeOutMenu(MenuPanels[1],4));

				StartText.SetBool("visible", true);
			}

		}
	}

	/// <summary>
	/// Toggles panel 7 sliding down in place of the faded-out panel 2, and back.
	/// </summary>
	public void SelectButton(int stage){
		if (!isBusy) {
			isBusy = true;

			if (!atOption) {
				atOption = true;

				AudioManager.Instance.PlayUISound(soundPressed);

				StartCoroutine (fadeOutMenu (MenuPanels [2], 4));
				StartCoroutine (slideInMenu (MenuPanels [7], startPosition,endPosition, 4));
			}else{
				atOption = false;

				AudioManager.Instance.PlayUISound(soundBack);

				StartCoroutine(slideOutMenu(MenuPanels[7],endPosition, startPosition,4));
				StartCoroutine(fadeInMenu(MenuPanels[2],4));
			}

		}
	}

	/// <summary>
	/// Fades out panel 7 and starts the game the same way StartButton does from the prompt.
	/// </summary>
	public void StageButton(int stage){
		if(!isBusy)
		{
			isBusy = true;
			atStart = false;

			AudioManager.Instance.StopMusic();
			AudioManager.Instance.PlayUISound(soundStart);

			StartCoroutine(fadeOutMenu(MenuPanels[7],4));

			StartCoroutine (startGame());
		}
	}

	/// <summary>
	/// LevelManager sets timeScale to 0 here, which is why every fade and slide in this class steps
	/// on unscaled time.
	/// </summary>
	public void PauseButton(){
		if(!isBusy)
		{
			isBusy = true;

			if(!atPause)
			{
				//pause
				atPause = true;

				AudioManager.Instance.PlayUISound(soundPressed);

				LevelManager.PauseGame();

				// Gives pad navigation a focused button on the pause screen.
				StartCoroutine(selectDefaultButton());

				//show pause screen
				//hide hud
				StartCoroutine(fadeInMenu(MenuPanels[4],4));
				StartCoroutine(fadeOutMenu(MenuPanels[11],4));
			}else{
				//resume

				atPause = false;

				AudioManager.Instance.PlayUISound(soundBack);


				StartCoroutine(fadeOutMenu(MenuPanels[4],4));
				StartCoroutine(fadeInMenu(MenuPanels[11],4));

				LevelManager.ResumeGame();


			}

		}
	}

	IEnumerator selectDefaultButton()
	{
		//wait until end of frame to make sure UI is not deactivate yet
		yield return new WaitForEndOfFrame ();
		EventSystem.current.SetSelectedGameObject (DefaultPauseMenuSelection);

	}

	/// <summary>
	/// On the title it swaps panel 2 for the sliding options panel 3; in game it slides pause panel
	/// 4 out to the left and the options panel in, and going back reverses whichever pair was used.
	/// </summary>
	public void OptionButton(){
		if(!isBusy)
		{
			isBusy = true;


			if(!atOption)
			{
				atOption = true;

				AudioManager.Instance.PlayUISound(soundPressed);

				if (!isIngame) {
					StartCoroutine (fadeOutMenu (MenuPanels [2], 4));
					StartCoroutine (slideInMenu (MenuPanels [3], startPosition,endPosition, 4));
				}else{
					//hide pause screen
					StartCoroutine(slideOutMenu(MenuPanels[4],pauseEndPos, pauseStartPos,4));
					//show option screen
					StartCoroutine (slideInMenu (MenuPanels [3], startPosition,endPosition, 4));

				}
			}else{
				atOption = false;

				AudioManager.Instance.PlayUISound(soundBack);

				if (!isIngame) {
					StartCoroutine(slideOutMenu(MenuPanels[3],endPosition, startPosition,4));
					StartCoroutine(fadeInMenu(MenuPanels[2],4));
				}else{
					//back to pause screen
					StartCoroutine(slideOutMenu(MenuPanels[3],endPosition, startPosition,4));
					StartCoroutine(slideInMenu(MenuPanels[4],pauseStartPos, pauseEndPos,4));
				}



			}

		}
	}

	public void ReturnToTitleButton(){
		if(!isBusy)
		{
			isBusy = true;
			StartCoroutine (returnToTitle());

		}
	}

	public void QuitButton(){
		Application.Quit ();
	}

	/// <summary>
	/// Public way for callers outside this class to clear the transition lock.
	/// </summary>
	public void animationDone(){
		isBusy = false;
	}

	public void ShowLoad()
	{
		StartCoroutine (fadeInMenu (MenuPanels [6], 4));
	}

	public void HideLoad()
	{
		StartCoroutine (fadeOutMenu (MenuPanels [6], 4));
	}

	/// <summary>
	/// Run by LevelManager two seconds after its Start: it hides the logo, plays title music 0.5 s
	/// later and accepts start input 1.5 s after that, 4 s in total.
	/// </summary>
	public IEnumerator ShowStart()
	{
		LogoPanel.SetBool("visible", false);
		yield return new WaitForSeconds(.5f);

		AudioManager.Instance.PlayMusic(AudioManager.Music.Title);

		yield return new WaitForSeconds(1.5f);

		atStart = true;
	}

	/// <summary>
	/// The overlay fades in at speed 1, taking about a second; after the 1-second wait the menu
	/// panels are switched off, the HUD fades in and LoadLevel takes over, hiding the overlay once
	/// the level is ready.
	/// </summary>
	IEnumerator startGame()
	{
		StartCoroutine(fadeInMenu(MenuPanels[6],1));

		yield return new WaitForSeconds(1);

		//hide screen
		StartCoroutine(fadeOutMenu(MenuPanels[0],4));

		// Panel 0's fade keeps running on this component while the panel is inactive, so its alpha
		// sits at 0 when returnToTitle reactivates it and fades it back in.
		MenuPanels[0].gameObject.SetActive(false);
		MenuPanels[1].gameObject.SetActive(false);
		MenuPanels[2].gameObject.SetActive(false);
		MenuPanels[3].gameObject.SetActive(false);
		MenuPanels[4].gameObject.SetActive(false);
		MenuPanels[7].gameObject.SetActive(false);

		//Show Hud
		StartCoroutine(fadeInMenu(MenuPanels[11],4));

		//reset
		atOption = false;
		isBusy = false;
		isIngame = true;
		TimeGameStart = Time.time;



		//start level
		StartCoroutine(LevelManager.LoadLevel());
	}

	/// <summary>
	/// Ends play, shows the overlay, re-arms both dialogue triggers so those dialogues can fire
	/// again, then restores the menus and resets world and player state.
	/// </summary>
	IEnumerator returnToTitle()
	{
		StartCoroutine(LevelManager.QuitLevel());

		StartCoroutine(fadeInMenu(MenuPanels[6],4));
		AudioManager.Instance.StopMusic ();

		introDialogueTrigger.gameObject.SetActive (true);
		introDialogueTrigger.enabled = true;
		finalBossDialogueTrigger.gameObject.SetActive (true);
		finalBossDialogueTrigger.enabled = true;

		// Real seconds are used because the game may still be paused; timeScale returns to 1 only
		// in RestartGame.
		yield return StartCoroutine (CoroutineUtil.WaitForRealSeconds (1));

		MenuPanels[0].gameObject.SetActive(true);
		MenuPanels[1].gameObject.SetActive(true);
		MenuPanels[2].gameObject.SetActive(true);
		MenuPanels[3].gameObject.SetActive(true);
		MenuPanels[4].gameObject.SetActive(true);
		MenuPanels[7].gameObject.SetActive(true);

		// Reactivated panels keep their last alpha, so panels 4 and 1 are faded to 0 with input
		// blocked while panel 0 fades back in.
		StartCoroutine(fadeOutMenu(MenuPanels[4],4));
		StartCoroutine(fadeOutMenu(MenuPanels[1],4));
		StartCoroutine(fadeInMenu(MenuPanels[0],4));

		StartText.SetBool("visible", true);


		//reset game
		ActionManager.Instance.ResetAll();

		ChestManager[] chests = FindObjectsOfType<ChestManager>();
		foreach (ChestManager chest in chests)
		{
			chest.ResetChest();

		}

		Spawner[] spawnersToReset = FindObjectsOfType<Spawner>();
		foreach (Spawner spawner in spawnersToReset)
		{
			spawner.Reset();
		}

		//CLEARING
		PlayerManager.Instance.availableWeapons.Clear();
		PlayerManager.Instance.currentWeapon = null;

		weaponImage.sprite = defaultWeaponSprite;
		PlayerManager.Instance.currentHealth = PlayerManager.Instance.maxHealth;
		PlayerManager.Instance.currentMana = PlayerManager.Instance.maxMana;

		UpdateHealth (PlayerManager.Instance.currentHealth,PlayerManager.Instance.maxHealth);
		UpdateMana (PlayerManager.Instance.currentMana,PlayerManager.Instance.maxMana);
		GameDataManager.GemsCollected = 0;
		UpdateGems (0);

		//Facing
		PlayerManager.Instance.controller.SetCharacterFacing(Vector2.right.x);

		//Despawn Spawning pool
		if (PlayerManager.Instance.lastEnteredDoor != null)
		{

			//room

			Spawner[] spawners = PlayerManager.Instance.lastEnteredDoor.ToDoor.Room.GetComponentsInChildren<Spawner>();
			foreach (Spawner spawner in spawners)
			{
				spawner.DeSpawn();
			}
		}
		PathologicalGames.PoolManager.Pools["Items"].DespawnAll();

		atOption = false;
		atPause = false;
		isIngame = false;
		isBusy = false;

		StartCoroutine(LevelManager.RestartGame());

		// Start input stays ignored for 3 real seconds, by which time RestartGame has hidden the
		// overlay (after about 2 s).
		yield return StartCoroutine (CoroutineUtil.WaitForRealSeconds (3));

		atStart = true;

	}

	/// <summary>
	/// Activates the group and enables input first, then raises alpha by speed per unscaled second:
	/// speed 4 takes about 0.25 s and speed 1 about 1 s. It clears isBusy 0.2 real seconds later;
	/// with fades running in parallel, the first to finish releases the lock.
	/// </summary>
	public IEnumerator fadeInMenu(CanvasGroup canvas, float speed = 4){
		
		Debug.Log("GuiManager.FadeInMenu: " + canvas.name);

		canvas.gameObject.SetActive (true);
		canvas.interactable = true;
		canvas.blocksRaycasts = true;
		
		while(canvas.alpha < 1){
			canvas.alpha += speed * Time.unscaledDeltaTime;
			yield return null;
		}

		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(.2f));

		isBusy = false;
	}
	
	/// <summary>
	/// Input is cut only once alpha reaches 0, and the object is deactivated only while in game, so
	/// title panels stay active but hidden.
	/// </summary>
	public IEnumerator fadeOutMenu(CanvasGroup canvas, float speed = 4){
		
		Debug.Log("GuiManager.FadeOutMenu: " + canvas.name);

		while(canvas.alpha > 0){
			canvas.alpha -= speed * Time.unscaledDeltaTime;
			
			yield return null;
		}
		
		canvas.interactable = false;
		canvas.blocksRaycasts = false;

		if (isIngame) {
			canvas.gameObject.SetActive (false);
		}

		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(.2f));
		isBusy = false;
	}

	/// <summary>
	/// The timer runs from 0 to 1; Lerp clamps t, so an overshoot such as 0.96 + 0.08 = 1.04 still
	/// lands exactly on end.
	/// </summary>
	private IEnumerator slideInMenu(CanvasGroup canvas, Vector2 start, Vector2 end, float speed = 4){

		RectTransform rect = canvas.gameObject.GetComponent<RectTransform> ();

		canvas.gameObject.SetActive (true);
		canvas.interactable = true;
		canvas.blocksRaycasts = true;
		
		float timer = 0;
		
		while(timer < 1){
			timer += speed * Time.unscaledDeltaTime;

			rect.anchoredPosition = Vector2.Lerp(start,end,timer);
			yield return null;
		}

		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(.2f));

		isBusy = false;
	}

	/// <summary>
	/// Moves from the first position to the second, which callers pass as shown then hidden; input
	/// turns off only on arrival, and the object is deactivated only while in game.
	/// </summary>
	private IEnumerator slideOutMenu(CanvasGroup canvas, Vector2 end, Vector2 start, float speed = 4){
		
		RectTransform rect = canvas.gameObject.GetComponent<RectTransform> ();

		float timer = 0;
		
		while(timer < 1){
			timer += speed * Time.unscaledDeltaTime;
			
			rect.anchoredPosition = Vector2.Lerp(end,start,timer);
			yield return null;
		}
		
		canvas.interactable = false;
		canvas.blocksRaycasts = false;

		if (isIngame) {
			canvas.gameObject.SetActive (false);
		}

		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(.2f));
		isBusy = false;
	}


}
