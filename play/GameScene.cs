// The host's part that Unity's scene file plays: builds the objects the game's code needs, with each
// component's inspector fields set, and its first room, Entrance01. Art and sound are blank placeholders.
using System;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using InControl;
using PathologicalGames;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class GameScene
{
    /// <summary>
    /// Layer numbers 8 to 12; Build names them in this order, and masks are built from them as
    /// bits, so 1 &lt;&lt; Ground is 256.
    /// </summary>
    public const int Ground = 8, PlayerLayer = 9, EnemyLayer = 10, ItemLayer = 11, Obstacle = 12;

    /// <summary>
    /// A 1x1 blank texture with its pivot at the bottom-left corner; only the name tells one sprite
    /// from another.
    /// </summary>
    public static Sprite Art(string name) { var s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero); s.name = name; return s; }
    /// <summary>
    /// 4410 mono samples at 44100 Hz, so every clip lasts 0.1 s.
    /// </summary>
    public static AudioClip Sound(string name) { return AudioClip.Create(name, 4410, 1, 44100, false); }

    /// <summary>
    /// Components are added when the object is created, before position, tag and layer are set; tag
    /// stays unchanged when null, and layer 0 is Unity's Default layer.
    /// </summary>
    public static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, string tag = null, int layer = 0, params Type[] components)
    {
        var go = new GameObject(name, components);
        // With worldPositionStays false, the x and y given below are local to the parent rather
        // than world positions.
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        if (tag != null) go.tag = tag;
        go.layer = layer;
        return go;
    }

    public static BoxCollider2D Box(GameObject go, float w, float h, bool trigger = false, float ox = 0, float oy = 0)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(w, h);
        box.offset = new Vector2(ox, oy);
        box.isTrigger = trigger;
        return box;
    }

    public static Rigidbody2D Body(GameObject go, bool kinematic = false, float gravityScale = 1f, float mass = 1f)
    {
        var body = go.AddComponent<Rigidbody2D>();
        body.isKinematic = kinematic;
        body.gravityScale = gravityScale;
        body.mass = mass;
        return body;
    }

    /// <summary>
    /// Registers the configured object with Engine.MakePrefab, then returns its component of type
    /// T.
    /// </summary>
    public static T Prefab<T>(GameObject go) where T : Component { Engine.MakePrefab(go); return go.GetComponent<T>(); }

    static GameObject Particle(string name)
    {
        var go = Make(name, null, 0, 0, null, 0, typeof(ParticleSystem), typeof(AutoDestroyParticle));
        // Each particle prefab is set to half a second; AutoDestroyParticle rides on the same
        // object.
        go.GetComponent<ParticleSystem>().duration = 0.5f;
        return Prefab<Transform>(go).gameObject;
    }

    /// <summary>Starts a fresh world and builds the scene; Awake runs once it is all set, as in Unity.</summary>
    public static void Build()
    {
        Engine.Reset();
        Engine.BeginScene();
        string[] layers = { "Ground", "Player", "Enemy", "Item", "Obstacle" };
        // Gives layers 8 to 12 the names Ground, Player, Enemy, Item and Obstacle, so lookups by
        // name agree with the constants.
        for (int i = 0; i < layers.Length; i++) LayerMask.SetLayerName(Ground + i, layers[i]);

        // Four pools, each on an object with the same name as its poolName.
        foreach (var pool in new[] { "Particles", "Items", "Enemies", "Breakables" })
            Make(pool).AddComponent<SpawnPool>().poolName = pool;

        var hitSpark = Particle("HitSpark");
        var pickupSpark = Particle("PickupSpark");

        // Managers
        var audioManager = Make("AudioManager").AddComponent<AudioManager>();
        // Each name must match a public AudioSource field of AudioManager; GetField returns null
        // for an unknown name and SetValue then throws NullReferenceException.
        var sources = new[] { "audioMusic", "audioMusicCh2", "audioUI", "audioItem", "audioGem", "audioPlayer", "audioPlayerDeath", "audioAttack", "audioWeapon", "audioEnemyHit", "audioEnemyDeath" };
        foreach (var field in sources)
            typeof(AudioManager).GetField(field).SetValue(audioManager, Make(field, audioManager.transform).AddComponent<AudioSource>());
        // Each track's name drops "Music", so titleMusic becomes "title", and Status prints that
        // shorter name.
        foreach (var field in new[] { "titleMusic", "startGameFXMusic", "startAreaMusic", "lowerCastleMusic", "fightMusic", "playerDeathMusic" })
            typeof(AudioManager).GetField(field).SetValue(audioManager, new IntroloopAudio { name = field.Replace("Music", "") });
        // Sixteen clips named sound0 to sound15.
        audioManager.sounds = Enumerable.Range(0, 16).Select(i => Sound("sound" + i)).ToArray();

        Make("ActionManager").AddComponent<ActionManager>();
        Make("ManagerCinematic").AddComponent<ManagerCinematic>();
        Make("DialogueManager").AddComponent<DialogueManager>();
        Make("GameDataManager").AddComponent<GameDataManager>();
        var eventSystem = Make("EventSystem", null, 0, 0, null, 0, typeof(EventSystem), typeof(InControlInputModule));
        Make("UICamera", null, 0, 0, null, 0, typeof(Camera));

        // Player
        var player = Make("Player", null, 0, 1, "Player", PlayerLayer, typeof(PlayerInput), typeof(PlayerController2D), typeof(Controller2D), typeof(PlayerManager));
        // Only Ground is in the mask (256), so the controller's rays stop only at the Floor and
        // wall colliders of the room.
        player.GetComponent<Controller2D>().collisionMask = 1 << Ground;
        // Kinematic, so gravity and collisions do not move the player; Controller2D moves it by
        // Translate.
        Body(player, true);
        // With its centre at y 1 and height 2, the player's feet rest at y 0, which is the top of
        // the Floor (centre -0.5, height 1).
        Box(player, 1, 2);
        player.AddComponent<SpriteRenderer>().sprite = Art("Player");
        var anim = player.AddComponent<Animator>();
        // The attack clip calls Sword with true at 0.1 s and with false at 0.35 s, so the two
        // calls bracket one stretch of the clip.
        anim.AddClipEvent("attack", 0.1f, "Sword", true);
        anim.AddClipEvent("attack", 0.35f, "Sword", false);
        anim.AddClipEvent("weapon", 0.2f, "spawnWeapon");
        anim.AddClipEvent("hanging>done", 0.5f, "FinishClimb");
        // The child sits 1 unit ahead of the player; its trigger box starts inactive.
        var sword = Make("Sword", player.transform, 1f, 0, "PlayerWeapon", PlayerLayer, typeof(SwordController));
        Box(sword, 1.2f, 1f, true);
        sword.SetActive(false);
        var playerManager = player.GetComponent<PlayerManager>();
        playerManager.maxHealth = playerManager.currentHealth = 10;
        playerManager.maxMana = playerManager.currentMana = 100;
        playerManager.climbGripSound = Sound("climbGrip");
        playerManager.hitSound = Sound("hit");
        playerManager.attackSound = Sound("attack");

        // Camera and scenery
        var camera = Make("Main Camera", null, 0, 1, null, 0, typeof(Camera), typeof(CameraManager), typeof(ProCamera2DTransitionsFX));
        // Sets z to -10 so the camera stands in front of the scene objects, which all sit at z 0
        // or close to it.
        camera.transform.position = new Vector3(0, 1, -10);
        var cameraManager = camera.GetComponent<CameraManager>();
        cameraManager.camTarget = player.transform;
        cameraManager.minCameraPos = new Vector2(-5, 0);
        cameraManager.maxCameraPos = new Vector2(200, 20);
        var backgroundOutdoor = Make("BackgroundOutdoor");
        var backgroundCave = Make("BackgroundCave");
        backgroundCave.SetActive(false);
        var parallax = Make("Parallax", backgroundOutdoor.transform).AddComponent<ParallaxScroller>();
        parallax.targetCam = camera.transform;
        // Three layers at depths -0.2, -0.4 and -0.6, named from those numbers (for example
        // Layer-0.2) and all placed at y 2.
        parallax.backgrounds = new[] { -0.2f, -0.4f, -0.6f }.Select(z =>
        {
            var layer = Make("Layer" + z, parallax.transform);
            layer.transform.position = new Vector3(0, 2, z);
            layer.AddComponent<SpriteRenderer>().sprite = Art("Background");
            return layer.transform;
        }).ToArray();

        // GUI
        var gui = Make("GUI", null, 0, 0, null, 0, typeof(Canvas), typeof(GUIManager));
        var guiManager = gui.GetComponent<GUIManager>();
        // Twelve panels; alpha is 1 for indices 0 to 2 and 0 for all others.
        guiManager.MenuPanels = Enumerable.Range(0, 12).Select(i =>
        {
            var panel = Make("Panel" + i, gui.transform, 0, 0, null, 0, typeof(RectTransform), typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            panel.alpha = i <= 2 ? 1 : 0;
            return panel;
        }).ToArray();
        guiManager.MenuButtons = new GameObject[0];
        // Panel 11 serves as the health HUD, and the sliders, gem text and weapon icon below are
        // its children.
        guiManager.playerHealthHud = guiManager.MenuPanels[11];
        var hud = guiManager.MenuPanels[11].transform;
        guiManager.SliderHP = Make("HP", hud, 0, 0, null, 0, typeof(Slider)).GetComponent<Slider>();
        // Both bars start full: HP at 10 and MP at 100, taken from the player values set above.
        guiManager.SliderHP.value = guiManager.SliderHP.maxValue = playerManager.maxHealth;
        guiManager.SliderMP = Make("MP", hud, 0, 0, null, 0, typeof(Slider)).GetComponent<Slider>();
        guiManager.SliderMP.value = guiManager.SliderMP.maxValue = playerManager.maxMana;
        guiManager.GemText = Make("Gems", hud, 0, 0, null, 0, typeof(Text)).GetComponent<Text>();
        // CurrentWeapon and CurrentWepIcon point at the same object.
        guiManager.CurrentWeapon = guiManager.CurrentWepIcon = Make("CurrentWeapon", hud, 0, 0, null, 0, typeof(Image));
        guiManager.CurrentWeapon.GetComponent<Image>().sprite = Art("NoWeapon");
        guiManager.LogoPanel = Make("LogoPanel", gui.transform, 0, 0, null, 0, typeof(Animator)).GetComponent<Animator>();
        var startText = Make("StartText", gui.transform, 0, 0, null, 0, typeof(Animator), typeof(AnimationEnd));
        startText.GetComponent<AnimationEnd>().guiManager = guiManager;
        // Both start-text clips call animationDone at 0.5 s on the start text object, where
        // AnimationEnd holds the GUIManager.
        startText.GetComponent<Animator>().AddClipEvent("visible=false", 0.5f, "animationDone");
        startText.GetComponent<Animator>().AddClipEvent("visible=true", 0.5f, "animationDone");
        guiManager.StartText = startText.GetComponent<Animator>();
        // The resume button goes under panel 4.
        guiManager.DefaultPauseMenuSelection = Make("ResumeButton", guiManager.MenuPanels[4].transform, 0, 0, null, 0, typeof(PauseMenuNavigator));
        guiManager.DialogueUI = Make("DialogueUI", gui.transform, 0, 0, null, 0, typeof(exampleUI)).GetComponent<exampleUI>();
        // The two dialogue triggers are 1x2 boxes at x 500 and x 600, placed at the root rather
        // than under the room.
        guiManager.introDialogueTrigger = Box(Make("IntroDialogueTrigger", null, 500, 1), 1, 2, true);
        guiManager.finalBossDialogueTrigger = Box(Make("FinalBossDialogueTrigger", null, 600, 1), 1, 2, true);

        var levelManager = Make("LevelManager", null, 0, 1).AddComponent<LevelManager>();
        levelManager.playerManager = playerManager;
        levelManager.guiManager = guiManager;
        // Empty arrays rather than null.
        levelManager.weapons = new GameObject[0];
        levelManager.dropWeapons = new GameObject[0];
        levelManager.BackgroundOutdoor = backgroundOutdoor;
        levelManager.BackgroundCave = backgroundCave;
        // These back references must be set here, because nothing else wires the managers to one
        // another.
        guiManager.LevelManager = levelManager;
        playerManager.levelManager = levelManager;
        playerManager.guiManager = guiManager;

        // Prefabs the spawners hand out
        var gem = Make("Gem", null, 0, 0, "Item", ItemLayer, typeof(ItemController));
        // Mass 3 with normal gravity; the solid 0.5 box lands on the ground, and the larger 1x1
        // trigger is its pickup area.
        Body(gem, false, 1f, 3f);
        Box(gem, 0.5f, 0.5f);
        Box(gem, 1f, 1f, true);
        gem.GetComponent<ItemController>().effect = pickupSpark;
        gem.GetComponent<ItemController>().pickupSound = 8;
        // Registered only after all its fields are set, since the spawners hand out this
        // configured object.
        Engine.MakePrefab(gem);

        var fireball = Make("Fireball", null, 0, 0, "PlayerWeapon", ItemLayer, typeof(FireballController), typeof(AttackEnemy), typeof(Animator));
        // Gravity scale 0 keeps the fireball on a straight line; it has only a trigger box.
        Body(fireball, false, 0f);
        Box(fireball, 0.6f, 0.6f, true);
        var fireballController = fireball.GetComponent<FireballController>();
        fireballController.speed = 8; fireballController.damage = 1; fireballController.damageType = BaseWeaponController.DamageType.Magic;
        fireballController.uiSprite = Art("FireballIcon"); fireballController.hitEffect = hitSpark;
        fireballController.attackStartSound = Sound("fireballStart"); fireballController.attackHitSound = Sound("fireballHit");
        fireball.GetComponent<AttackEnemy>().Enemy = AttackEnemy.whatIsEnemy.Enemy;
        fireball.GetComponent<AttackEnemy>().Type = BaseWeaponController.DamageType.Magic;
        Engine.MakePrefab(fireball);

        var fireballPickup = Make("FireballPickup", null, 0, 0, "Item", ItemLayer, typeof(WeaponDrop));
        Body(fireballPickup);
        Box(fireballPickup, 0.8f, 0.8f);
        // The child trigger tagged Weapon starts disabled.
        var pickupTrigger = Box(Make("trigger", fireballPickup.transform, 0, 0, "Weapon", ItemLayer), 1f, 1f, true);
        pickupTrigger.enabled = false;
        var weaponDrop = fireballPickup.GetComponent<WeaponDrop>();
        // The pickup holds the fireball prefab's controller, so picking it up links to the
        // fireball set up above.
        weaponDrop.weapon = fireballController; weaponDrop.pickupSound = 7; weaponDrop.effect = pickupSpark;
        Engine.MakePrefab(fireballPickup);

        // The barrel has only a trigger box and no body, with 2 points of health.
        var barrel = Make("Barrel", null, 0, 0, "Breakable", 0, typeof(BreakableManager), typeof(SpriteRenderer));
        Box(barrel, 1, 1, true);
        var breakable = barrel.GetComponent<BreakableManager>();
        breakable.enemyHealth = 2; breakable.hitSound = 9; breakable.deathSound = 10; breakable.hitEffect = hitSpark; breakable.deathEffect = hitSpark;
        Engine.MakePrefab(barrel);

        var zombie = Make("Zombie", null, 0, 0, "Enemy", EnemyLayer, typeof(EnemyManager), typeof(MotorZombie), typeof(SpriteRenderer), typeof(Animator));
        Body(zombie);
        Box(zombie, 1, 2);
        var motor = zombie.GetComponent<MotorZombie>();
        // Both probes are 0.6 to the left of centre. EdgeCheck sits 1.1 down, just under the box
        // bottom at -1, so it lies below the feet.
        motor.WallCheck = Make("WallCheck", zombie.transform, -0.6f, 0).transform;
        motor.EdgeCheck = Make("EdgeCheck", zombie.transform, -0.6f, -1.1f).transform;
        // Walls for the zombie are the Ground layer only, the same mask the player uses.
        motor.WhatIsWall = 1 << Ground;
        var enemyManager = zombie.GetComponent<EnemyManager>();
        enemyManager.maxHealth = enemyManager.health = 3;
        enemyManager.HitEffect = enemyManager.DeathEffect = hitSpark;
        enemyManager.Loot = new GameObject[0];
        // The detection box reaches 6 units to each side and 2 up and down from the zombie's
        // centre.
        Box(Make("Detect", zombie.transform, 0, 0, null, EnemyLayer, typeof(DetectPlayer)), 12, 4, true);
        var attack = Make("Attack", zombie.transform, 0, 0, null, EnemyLayer, typeof(AttackEnemy));
        Box(attack, 1.2f, 2, true);
        attack.GetComponent<AttackEnemy>().Damage = 2;
        Engine.MakePrefab(zombie);

        // The first room
        var room = Make("Entrance01");
        // The Floor spans x -15 to 55. The walls are centred at -10 and 55, each 12 tall around y
        // 5, so they run from y -1 to 11.
        Box(Make("Floor", room.transform, 20, -0.5f, "Level", Ground), 70, 1);
        Box(Make("WallLeft", room.transform, -10, 5, "Level", Ground), 1, 12);
        Box(Make("WallRight", room.transform, 55, 5, "Level", Ground), 1, 12);
        var checkpoint = Make("Checkpoint", room.transform, 0, 1, "Checkpoint", 0, typeof(CheckPoint));
        Box(checkpoint, 1, 2, true);
        // The checkpoint stands at (0, 1), the player's start point.
        levelManager.currentCheckpoint = checkpoint;
        // In an expression inside this class the name Spawner finds the Spawner method, so
        // global:: is needed to reach the type and its SpawnType enum.
        Spawner(room, "FireballSpawner", 21, 1, global::Spawner.SpawnType.FireballPickup).fireballPickup = weaponDrop;
        // At y 0.5 a spawned barrel, 1 unit tall, has its bottom on the floor at y 0.
        var barrelSpawner = Spawner(room, "BarrelSpawner", 26, 0.5f, global::Spawner.SpawnType.Barrel);
        barrelSpawner.barrelBreakable = breakable;
        // Replaces the empty loot array that the helper set.
        barrelSpawner.loot = new[] { gem };
        Spawner(room, "ZombieSpawner", 40, 1, global::Spawner.SpawnType.Zombie).zombieEnemy = enemyManager;

        Engine.EndScene();
    }

    /// <summary>
    /// In a type position the name resolves to the Spawner class; the helper fills loot and
    /// targetList with empty arrays so callers set only what they need.
    /// </summary>
    public static Spawner Spawner(GameObject room, string name, float x, float y, Spawner.SpawnType type)
    {
        var spawner = Make(name, room.transform, x, y, null, 0, typeof(SpriteRenderer), typeof(Spawner)).GetComponent<Spawner>();
        spawner.spawnType = type;
        spawner.loot = new GameObject[0];
        spawner.targetList = new Transform[0];
        return spawner;
    }

    /// <summary>One status line: frame and time, player position, health, mana, gems, weapon, time scale, music.</summary>
    public static string Status()
    {
        // Falls back to a scene search while the singleton is still null.
        var player = PlayerManager.Instance ?? UnityEngine.Object.FindObjectOfType<PlayerManager>();
        // Current may be null when nothing is playing; the format then prints "none".
        var music = IntroloopPlayer.Instance.Current;
        Vector3 p = player.transform.position;
        // InvariantCulture keeps a '.' as the decimal point under any locale.
        return string.Format(System.Globalization.CultureInfo.InvariantCulture,
            "== frame {0} t={1:0.00}s player=({2:0.00}, {3:0.00}) hp={4}/{5} mp={6}/{7} gems={8} weapon={9} timeScale={10} music={11}",
            Time.frameCount, Time.time, p.x, p.y, player.currentHealth, player.maxHealth, player.currentMana, player.maxMana,
            GameDataManager.GemsCollected, player.currentWeapon ? player.currentWeapon.name : "none", Time.timeScale, music != null ? music.name : "none");
    }
}
