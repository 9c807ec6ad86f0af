/*
 * End-to-end xUnit tests that build the game scene, step it frame by frame with Play.Keys or call
 * GUIManager button handlers directly, and then assert on menu panels, time scale, music,
 * dialogue, cinematics, audio sources, saved prefs and input actions. Most tests begin with
 * GameScene.Build or Play.StartRun, so the singletons they read come from a freshly built scene.
 * Frame counts stand in for time. The one-second real-time wait finishes between frame 45 and
 * frame 55, which puts one frame at about a fiftieth of a second. The two tests that write prefs
 * clear them before and after, so no saved values carry into other tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using InControl;
using PathologicalGames;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Prefs = MelbeLix.PlayerPrefs;

public class MenuAndSystemTests
{
    /// <summary>
    /// Builds the scene and idles 250 frames before handing back the menu manager, so the title
    /// screen is up before the test presses anything.
    /// </summary>
    static GUIManager Title() { GameScene.Build(); Play.Keys("-", 250); return GUIManager.Instance; }
    /// <summary>
    /// Panels slide rather than hide, so tests read the anchored position. In these tests y -360 is
    /// where options and stage select sit when open, and y 368 is where options rests when closed.
    /// </summary>
    static Vector2 Pos(CanvasGroup panel) { return ((RectTransform)panel.transform).anchoredPosition; }
    /// <summary>
    /// The null-conditional gives null instead of throwing when no track is current.
    /// </summary>
    static string Music() { return IntroloopPlayer.Instance.Current?.name; }

    /// <summary>
    /// Adds a dialogue assignment to go. Its alias is the object's name and its lines are spoken in
    /// the order given; the tests pass it to DialogueManager.Begin or leave it on an object that an
    /// action host uses.
    /// </summary>
    static VIDE_Assign Talk(GameObject go, params string[] lines)
    {
        var assign = go.AddComponent<VIDE_Assign>();
        assign.alias = go.name;
        assign.lines = lines;
        return assign;
    }

    [Fact]
    public void Job02_TitleOptionsAndStageSelectStartARunThenOptionsInGame()
    {
        var gui = Title();
        // These are fixed positions in the scene's panel list, and every later assertion depends
        // on this order.
        CanvasGroup main = gui.MenuPanels[2], options = gui.MenuPanels[3], pause = gui.MenuPanels[4], stages = gui.MenuPanels[7];
        // OptionButton toggles. The first call slides options in and fades main to 0; the second
        // slides it back out to y 368 and restores main. Thirty frames are enough for each slide.
        gui.OptionButton();
        Play.Keys("-", 30);
        Assert.Equal(new Vector2(0, -360), Pos(options));
        Assert.Equal(0f, main.alpha);
        gui.OptionButton();
        Play.Keys("-", 30);
        Assert.Equal(new Vector2(0, 368), Pos(options));
        Assert.Equal(1f, main.alpha);

        // SelectButton(1) opens stage select and StageButton(1) starts the first stage. After 400
        // frames the run panel is fully visible, the start area's track plays and player input is
        // on.
        gui.SelectButton(1);
        Play.Keys("-", 30);
        Assert.Equal(new Vector2(0, -360), Pos(stages));
        gui.StageButton(1);
        Play.Keys("-", 400);
        Assert.Equal(1f, gui.MenuPanels[11].alpha);
        Assert.Equal("startArea", Music());
        Assert.True(PlayerManager.Instance.IsInputEnabled);

        // Return pauses the run by setting time scale to 0. Options opened from the pause menu
        // hides the pause panel, and closing options brings the pause panel back at x 80. Options
        // therefore returns to whichever menu opened it, as the title half of this test also
        // shows.
        Play.Keys("Return", 1);
        Play.Keys("-", 30);
        Assert.Equal(0f, Time.timeScale);
        gui.OptionButton();
        Play.Keys("-", 30);
        Assert.Equal(new Vector2(0, -360), Pos(options));
        Assert.False(pause.gameObject.activeSelf);
        gui.OptionButton();
        Play.Keys("-", 30);
        Assert.False(options.gameObject.activeSelf);
        Assert.Equal(new Vector2(80, 0), Pos(pause));
        Assert.True(pause.gameObject.activeSelf);

        // The quit request is read straight from the engine flag, with no frames stepped.
        gui.QuitButton();
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void Job02_ReturnPausesAndReturnOrCancelResumes()
    {
        Play.StartRun();
        var gui = GUIManager.Instance;
        // Time stops on the same frame as the press, and focus moves to the default pause
        // selection, which carries the pause-menu navigator. The panel fade-in takes the following
        // 30 frames.
        Play.Keys("Return", 1);
        Assert.Equal(0f, Time.timeScale);
        Assert.Same(gui.DefaultPauseMenuSelection, EventSystem.current.currentSelectedGameObject);
        Assert.NotNull(gui.DefaultPauseMenuSelection.GetComponent<PauseMenuNavigator>());
        Play.Keys("-", 30);
        Assert.Equal(1f, gui.MenuPanels[4].alpha);
        Assert.False(gui.MenuPanels[11].gameObject.activeSelf);

        // A second Return resumes time at once, but the pause panel is only deactivated after its
        // fade-out.
        Play.Keys("Return", 1);
        Assert.Equal(1f, Time.timeScale);
        Play.Keys("-", 30);
        Assert.False(gui.MenuPanels[4].gameObject.activeSelf);
        Assert.Equal(1f, gui.MenuPanels[11].alpha);

        Play.Keys("Return", 1);
        Play.Keys("-", 30);
        Assert.Equal(0f, Time.timeScale);
        // L also closes the pause menu. It is bound to Dash in the default controls, so the same
        // key serves as cancel here.
        Play.Keys("L", 1);
        Assert.Equal(1f, Time.timeScale);
        Play.Keys("-", 30);
        Assert.False(gui.MenuPanels[4].gameObject.activeSelf);
    }

    [Fact]
    public void Job02_HoldingReturnThreeSecondsReturnsToTitleAndResetsTheRun()
    {
        // Makes the run dirty so the reset can be checked. Walking right picks up a weapon, K
        // casts it so an Items pool entry is spawned, and health, mana and gems are moved off
        // their defaults.
        var pm = Play.StartRun();
        var gui = GUIManager.Instance;
        var items = PoolManager.Pools["Items"];
        Play.Keys("D", 40);
        Play.Keys("-", 20);
        Assert.NotNull(pm.currentWeapon);
        Play.Keys("K", 1);
        Play.Keys("-", 12);
        Assert.Contains(items.transform.Cast<Transform>(), items.IsSpawned);
        pm.currentHealth = 4;
        pm.currentMana = 0;
        GameDataManager.GemsCollected = 7;
        gui.UpdateGems(7);

        // Holding Return for 152 frames is the three-second hold at about 50 frames a second. The
        // first press pauses the game, and time stays stopped while the return to title runs.
        Play.Keys("Return", 152);
        Assert.Equal(0f, Time.timeScale);
        // Fifty-five frames later the run is reset: the weapon list is emptied, the HUD icon shows
        // NoWeapon, and health and the HP slider are at max. Mana is within one of max, the gem
        // count and text are 0, and no Items pool entry is spawned.
        Play.Keys("-", 55);
        Assert.Empty(pm.availableWeapons);
        Assert.Null(pm.currentWeapon);
        Assert.Equal("NoWeapon", gui.CurrentWeapon.GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.Equal(pm.maxHealth, pm.currentHealth);
        Assert.True(pm.currentMana >= pm.maxMana - 1);
        Assert.Equal(pm.maxHealth, gui.SliderHP.value);
        Assert.Equal("0", gui.GemText.text);
        Assert.Equal(0, GameDataManager.GemsCollected);
        Assert.DoesNotContain(items.transform.Cast<Transform>(), items.IsSpawned);
        // Reflection reads the private hasSpawned field, so the test can require it to be false on
        // every spawner after the reset.
        var hasSpawned = typeof(Spawner).GetField("hasSpawned", BindingFlags.NonPublic | BindingFlags.Instance);
        Assert.All(UnityEngine.Object.FindObjectsOfType<Spawner>(), s => Assert.False((bool)hasSpawned.GetValue(s)));
        // After 100 more frames the title is back: time runs again, title music plays and panel 0
        // is fully visible.
        Play.Keys("-", 100);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("title", Music());
        Assert.Equal(1f, gui.MenuPanels[0].alpha);
    }

    [Fact]
    public void Rule_ButtonsAreIgnoredWhileBusyAndTheStartTextClipClearsIt()
    {
        var gui = Title();
        CanvasGroup options = gui.MenuPanels[3];
        // Two calls in the same frame count once. The second is ignored while the first slide is
        // running, so options ends open instead of closed.
        gui.OptionButton();
        gui.OptionButton();
        Play.Keys("-", 30);
        Assert.Equal(new Vector2(0, -360), Pos(options));
        gui.OptionButton();
        Play.Keys("-", 30);
        Assert.Equal(new Vector2(0, 368), Pos(options));

        // Space starts a run; its overlay fade and the 1 s load keep the gate shut, only the StartText clip at 0.5 s opens it.
        Play.Keys("Space", 1);
        // This call comes 11 frames after Space, about 0.22 s, which is before the 0.5 s clip, so
        // the gate is still shut and options stays at 368.
        Play.Keys("-", 10);
        gui.OptionButton();
        Play.Keys("-", 1);
        Assert.Equal(new Vector2(0, 368), Pos(options));
        // This call comes 32 frames in, about 0.64 s, which is past the clip, so it is accepted
        // and options starts moving within one frame.
        Play.Keys("-", 20);
        gui.OptionButton();
        Play.Keys("-", 1);
        Assert.True(Pos(options).y < 368);
    }

    [Fact]
    public void Job13_TriggerStartsADialogueThatSpaceAdvancesThenHandsInputBack()
    {
        var pm = Play.StartRun();
        // An elder carries a reset action host wired to the dialogue manager and two lines. A
        // 1-by-2 trigger zone under a sign at x 19.8 targets that host, so walking right into the
        // zone starts the conversation.
        var elder = GameScene.Make("Elder", null, 30, 1, null, 0, typeof(ActionHostGameReset));
        elder.GetComponent<ActionHostGameReset>().dialogManager = DialogueManager.Instance;
        Talk(elder, "Hello", "Farewell");
        var sign = GameScene.Make("Sign", null, 19.8f, 1);
        var zone = GameScene.Make("Zone", sign.transform, 0, 0, null, 0, typeof(ActionTrigger));
        GameScene.Box(zone, 1, 2, true);
        zone.GetComponent<ActionTrigger>().ActionTargets = new ActionHost[] { elder.GetComponent<ActionHostGameReset>() };

        // Play.Logged captures log output during the action, and that is how the spoken line is
        // observed. While the dialogue is active, input is off and the player has stopped short of
        // x 19.5.
        string log = Play.Logged(() => Play.Keys("D", 40));
        Assert.Contains("Dialogue: Hello", log);
        Assert.True(DialogueManager.Instance.IsDialogueActive);
        Assert.False(pm.IsInputEnabled);
        float x = pm.transform.position.x;
        Assert.True(x < 19.5f);

        // Space advances to the second line, and the dialogue is still active.
        log = Play.Logged(() => { Play.Keys("Space", 1); Play.Keys("-", 1); });
        Assert.Contains("Dialogue: Farewell", log);
        Assert.True(DialogueManager.Instance.IsDialogueActive);
        // Height is recorded so the test can show that the Space which closes the dialogue is not
        // also taken as a jump.
        float y = pm.transform.position.y;
        Play.Keys("Space", 1);
        Play.Keys("-", 10);
        Assert.False(DialogueManager.Instance.IsDialogueActive);
        Assert.True(pm.IsInputEnabled);
        Assert.Equal(y, pm.transform.position.y, 2);
        // Walking right again carries the player more than a unit past where the dialogue stopped
        // it.
        Play.Keys("D", 20);
        Assert.True(pm.transform.position.x > x + 1);
    }

    [Fact]
    public void Job14_CinematicRunsStepsInOrderMovesThePlayerAndYieldsToDialogue()
    {
        var pm = Play.StartRun();
        var cinematic = ManagerCinematic.Instance;
        var A = ManagerCinematic.CinematicAction.ActionType.PlayAnimation;
        var M = ManagerCinematic.CinematicAction.ActionType.MovePlayer;
        float x = pm.transform.position.x;
        // The steps are camera to target, an animation, then two MovePlayer steps, the first
        // leftward and the second rightward. Input is off from Begin onward, so holding D for 15
        // frames leaves x unchanged during the animation step.
        cinematic.Begin(new List<ManagerCinematic.CinematicAction> {
            new ManagerCinematic.CinematicAction(ManagerCinematic.CinematicAction.ActionType.CameraToTarget),
            new ManagerCinematic.CinematicAction(A),
            new ManagerCinematic.CinematicAction(M, 0.4f, null, Vector3.left, 1f),
            new ManagerCinematic.CinematicAction(M, 0, null, Vector3.right, 0.2f) });
        Assert.False(pm.IsInputEnabled);
        Play.Keys("D", 15);
        Assert.Equal(A, cinematic.ActiveAction.Action);
        Assert.Equal(x, pm.transform.position.x, 2);
        // After 40 more frames the first move step is active and has carried the player more than
        // a unit left.
        Play.Keys("-", 40);
        Assert.Equal(M, cinematic.ActiveAction.Action);
        Assert.True(pm.transform.position.x < x - 1);
        Assert.True(cinematic.IsPlaying);
        // Forty frames later every step has finished and input is back. The last check shows
        // nothing keeps moving the player once the cinematic is over.
        Play.Keys("-", 40);
        Assert.False(cinematic.IsPlaying);
        Assert.True(pm.IsInputEnabled);
        x = pm.transform.position.x;
        Assert.True(x < 14);
        Play.Keys("-", 10);
        Assert.Equal(x, pm.transform.position.x, 2);

        // A second cinematic is interrupted: starting a dialogue 10 frames in stops it and keeps
        // input off. One Space ends the single-line dialogue and gives input back.
        cinematic.Begin(new List<ManagerCinematic.CinematicAction> { new ManagerCinematic.CinematicAction(M, 0, null, Vector3.right, 3f) });
        Play.Keys("-", 10);
        DialogueManager.Instance.Begin(Talk(GameScene.Make("Guard"), "Halt"));
        Play.Keys("-", 2);
        Assert.False(cinematic.IsPlaying);
        Assert.False(pm.IsInputEnabled);
        Play.Keys("Space", 1);
        Assert.False(DialogueManager.Instance.IsDialogueActive);
        Assert.True(pm.IsInputEnabled);
    }

    [Fact]
    public void Job15_MusicAtEachTracksVolumeAndSoundsOnTheirSources()
    {
        Title();
        var audio = AudioManager.Instance;
        // After Title() a track is playing. Stage music resolves to the lower-castle track at
        // volume 0.5, and Fight music plays at 1, so each track keeps its own volume.
        Assert.True(audio.IsPlayingMusic);
        audio.PlayMusic(AudioManager.Music.Stage);
        Assert.Same(audio.lowerCastleMusic, IntroloopPlayer.Instance.Current);
        Assert.Equal(0.5f, IntroloopPlayer.Instance.Current.Volume);
        audio.StopMusic();
        Assert.False(audio.IsPlayingMusic);
        audio.PlayMusic(AudioManager.Music.Fight);
        Assert.Equal(1f, IntroloopPlayer.Instance.Current.Volume);

        // GetAreaMusic follows the player's last entered door, so a door whose room music is
        // PlayerDeath makes it return the death track.
        var door = GameScene.Make("Door", null, 50, 1, null, 0, typeof(DoorController));
        GameScene.Make("Spawn", door.transform);
        door.GetComponent<DoorController>().RoomMusic = AudioManager.Music.PlayerDeath;
        PlayerManager.Instance.lastEnteredDoor = door.GetComponent<DoorController>();
        Assert.Same(audio.playerDeathMusic, audio.GetAreaMusic());

        var clip = GameScene.Sound("fx");
        // Each row pairs a play call with the source it must use and the clip that source should
        // then hold. The indexed calls play the matching entry of sounds, and the others play the
        // clip passed in.
        var plays = new (Action play, AudioSource source, AudioClip clip)[] {
            (() => audio.PlayUISound(1), audio.audioUI, audio.sounds[1]),
            (() => audio.PlayItemCollected(2), audio.audioItem, audio.sounds[2]),
            (() => audio.PlayGemCollected(3), audio.audioGem, audio.sounds[3]),
            (() => audio.PlayEnemyHit(4), audio.audioEnemyHit, audio.sounds[4]),
            (() => audio.PlayEnemyDeath(5), audio.audioEnemyDeath, audio.sounds[5]),
            (() => audio.PlayPlayerSound(clip), audio.audioPlayer, clip),
            (() => audio.PlayAttack(clip), audio.audioAttack, clip),
            (() => audio.PlayWeaponHit(clip), audio.audioWeapon, clip) };
        foreach (var p in plays)
        {
            p.play();
            Assert.Same(p.clip, p.source.clip);
            Assert.True(p.source.isPlaying);
        }

        // With both flags off, every play call leaves a cleared source clip null, and asking for
        // title music keeps the fight track current, so nothing is assigned or switched.
        audio.soundOn = false;
        audio.musicOn = false;
        foreach (var p in plays) { p.source.clip = null; p.play(); Assert.Null(p.source.clip); }
        audio.PlayMusic(AudioManager.Music.Title);
        Assert.Same(audio.fightMusic, IntroloopPlayer.Instance.Current);
    }

    [Fact]
    public void Rule_PlayerPrefsSavesAndLoadsEachValueTypeThroughTheFile()
    {
        // One value of each supported type, lists included. The string holds colons and
        // semicolons, so the file round trip has to keep them inside the value.
        var when = new DateTime(2021, 3, 4, 5, 6, 7);
        var q = new Quaternion(0.1f, 0.2f, 0.3f, 0.9f);
        var values = new Dictionary<string, object> {
            { "s", "a : b ; c" }, { "f", 3.25f }, { "i", -42 }, { "b", true }, { "d", when },
            { "v", new Vector3(1, 2, 3) }, { "q", q },
            { "ls", new List<string> { "x", "y" } }, { "lf", new List<float> { 0.5f, 1.5f } },
            { "li", new List<int> { 1, 2 } }, { "lb", new List<bool> { true, false } },
            { "ld", new List<DateTime> { when, when.AddDays(1) } },
            { "lv", new List<Vector3> { new Vector3(4, 5, 6) } }, { "lq", new List<Quaternion> { q, Quaternion.identity } } };
        Prefs.Clear();
        // The cast to dynamic picks the Save overload for each value's runtime type when the
        // program runs, not the overload taking object.
        foreach (var kv in values) Prefs.Save(kv.Key, (dynamic)kv.Value);
        Prefs.Save<string>("unset", null);
        string file = Path.Combine(Play.SaveFolder, "rules.data");
        // Save(file) writes to disk and Clear empties memory, so the HasKey check shows that the
        // loads below come from the file alone.
        Prefs.Save(file);
        Prefs.Clear();
        Assert.False(Prefs.HasKey("s"));
        Prefs.Load(file);
        foreach (var kv in values)
        {
            // Loading as object must give back the saved runtime type. Lists are compared element
            // by element because List equality is by reference, and strings are excluded because
            // they are also IEnumerable.
            object loaded = Prefs.Load<object>(kv.Key);
            Assert.Equal(kv.Value.GetType(), loaded.GetType());
            if (kv.Value is IEnumerable list && !(kv.Value is string)) Assert.Equal(list.Cast<object>(), ((IEnumerable)loaded).Cast<object>());
            else Assert.Equal(kv.Value, loaded);
        }
        // The null string saved under "unset" still loads as null, and a key that was never saved
        // returns the supplied default of 7.
        Assert.Null(Prefs.Load<string>("unset"));
        Assert.Equal(7, Prefs.Load("missing", 7));
        Prefs.Clear();
    }

    [Fact]
    public void Rule_SavedDataWritesTheFieldOfItsTypeAndUpdateValueFollowsTheRuntimeType()
    {
        GameScene.Build();
        Prefs.Clear();
        var data = GameScene.Make("Data", null, 0, 0, null, 0, typeof(SavedData)).GetComponent<SavedData>();
        // UpdateValue stores each value in the field of its runtime type. The final 9.0 is a
        // double, and floatValue still reads 2.5, so a double does not land in the float field.
        data.UpdateValue(true);
        data.UpdateValue(2.5f);
        data.UpdateValue(7);
        data.UpdateValue("seven");
        data.UpdateValue(new Vector3(1, 2, 3));
        data.UpdateValue(9.0);
        Assert.True(data.boolValue);
        Assert.Equal(2.5f, data.floatValue);
        Assert.Equal(7, data.intValue);
        Assert.Equal("seven", data.stringValue);
        Assert.Equal(new Vector3(1, 2, 3), data.vector3Value);

        var copy = GameScene.Make("Copy", null, 0, 0, null, 0, typeof(SavedData)).GetComponent<SavedData>();
        // For each data type, both components share a key and type. SaveData writes the field for
        // that type and copy.LoadData reads it back, so each field of copy ends equal to the
        // original.
        foreach (SavedData.SavedDataType type in Enum.GetValues(typeof(SavedData.SavedDataType)))
        {
            data.dataKey = copy.dataKey = "key" + type;
            data.dataType = copy.dataType = type;
            data.SaveData();
            copy.LoadData();
        }
        Assert.True(copy.boolValue);
        Assert.Equal(2.5f, copy.floatValue);
        Assert.Equal(7, copy.intValue);
        Assert.Equal("seven", copy.stringValue);
        Assert.Equal(new Vector3(1, 2, 3), copy.vector3Value);
        Prefs.Clear();
    }

    [Fact]
    public void Job18_DefaultKeysAndPadControlsDriveTheirActionsAndMoveHasTwoAxes()
    {
        GameScene.Build();
        var c = PlayerControls.Default;
        var keys = new Dictionary<string, PlayerAction> {
            { "Space", c.Jump }, { "J", c.Attack }, { "K", c.SpellAttack }, { "Mouse1", c.SpellAttack }, { "I", c.ChangeSpell },
            { "L", c.Dash }, { "LeftArrow", c.BackSlide }, { "Return", c.Start },
            { "W", c.Up }, { "S", c.Down }, { "A", c.Left }, { "D", c.Right } };
        // Each default binding is pressed for one frame and must be the only pressed action.
        // Holding it a second frame clears WasPressed, and the following idle frame sets
        // WasReleased. K and Mouse1 both map to SpellAttack.
        foreach (var kv in keys)
        {
            Play.Keys(kv.Key, 1);
            Assert.True(kv.Value.WasPressed, kv.Key);
            Assert.Equal(new[] { kv.Value }, c.Actions.Where(a => a.IsPressed));
            Play.Keys(kv.Key, 1);
            Assert.False(kv.Value.WasPressed);
            Play.Keys("-", 1);
            Assert.True(kv.Value.WasReleased);
        }
        // Move combines two axes: D+W gives (1, 1), A+S gives (-1, -1), and the opposite keys A
        // and D cancel to 0 on x.
        Play.Keys("D+W", 1);
        Assert.Equal(new Vector2(1, 1), c.Move.Value);
        Play.Keys("A+S", 1);
        Assert.Equal(new Vector2(-1, -1), c.Move.Value);
        Play.Keys("A+D", 1);
        Assert.Equal(0f, c.Move.X);
        Play.Keys("-", 1);
        Play.Keys("-", 250);
        var pad = new InputDevice("Pad");
        // Attaching a pad logs the attach and a switch to that device and fades in panel 6. The
        // pad's Action1 drives Jump, and after detaching, Jump is no longer pressed.
        string log = Play.Logged(() =>
        {
            InputManager.AttachDevice(pad);
            pad.SetControl(InputControlType.Action1, 1);
            Play.Keys("-", 1);
            Assert.True(c.Jump.IsPressed);
            InputManager.DetachDevice(pad);
        });
        Assert.Contains("Attached: Pad", log);
        Assert.Contains("Switched: Pad", log);
        Assert.Contains("GuiManager.FadeInMenu: Panel6", log);
        Assert.Contains("Detatched: Pad", log);
        Assert.False(c.Jump.IsPressed);
    }

    [Fact]
    public void Job20_UtilityExtensionsAndRealTimeWait()
    {
        GameScene.Build();
        var source = GameScene.Make("Source", null, 0, 0, "Enemy", 0, typeof(SavedData), typeof(AudioSource));
        var data = source.GetComponent<SavedData>();
        data.dataKey = "k"; data.intValue = 5; data.vector3Value = Vector3.one; data.enabled = false;
        var sound = source.GetComponent<AudioSource>();
        sound.clip = GameScene.Sound("loop"); sound.volume = 0.3f; sound.loop = true;
        var target = GameScene.Make("Target", null, 0, 0, null, 0, typeof(AudioSource));
        // CopyComponent returns the target's component of that type, with fields copied, enabled
        // included. The AudioSource already present on the target is the one handed back, and the
        // target keeps its own name.
        var copied = data.CopyComponent(target);
        var copiedSound = sound.CopyComponent(target);
        Assert.Same(target.GetComponent<SavedData>(), copied);
        Assert.Same(target.GetComponent<AudioSource>(), copiedSound);
        Assert.Equal(("k", 5, Vector3.one, false), (copied.dataKey, copied.intValue, copied.vector3Value, copied.enabled));
        Assert.Equal((sound.clip, 0.3f, true), (copiedSound.clip, copiedSound.volume, copiedSound.loop));
        Assert.Equal("Target", target.name);

        // FormatTime skips a zero part between others: 3725 s is 1 h 2 m 5 s, 3605 s is 1 h 0 m 5
        // s and prints without minutes, and 0.5 s prints as 00s.
        Assert.Equal("01h:02m:05s", UtilityExtensions.FormatTime(3725));
        Assert.Equal("01h:05s", UtilityExtensions.FormatTime(3605));
        Assert.Equal("00s", UtilityExtensions.FormatTime(0.5f));
        Assert.Equal(new Vector2(1, 2), new Vector3(1, 2, 3).ToVector2());
        // AngleDir gives the sign of the turn from the first vector to the second: -1 from right
        // to up, 1 from up to right, and 0 for parallel vectors. The 3D forms take the up axis as
        // a third argument.
        Assert.Equal(-1f, Vector2.right.AngleDirTo(Vector2.up));
        Assert.Equal(1f, UtilityExtensions.AngleDir(Vector2.up, Vector2.right));
        Assert.Equal(1f, Vector3.forward.AngleDirTo(Vector3.right, Vector3.up));
        Assert.Equal(-1f, UtilityExtensions.AngleDir(Vector3.forward, Vector3.left, Vector3.up));
        Assert.Equal(0f, UtilityExtensions.AngleDir(Vector3.forward, Vector3.forward * 2, Vector3.up));
        // AngleTo is the unsigned angle in degrees: 90 between right and up, and 45 to (2, 2, 0),
        // checked to three places.
        Assert.Equal(90f, Vector3.right.AngleTo(Vector3.up), 3);
        Assert.Equal(45f, Vector3.right.AngleTo(new Vector3(2, 2, 0)), 3);

        bool done = false;
        IEnumerator Wait() { yield return CoroutineUtil.WaitForRealSeconds(1); done = true; }
        // With time scale 0 a scaled wait would never end, yet the one-second real-time wait
        // finishes between frames 45 and 55. Time scale is set back to 1 afterwards so later code
        // is not left paused.
        Time.timeScale = 0;
        data.StartCoroutine(Wait());
        Play.Keys("-", 45);
        Assert.False(done);
        Play.Keys("-", 10);
        Assert.True(done);
        Time.timeScale = 1;
    }
}
