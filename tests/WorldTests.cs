/*
 * Tests enemies, spawners, chests, doors, triggers, block pushing and scenery by building the game
 * scene, adding objects in a setup action and playing frames with Play.Keys. Run fills the shared
 * static fields Room, Gem, Spark, Barrel and Zombie from the built scene's spawners. New, Zone,
 * Foe and Spot read those fields, so they work only inside or after a Run. Foe turns a hand-made
 * enemy into a prefab, and Spot gives prefabs to a spawner in Room. Spawned finds the instance
 * that spawner put in the Enemies pool, and the test then drives it through key presses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CreativeSpore.SuperTilemapEditor;
using PathologicalGames;
using UnityEngine;
using Xunit;
using static GameScene;
using Object = UnityEngine.Object;
using ST = Spawner.SpawnType;

public class WorldTests
{
	/// <summary>
	/// Set by Run: Gem is the barrel spawner's first loot entry and Spark is the barrel's hit
	/// effect, reused as the hit and death effect of every Foe.
	/// </summary>
	static GameObject Gem, Spark;
	static EnemyManager Zombie;
	static BreakableManager Barrel;
	/// <summary>
	/// Entrance01, the room the player starts in, and the default parent for New and Spot.
	/// </summary>
	static Transform Room;
	static PlayerManager P => PlayerManager.Instance;
	static AudioManager Au => AudioManager.Instance;
	static string Music => IntroloopPlayer.Instance.Current?.name;
	static SpawnPool Pool(string name) => PoolManager.Pools[name];
	static float X(Component c) => c.transform.position.x;
	/// <summary>
	/// Without a parent the object goes under Room; Make is called with no tag and layer 0.
	/// </summary>
	static T New<T>(string name, float x, float y, Transform parent = null) where T : Component => Make(name, parent ?? Room, x, y, null, 0, typeof(T)).GetComponent<T>();
	/// <summary>
	/// A 1 by 2 trigger box standing at height 1, for things the player activates by walking into
	/// them.
	/// </summary>
	static T Zone<T>(string name, float x) where T : Component { var t = New<T>(name, x, 1); Box(t.gameObject, 1, 2, true); return t; }

	// Builds the scene plus what setup adds (woken after it), then the title, Space and the walk-in.
	static void Run(Action setup)
	{
		// ActiveActions is a static list, so it is emptied before the scene is built again;
		// otherwise hosts from the previous test's scene would stay in it.
		ActionManager.ActiveActions.Clear();
		Build();
		Room = GameObject.Find("Entrance01").transform;
		var barrels = GameObject.Find("BarrelSpawner").GetComponent<Spawner>();
		Gem = barrels.loot[0];
		Spark = (Barrel = barrels.barrelBreakable).hitEffect;
		Zombie = GameObject.Find("ZombieSpawner").GetComponent<Spawner>().zombieEnemy;
		// Setup runs after the fields above are filled, so it can use Room, Gem, Spark, Barrel and
		// Zombie.
		Engine.BeginScene();
		setup();
		Engine.EndScene();
		// The same frame counts as Play.StartRun: 250 title frames, Space, and 300 frames for the
		// walk-in, which ends with the player in control.
		Play.Keys("-", 250);
		Play.Keys("Space", 1);
		Play.Keys("-", 300);
	}

	/// <summary>
	/// A negative gravity leaves the enemy without a Rigidbody2D; zero or more adds one with that
	/// gravity. The body box is 1 wide and size times 2 high. With detect, a 12 by 4 DetectPlayer
	/// trigger child is added. Every Foe has 3 health, uses Spark for hit and death, and drops no
	/// loot. Callers get the prefab, not the scene object.
	/// </summary>
	static EnemyManager Foe(string name, Type motor, float size = 1, float gravity = -1, bool detect = true)
	{
		var go = Make(name, null, 0, 0, "Enemy", EnemyLayer, typeof(EnemyManager), motor, typeof(SpriteRenderer), typeof(Animator));
		if (gravity >= 0) Body(go, false, gravity);
		Box(go, 1, size * 2);
		if (detect) Box(Make("Detect", go.transform, 0, 0, null, EnemyLayer, typeof(DetectPlayer)), 12, 4, true);
		var foe = go.GetComponent<EnemyManager>();
		foe.maxHealth = foe.health = 3; foe.HitEffect = foe.DeathEffect = Spark; foe.Loot = new GameObject[0];
		return Prefab<EnemyManager>(go);
	}

	/// <summary>
	/// A skeleton with gravity 1, two sword children, a weapon sprite, and a 1 by 2 CheckPlayer
	/// trigger one unit to its left.
	/// </summary>
	static EnemyManager Skel(bool detect)
	{
		var skel = Foe("Skel", typeof(MotorSkel01), 1, 1, detect);
		var m = skel.GetComponent<MotorSkel01>();
		m.Sword01 = Make("Sword01", skel.transform); m.Sword02 = Make("Sword02", skel.transform);
		m.WeaponSprite = New<SpriteRenderer>("WeaponSprite", 0, 0, skel.transform);
		Box(Make("Check", skel.transform, -1, 0, null, EnemyLayer, typeof(CheckPlayer)), 1, 2, true);
		return skel;
	}

	/// <summary>
	/// Each prefab goes into every public Spawner field whose type accepts it. One EnemyManager
	/// therefore fills every EnemyManager slot, including zombieEnemy, so the spawn type alone
	/// decides which slot gets used.
	/// </summary>
	static Spawner Spot(string name, float x, float y, ST type, params Object[] prefabs)
	{
		var s = GameScene.Spawner(Room.gameObject, name, x, y, type);
		foreach (var p in prefabs) foreach (var f in typeof(Spawner).GetFields().Where(f => f.FieldType.IsInstanceOfType(p))) f.SetValue(s, p);
		return s;
	}

	/// <summary>
	/// First throws when the spawner has no enemy in the pool, so a test fails here if nothing was
	/// spawned.
	/// </summary>
	static T Spawned<T>(Spawner s) => Pool("Enemies").GetComponentsInChildren<EnemyManager>().First(e => e.SourcedSpawner == s).GetComponent<T>();

	/// <summary>
	/// Holds D or A one frame at a time until the player passes x, for at most 600 frames, then
	/// waits 10 frames. The player can end up to one frame's movement beyond x.
	/// </summary>
	static void WalkTo(float x)
	{
		string key = x > X(P) ? "D" : "A";
		for (int i = 0; i < 600 && (key == "D" ? X(P) < x : X(P) > x); i++) Play.Keys(key, 1);
		Play.Keys("-", 10);
	}

	static void Attack(int wait = 7) { Play.Keys("J", 1); Play.Keys("-", wait); }
	/// <summary>
	/// GetComponentsInChildren is called without includeInactive, so only active direct children of
	/// the pool count. An empty name counts all of them.
	/// </summary>
	static int Live(string pool, string name = "") => Pool(pool).GetComponentsInChildren<Transform>().Count(t => t.parent == Pool(pool).transform && t.name.StartsWith(name));
	/// <summary>
	/// Gems lying in the Items pool plus gems already collected, so a new drop counts whether or
	/// not the player picked it up.
	/// </summary>
	static int Loot() => Live("Items", "Gem") + GameDataManager.GemsCollected;
	/// <summary>
	/// A red tint: full red with green below 1. Plain white is not flashing.
	/// </summary>
	static bool Flashing(Component c) { var tint = c.GetComponent<Renderer>().material.color; return tint.r == 1 && tint.g < 1; }

	[Fact]
	public void Job08_SwordHitsFlashThenKillWithEffectLootDeathTriggerAndReport()
	{
		Spawner spot = null;
		Run(() =>
		{
			spot = Spot("Dummies", 19.6f, 1, ST.Slime, Foe("Dummy", typeof(IntroMotorWall)));
			spot.loot = new[] { Gem };
			spot.isBoss = spot.isOneTimeSpawn = true;
			spot.tag = "Enemy"; // a copied death trigger copies the spawner's tag too
			var death = spot.gameObject.AddComponent<ActionDeathTrigger>();
			// The death trigger asks for fight music once the dummy dies.
			death.changeMusicAfterDeath = true; death.requestedMusic = AudioManager.Music.Fight;
		});
		var dummy = Spawned<EnemyManager>(spot);
		int loot = Loot();
		// Puts one entry into ActionsOnDeath so the test can check that killing a boss empties the
		// list.
		P.AddDeathAction(null);
		Attack();
		// The first hit takes health from 3 to 2 and starts the flash; 20 frames later the flash
		// has ended and the colour is white again.
		Assert.True(dummy.health == 2 && dummy.IsHit && Flashing(dummy));
		Play.Keys("-", 20);
		Assert.False(dummy.IsHit);
		Assert.Equal(Color.white, dummy.GetComponent<Renderer>().material.color);
		// The second hit brings health to 1, and waiting 50 frames lets its spark return to the
		// pool, so the third hit's particles can be counted from zero.
		Attack(50);
		Assert.Equal(0, Live("Particles"));
		Attack();
		Assert.False(dummy.gameObject.activeSelf || Pool("Enemies").IsSpawned(dummy.transform));
		// Two particles come from the killing blow: the hit effect and the death effect, both
		// Spark.
		Assert.Equal(2, Live("Particles"));
		Assert.Equal(loot + 1, Loot());
		Assert.Equal("fight", Music);
		Assert.Empty(P.ActionsOnDeath);
		// The spawner is one-time and its dummy died, so ReSpawn must not bring it back.
		spot.ReSpawn();
		Assert.False(dummy.gameObject.activeSelf);
	}

	[Fact]
	public void Rule_BlockingStopsMeleeAndRangedButNotMagic()
	{
		Spawner spot = null;
		Run(() => spot = Spot("Walls", 23.6f, 1, ST.Slime, Foe("Wall", typeof(IntroMotorWall), 2, detect: false)));
		var foe = Spawned<EnemyManager>(spot);
		// The wall is 2 high and has no detection child, so it stays put while blocking.
		foe.GetComponent<IntroMotorWall>().IsBlocking = true;
		WalkTo(21.8f);
		Attack(30);
		Assert.Equal(3, foe.health);
		// A blocked sword hit plays sound14 and takes no health.
		Assert.Equal("sound14", Au.audioEnemyHit.clip.name);
		var knife = New<KnifeController>("Knife", 0, 0);
		Body(knife.gameObject, false, 0);
		Box(knife.gameObject, 0.5f, 0.5f, true);
		knife.speed = 8; knife.damage = 1; knife.type = BaseWeaponController.DamageType.Ranged; knife.hitEffect = Spark;
		// A ranged knife with speed 8 is fired from the player's x at height 2.5. The hit sound is
		// cleared first, so sound14 afterwards proves the block played it again.
		knife = Object.Instantiate(Prefab<KnifeController>(knife.gameObject), new Vector3(X(P), 2.5f, 0), Quaternion.identity);
		Au.audioEnemyHit.clip = null;
		Play.Keys("-", 15);
		// A destroyed Unity object compares as false, so the knife is gone within 15 frames.
		Assert.False(knife);
		Assert.True(foe.health == 3 && Au.audioEnemyHit.clip.name == "sound14");
		// The K attack is expected to get through the block and take one health.
		Play.Keys("K", 1); Play.Keys("-", 20);
		Assert.Equal(2, foe.health);
	}

	[Fact]
	public void Job08_WanderersWakeThenTurnPatrolAndIdleWithinRange()
	{
		Spawner[] spots = null;
		Run(() =>
		{
			// The zombie's ledge is 4 wide at 102, with a 4 high wall 2.5 to its right. The slime
			// gets 20 units of ground at 120.
			var ledge = Box(Make("Ledge", Room, 102, -0.5f, "Level", Ground), 4, 1).transform;
			Box(Make("Wall", ledge, 2.5f, 2, "Level", Ground), 1, 4);
			Box(Make("Ground2", Room, 120, -0.5f, "Level", Ground), 20, 1);
			var slime = Foe("Slime", typeof(MotorSlime), 0.5f, 1);
			slime.GetComponent<MotorSlime>().Speed = 2;
			var eye = Foe("Eye", typeof(MotorFlyEye), 0.5f, 0);
			eye.GetComponent<MotorFlyEye>().Speed = 3;
			spots = new[] {
				Spot("Zombies", 102, 1, ST.Zombie, Zombie),
				Spot("Slimes", 120, 0.5f, ST.Slime, slime), Spot("Eyes", 140, 5, ST.FlyEyeLong, eye) };
		});
		var foes = spots.Select(Spawned<Transform>).ToArray();
		Play.Keys("-", 50);
		// Fifty frames after the run starts, none of the three has moved from its spawn x.
		Assert.Equal(new[] { 102f, 120, 140 }, foes.Select(f => (float)Math.Round(X(f), 2)));
		// A fixed random seed makes the slime's idle frames repeatable, so the idle count can be
		// held to a range.
		UnityEngine.Random.InitState(11);
		// A PlayerWeapon-tagged trigger with a body is dropped on each foe to wake it.
		foreach (var f in foes) Body(Box(Make("Bait", null, X(f), f.position.y, "PlayerWeapon"), 1, 1, true).gameObject, true);
		var min = foes.Select(X).ToArray();
		var max = min.ToArray();
		int idle = 0;
		for (int f = 0; f < 500; f++)
		{
			Play.Keys("-", 1);
			for (int i = 0; i < 3; i++) { min[i] = Math.Min(min[i], X(foes[i])); max[i] = Math.Max(max[i], X(foes[i])); }
			if (foes[1].GetComponent<Rigidbody2D>().velocity.x == 0) idle++;
		}
		// The zombie keeps to roughly 100.3 to 103.2, inside its ledge. The slime stays about 2
		// units either side of 120, and the eye about 3 units either side of 140.
		Assert.True(min[0] > 100 && min[0] < 100.6f && max[0] > 102.8f && max[0] < 103.5f, "zombie");
		Assert.True(min[1] > 117.9f && min[1] < 118.2f && max[1] > 121.8f && max[1] < 122.1f, "slime");
		Assert.True(min[2] > 136.8f && min[2] < 137.1f && max[2] > 142.9f && max[2] < 143.2f, "eye");
		// Between 150 and 250 of the 500 frames have the slime's horizontal velocity at zero.
		Assert.InRange(idle, 150, 250);
		// Spawned again 4 further right: they keep to the new spawn point.
		foreach (var s in spots.Skip(1)) { s.DeSpawn(); s.transform.position += Vector3.right * 4; s.Spawn(); }
		min = foes.Select(X).ToArray();
		for (int f = 0; f < 300; f++) { Play.Keys("-", 1); for (int i = 1; i < 3; i++) min[i] = Math.Min(min[i], X(foes[i])); }
		// After the shift, the slime's new range starts near 124 minus 2 and the eye's near 144
		// minus 3, so minimums above 121.8 and 140.7 show they followed the move.
		Assert.True(min[1] > 121.8f && min[2] > 140.7f, "respawned");
	}

	[Fact]
	public void Job08_HuntersHomeApproachAndAttack()
	{
		Spawner skulls = null, skels = null, axes = null;
		Run(() =>
		{
			skulls = Spot("Skulls", 24, 1, ST.FlyingSkull, Foe("Skull", typeof(MotorFlySkull), 0.5f, 0));
			skels = Spot("Skels", 23, 1, ST.Skeleton01, Skel(true));
			var axe = Foe("Axe", typeof(MotorAxeArmor), 1, 1);
			var m = axe.GetComponent<MotorAxeArmor>();
			m.highSpawn = Make("High", axe.transform, -0.6f, 0.6f); m.lowSpawn = Make("Low", axe.transform, -0.6f, -0.6f);
			m.WeaponSprite1 = Make("Weapon1", axe.transform); m.WeaponSprite2 = Make("Weapon2", axe.transform);
			var rang = New<BoomerangController>("Boomerang", 0, 0);
			Body(rang.gameObject); rang.speed = 300; rang.lifeTime = 1;
			m.weapon = Prefab<Transform>(rang.gameObject).gameObject;
			var clips = axe.GetComponent<Animator>();
			// The attack clip's events at 0.3 and 0.6 call the two weapon spawns, giving two
			// boomerangs per attack.
			clips.AddClipEvent("attack", 0.3f, "SpawnHighWeapon"); clips.AddClipEvent("attack", 0.6f, "SpawnLowWeapon");
			axes = Spot("Axes", 23.5f, 1, ST.AxeKnight, axe);
			// Direct-spawn-only spawners put nothing out until Spawn is called, so each hunter can
			// be tested alone.
			skulls.isDirectSpawnOnly = skels.isDirectSpawnOnly = axes.isDirectSpawnOnly = true;
		});
		skulls.Spawn();
		var skull = Spawned<Rigidbody2D>(skulls);
		// The skull homes in on the player and must reach x 20.3 within 150 frames.
		for (int i = 0; i < 150 && X(skull) > 20.3f; i++) Play.Keys("-", 1);
		Assert.True(X(skull) <= 20.3f);
		Attack();
		// A hit knocks the skull away to the right at a speed between 1 and 5.
		Assert.True(skull.GetComponent<EnemyManager>().IsHit && skull.velocity.x > 1 && skull.velocity.x < 5);
		var knock = skull.velocity;
		// The player is moved 3 units up; the knockback velocity stays unchanged for 4 frames
		// instead of turning toward the new position.
		P.transform.position += new Vector3(0, 3);
		Play.Keys("-", 4);
		Assert.Equal(knock, skull.velocity);

		axes.Spawn();
		var axe = Spawned<Transform>(axes);
		Play.Keys("-", 40);
		var rangs = Object.FindObjectsOfType<BoomerangController>();
		// After 40 frames both boomerangs fly left toward the player; with a lifetime of 1, none
		// are left 50 frames later.
		Assert.True(rangs.Length == 2 && rangs.All(r => r.GetComponent<Rigidbody2D>().velocity.x < 0));
		Play.Keys("-", 50);
		Assert.Empty(Object.FindObjectsOfType<BoomerangController>());
		Play.Keys("-", 50);
		Assert.True(X(axe) < 23.3f);

		skels.Spawn();
		var skel = Spawned<MotorSkel01>(skels);
		var anim = skel.GetComponent<Animator>();
		Play.Keys("-", 30);
		// Thirty frames after spawning, the skeleton has moved left with a scale x of 1 and is not
		// attacking yet. It is attacking once its CheckPlayer has found the player close.
		Assert.True(X(skel) < 23 && skel.transform.localScale.x == 1 && anim.currentState != "attack");
		Play.Keys("-", 100);
		Assert.True(skel.isPlayerClose && anim.currentState == "attack");
		WalkTo(12);
		Assert.False(skel.isPlayerClose);
	}

	[Fact]
	public void Job08_BossSyntaxFadesInTeleportsSummonsAndTakesItsSkullsAlong()
	{
		Spawner spot = null;
		ActionPlayerDeathWatch watch = null;
		Run(() =>
		{
			var boss = Foe("Syntax", typeof(BossSyntaxMotor));
			var m = boss.GetComponent<BossSyntaxMotor>();
			m.skullEnemySpawn = Foe("Skull", typeof(MotorFlySkull), 0.5f, 0).transform; m.skullSpawnPoint = Make("Point", boss.transform, 0, 2).transform;
			spot = Spot("Boss", 24, 1, ST.BossSyntax, boss);
			spot.targetList = new[] { Make("Far", Room, 30, 1).transform, Make("Near", Room, 19.6f, 1).transform };
			spot.isDirectSpawnOnly = true;
			// The watch is placed at height 50 so the player never enters it; the test sets
			// isInBossFight by hand.
			watch = New<ActionPlayerDeathWatch>("Watch", 0, 50);
		});
		watch.isInBossFight = true;
		Assert.DoesNotContain("Exception", Play.Logged(spot.Spawn));
		var boss = Spawned<BossSyntaxMotor>(spot);
		var look = boss.GetComponent<Renderer>().material;
		Play.Keys("-", 1);
		// The boss starts almost black and fades to white within 45 frames.
		Assert.True(look.color.r < 0.1f);
		Play.Keys("-", 45);
		Assert.Equal(Color.white, look.color);
		// Waits until the boss stands on the second target, where it is fully transparent.
		for (int i = 0; i < 140 && boss.transform.position != spot.targetList[1].position; i++) Play.Keys("-", 1);
		Assert.Equal(0, look.color.a);
		Play.Keys("-", 45);
		var skull = Assert.Single(boss.spawnedSkulls);
		// Forty-five frames later it is at that target in the attack state with exactly one skull,
		// and the skull came from the Enemies pool.
		Assert.True(boss.transform.position == spot.targetList[1].position && boss.GetComponent<Animator>().currentState == "attack" && Pool("Enemies").IsSpawned(skull));
		// Three hits on 3 health kill the boss. Its skull is despawned with it, and the watch
		// leaves the boss fight.
		Attack(30); Attack(30); Attack();
		Assert.False(boss.gameObject.activeSelf || skull.gameObject.activeSelf || watch.isInBossFight);
		spot.Spawn();
		Play.Keys("-", 200);
		// A fresh spawn summons a skull again, and DeSpawn takes that skull away too.
		skull = Assert.Single(boss.spawnedSkulls);
		spot.DeSpawn();
		Assert.False(skull.gameObject.activeSelf);
	}

	/// <summary>
	/// The door is reparented to its room while keeping its world position. Its Spawn child lies 3
	/// units to the side, right for doors past x 100 and left otherwise. For example, arriving
	/// through the cave door at 300 puts the player near 303, as the test below checks.
	/// </summary>
	static DoorController Door(Transform room, float x, AudioManager.Music music, LevelManager.RoomBackgroundType background)
	{
		var door = Zone<DoorController>("Door", x);
		door.transform.SetParent(room, true);
		Make("Spawn", door.transform, x > 100 ? 3 : -3, 0);
		door.Room = room.gameObject; door.RoomMusic = music; door.RoomBackground = background;
		return door;
	}

	[Fact]
	public void Job10_DoorSwapsRoomsSpawnsMusicAndBackground()
	{
		Spawner caveZombies = null;
		Run(() =>
		{
			var cave = Make("Cave01").transform;
			Box(Make("Floor", cave, 300, -0.5f, "Level", Ground), 40, 1);
			var a = Door(Room, 20, AudioManager.Music.StartArea, LevelManager.RoomBackgroundType.Outdoor);
			var b = Door(cave, 300, AudioManager.Music.Fight, LevelManager.RoomBackgroundType.Cave);
			a.ToDoor = b; b.ToDoor = a;
			caveZombies = GameScene.Spawner(cave.gameObject, "CaveZombies", 310, 1, ST.Zombie);
			caveZombies.zombieEnemy = Zombie;
		});
		var barrel = Pool("Breakables").GetComponentInChildren<BreakableManager>();
		// The cave spawner has put out nothing while the player is in the entrance.
		Assert.DoesNotContain(Pool("Enemies").GetComponentsInChildren<EnemyManager>(), e => e.SourcedSpawner == caveZombies);
		Play.Keys("D", 20);
		// Twenty frames of D reach the door at x 20, and input is taken away during the move.
		Assert.False(P.IsInputEnabled);
		Play.Keys("-", 25);
		Assert.Equal(303, X(P), 1);
		Assert.Equal(310, X(Spawned<Transform>(caveZombies)), 1);
		// After the move, the entrance barrel is despawned, the cave zombie stands at 310, fight
		// music plays, control is back and the cave background replaces the outdoor one.
		Assert.True(!barrel.gameObject.activeSelf && Music == "fight" && P.IsInputEnabled);
		Assert.True(GameObject.Find("BackgroundCave") && !GameObject.Find("BackgroundOutdoor"));
	}

	[Fact]
	public void Rule_SpawnerUsesEachTypesPoolAndHandsItsDataOn()
	{
		var spots = new List<Spawner>();
		Run(() =>
		{
			var foe = Foe("Foe", typeof(IntroMotorWall), detect: false);
			var skel = Skel(false);
			var axe = Foe("Axe", typeof(MotorAxeArmor), detect: false);
			var pickup = GameObject.Find("FireballSpawner").GetComponent<Spawner>().fireballPickup;
			foreach (ST t in Enum.GetValues(typeof(ST)))
			{
				// Each spawn type gets its own spawner at height 50, 10 units apart by enum value.
				// Every prefab slot is filled through Spot.
				var s = Spot(t.ToString(), 200 + 10 * (int)t, 50, t, foe, Barrel, pickup);
				s.skeleton01Enemy = skel; s.axeKnightEnemy = axe; s.loot = new[] { Gem };
				s.isDirectSpawnOnly = s.enemyFaceRight = s.isBoss = true;
				s.gameObject.AddComponent<ActionDeathTrigger>();
				spots.Add(s);
			}
		});
		var items = spots.Select(s =>
		{
			var t = s.spawnType;
			// The pool follows the type: names ending in Pickup use Items, the enum range Barrel
			// to TorchWall uses Breakables, and everything else uses Enemies.
			string pool = t.ToString().EndsWith("Pickup") ? "Items" : t >= ST.Barrel && t <= ST.TorchWall ? "Breakables" : "Enemies";
			// A spawned item is found as a direct child of the pool standing exactly on the
			// spawner's position.
			Func<Transform> item = () => Pool(pool).GetComponentsInChildren<Transform>().FirstOrDefault(i => i.parent == Pool(pool).transform && i.position == s.transform.position);
			Assert.Null(item());
			s.Spawn();
			var it = item();
			var enemy = it.GetComponent<EnemyManager>();
			// Breakables get the spawner's loot array itself, not a copy.
			if (pool == "Breakables") Assert.Same(s.loot, it.GetComponent<BreakableManager>().loot);
			if (enemy)
				Assert.True(enemy.SourcedSpawner == s && enemy.IsPlayerDeathActionsClearedOnDeath && enemy.actionDeathTrigger && enemy.actionDeathTrigger == it.GetComponent<ActionDeathTrigger>() && (t == ST.BossSyntax || enemy.Loot == s.loot), t.ToString());
			// With enemyFaceRight set, skeletons and axe knights are flipped to a scale x of -1.
			if (t == ST.Skeleton01 || t == ST.AxeKnight) Assert.Equal(-1, it.localScale.x);
			s.DeSpawn();
			Play.Keys("-", 1);
			Assert.False(it.gameObject.activeSelf);
			// After DeSpawn only the BossSyntax item still has an ActionDeathTrigger.
			Assert.Equal(t == ST.BossSyntax, (bool)it.GetComponent<ActionDeathTrigger>());
			s.Spawn();
			// Spawning again reuses the same pooled instance.
			Assert.True(it.gameObject.activeSelf);
			return it;
		}).ToList();
		Spawner.DespawnAll();
		Assert.All(items, i => Assert.False(i.gameObject.activeSelf));
	}

	[Fact]
	public void Rule_OneTimeSpawnerStopsOnlyAfterItsItemDied()
	{
		Spawner spot = null;
		Run(() => (spot = Spot("Once", 30, 1, ST.Slime, Foe("Foe", typeof(IntroMotorWall), detect: false))).isOneTimeSpawn = true);
		var foe = Spawned<EnemyManager>(spot);
		// Despawning a one-time item that is still alive does not stop it from coming back.
		spot.DeSpawn(); spot.ReSpawn();
		Assert.True(foe.gameObject.activeSelf);
		// Three magic damage kills the 3-health foe, after which ReSpawn keeps it away.
		foe.giveDamage(3, BaseWeaponController.DamageType.Magic);
		spot.ReSpawn();
		Assert.False(foe.gameObject.activeSelf);
		// Reset lifts the stop, and the foe returns with full health.
		spot.Reset(); spot.ReSpawn();
		Assert.True(foe.gameObject.activeSelf && foe.health == 3);
	}

	[Fact]
	public void Job09_SwordOpensChestOnceAndBreaksBarrelWithLoot()
	{
		ChestManager chest = null, saved = null;
		Run(() =>
		{
			chest = Zone<ChestManager>("Chest", 23.5f);
			chest.tag = "Chest";
			chest.gameObject.AddComponent<SpriteRenderer>().sprite = Art("closed");
			chest.chestOpened = Art("opened"); chest.openSound = 11; chest.openEffect = Spark; chest.loot = new[] { Gem };
			// A copy placed out of reach at height 50 with saveCheck set must already be open when
			// the run starts.
			saved = Object.Instantiate(chest, new Vector3(0, 50, 0), Quaternion.identity);
			saved.saveCheck = true;
		});
		Func<ChestManager, string> sprite = c => c.GetComponent<SpriteRenderer>().sprite.name;
		Assert.True(saved.isOpened && sprite(saved) == "opened");
		WalkTo(21.5f);
		int loot = Loot();
		Attack(25);
		// The sword opens the chest, which shows the opened sprite, plays sound 11 on the death
		// source, makes one spark and drops one gem.
		Assert.True(chest.isOpened && sprite(chest) == "opened" && Au.audioEnemyDeath.clip.name == "sound11");
		Assert.True(Live("Particles", "HitSpark") == 1 && Loot() == loot + 1);
		Attack(40);
		// A second hit on the open chest drops nothing more.
		Assert.Equal(loot + 1, Loot());
		chest.ResetChest();
		Assert.False(chest.isOpened || sprite(chest) == "opened");
		var barrel = Pool("Breakables").GetComponentInChildren<BreakableManager>();
		WalkTo(24.4f);
		Attack();
		// The first hit leaves the barrel at 1 health, flashing, with sound 9.
		Assert.True(barrel.enemyHealth == 1 && barrel.isHit && Flashing(barrel) && Au.audioEnemyHit.clip.name == "sound9");
		Play.Keys("-", 40);
		Assert.True(!barrel.isHit && Live("Particles", "HitSpark") == 0);
		Attack();
		Assert.False(barrel.gameObject.activeSelf || Pool("Breakables").IsSpawned(barrel.transform));
		// The second hit breaks the barrel with sound 10, and two sparks and a second gem appear.
		Assert.True(Au.audioEnemyDeath.clip.name == "sound10" && Live("Particles", "HitSpark") == 2 && Loot() == loot + 2);
		GameObject.Find("BarrelSpawner").GetComponent<Spawner>().ReSpawn();
		// ReSpawn brings the same barrel back with the prefab's health.
		Assert.True(barrel.gameObject.activeSelf && barrel.enemyHealth == Barrel.enemyHealth);
	}

	static ActionTrigger Plate(float x, ActionDoor target)
	{
		// A sprite plate at floor level with a 1 by 2 trigger child just above it; when fired, it
		// acts on the gate.
		var trigger = New<ActionTrigger>("Trigger", 0, 0.9f, New<SpriteRenderer>("Plate", x, 0.1f).transform);
		Box(trigger.gameObject, 1, 2, true);
		trigger.ActionTargets = new ActionHost[] { target };
		return trigger;
	}

	static ActionDoor Gate(float x)
	{
		var gate = New<ActionDoor>("Gate", x, 1);
		gate.TargetAction = ActionManager.ActionType.ToggleDoor;
		// Closed at height 1 and open at height 4, with dust emission off until it moves.
		gate.Closed = new Vector3(x, 1, 0); gate.Open = new Vector3(x, 4, 0);
		gate.DoorSlideSound = Sound("slide");
		gate.DoorParticles = New<ParticleSystem>("Dust", 0, 0, gate.transform);
		gate.DoorParticles.enableEmission = false;
		return gate;
	}

	[Fact]
	public void Job11_TriggerSlidesDoorOnceUntilResetAndDeathTriggerReArmsIt()
	{
		ActionTrigger trap = null;
		ActionDoor gate = null;
		ActionTriggerReset rearm = null;
		ActionDeathTrigger onDeath = null;
		Run(() =>
		{
			(trap = Plate(19.5f, gate = Gate(100))).IsBossTrigger = true;
			(rearm = New<ActionTriggerReset>("ReArm", 104, 1)).hostTrigger = trap;
			Zone<ActionPlayerDeathWatch>("Watch", 19.5f).PlayerDeathActions = new ActionHost[] { rearm };
			Zone<ActionMusicTrigger>("Music", 19.5f).requestedMusic = AudioManager.Music.Fight;
			onDeath = New<ActionDeathTrigger>("OnDeath", 108, 1);
			onDeath.ActionTargets = new ActionHost[] { rearm };
			onDeath.changeMusicAfterDeath = onDeath.isMusicDelaySilent = true;
			onDeath.musicDelay = 0.5f; onDeath.requestedMusic = AudioManager.Music.Stage;
		});
		P.IsInBossFight = false;
		// Walks right until the trigger disables its own collider, which it does once it has
		// fired.
		for (int i = 0; i < 60 && trap.Collider2D.enabled; i++) Play.Keys("D", 1);
		Assert.True(gate.IsOpen && P.IsInBossFight && gate.DoorParticles.enableEmission && Au.audioUI.lastOneShot.name == "slide");
		Play.Keys("-", 12);
		// Twelve frames into the slide the gate is between heights 2 and 3; 20 frames later it
		// rests at 4 with the dust off.
		Assert.InRange(gate.transform.position.y, 2, 3);
		Assert.True(Flashing(trap.transform.parent) && Music == "fight");
		// The death watch at the plate has handed the player its reset action.
		Assert.Equal(new ActionHost[] { rearm }, P.ActionsOnDeath);
		Play.Keys("-", 20);
		Assert.True(gate.transform.position.y == 4 && !gate.DoorParticles.enableEmission);
		WalkTo(16);
		WalkTo(19.5f);
		// The used trigger stays off, so walking over the plate again leaves the gate open instead
		// of toggling it.
		Assert.True(gate.IsOpen);
		WalkTo(16);
		// ResetAll turns the trigger back on, and within 30 frames the gate has slid shut.
		ActionManager.Instance.ResetAll();
		Assert.True(trap.Collider2D.enabled);
		Play.Keys("-", 30);
		Assert.True(!gate.IsOpen && gate.transform.position.y == 1);
		WalkTo(19.5f);
		Assert.True(gate.IsOpen);
		onDeath.FireTrigger();
		onDeath.gameObject.SetActive(false); // as an enemy back in its pool
		// With the silent delay, the music stops at once.
		Assert.Null(Music);
		Play.Keys("-", 2);
		// Through the reset host, the death trigger closes the gate within 2 frames, and the stage
		// music starts after the delay.
		Assert.False(gate.IsOpen);
		Play.Keys("-", 25);
		Assert.Equal("lowerCastle", Music);
	}

	[Fact]
	public void Rule_TriggersFireOnExitAfterStayAndOnlyForTheirObject()
	{
		ActionTrigger press = null, stay = null, need = null;
		ActionDoor g1 = null, g2 = null, g3 = null;
		GameObject crate = null;
		Run(() =>
		{
			press = Plate(19.5f, g1 = Gate(100));
			// A pressure trigger holds the gate open only while the player stands on the plate.
			press.IsPressureTrigger = press.IsAlwaysActive = true;
			stay = Plate(23.5f, g2 = Gate(104));
			// With a delay of 1, the gate is still shut 20 frames after the player steps on and
			// open after 50.
			stay.TriggerDelay = 1;
			need = Plate(28, g3 = Gate(108));
			// The third plate answers only to the crate, so the player crossing it leaves the gate
			// shut until the crate is dropped onto it.
			need.RequiredObject = crate = Box(Make("Crate", Room, 40, 5), 0.8f, 0.8f).gameObject;
			Body(crate);
		});
		WalkTo(19);
		Assert.True(g1.IsOpen);
		WalkTo(21.5f);
		Assert.False(g1.IsOpen);
		WalkTo(23.2f);
		Play.Keys("-", 20);
		Assert.False(g2.IsOpen);
		Play.Keys("-", 30);
		Assert.True(g2.IsOpen);
		WalkTo(28);
		WalkTo(31);
		Assert.False(g3.IsOpen);
		crate.transform.position = new Vector3(28, 3, 0);
		Play.Keys("-", 40);
		Assert.True(g3.IsOpen);
	}

	static ActionHost Host(string name, float z)
	{
		// The host stands at x 18 with a depth z, and has both a 3D box collider and a 3 by 2
		// trigger box. Pushing moves it along z.
		var host = New<ActionHost>(name, 18, 1);
		host.gameObject.AddComponent<BoxCollider>();
		host.transform.position = new Vector3(18, 1, z);
		Box(host.gameObject, 3, 2, true);
		host.TargetAction = ActionManager.ActionType.MoveBlock;
		return host;
	}

	[Fact]
	public void Job12_InteractGrabsTheHostAheadAndPushesItUntilBlocked()
	{
		// Sets the private static sorting flag off before the scene is built; the test then
		// expects Block, not Behind, at the front of ActiveActions.
		typeof(ActionManager).GetField("_isSortingActions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		ActionHost block = null;
		Run(() => { Host("Behind", -1.5f); block = Host("Block", 1.5f); });
		var actions = ActionManager.Instance;
		Assert.Same(block, ActionManager.ActiveActions[0]);
		Play.Keys("E", 1);
		// E grabs the block and takes away normal movement.
		Assert.True(actions.IsHoldingBlock && !P.IsInputEnabled);
		Play.Keys("W", 55);
		Assert.True(actions.IsMovingBlock);
		Assert.InRange(block.transform.position.z, 1.6f, 2.4f);
		Play.Keys("-", 50);
		Assert.False(actions.IsMovingBlock);
		// One push moves the block from z 1.5 to 2.5, and the player ends at z 1.
		Assert.Equal(new Vector3(2.5f, 1), new Vector3(block.transform.position.z, P.transform.position.z));
		// A rock on the Obstacle layer at z 3.5 stops the next push, so the block stays at 2.5.
		Make("Rock", Room, 18, 1, null, Obstacle, typeof(BoxCollider)).transform.position = new Vector3(18, 1, 3.5f);
		Play.Keys("W", 55);
		Play.Keys("-", 50);
		Assert.Equal(2.5f, block.transform.position.z, 3);
		Play.Keys("E", 1);
		Assert.True(!actions.IsHoldingBlock && P.IsInputEnabled);
		// The hosts would otherwise stay in the static list after this test.
		ActionManager.ActiveActions.Clear();
		Play.Keys("-", 2);
	}

	[Fact]
	public void Job16_SceneryFollowsFadesTurnsAndTidiesUp()
	{
		Tilemap wall = null;
		CanvasGroup panel = null;
		Transform lift = null, orbit = null, follower = null;
		SpriteRenderer glow = null;
		Run(() =>
		{
			wall = New<Tilemap>("FakeWall", 19.5f, 1);
			Box(New<FakeWallFade>("Fade", 0, 0, wall.transform).gameObject, 1, 2, true);
			var intro = New<IntroController>("Intro", 0, 0);
			intro.gameObject.AddComponent<Canvas>();
			intro.introPanels = new[] { panel = New<CanvasGroup>("Panel", 0, 0, intro.transform) };
			panel.alpha = 0; intro.fadeSpeed = 2;
			Zone<InfoController>("Info", 23);
			lift = New<MovingPlatform>("Lift", 100, 5).transform;
			Body(Box(lift.gameObject, 2, 0.5f).gameObject, true);
			lift.GetComponent<MovingPlatform>().speed = 2;
			// Turn markers 0.25 wide at 97 and 103 bound the 2-wide lift. Its centre turns near 97
			// + 0.25 + 1 = 98.25 and 103 - 0.25 - 1 = 101.75.
			foreach (var x in new[] { 97, 103 }) Box(Make("Turn", null, x, 5, "Turn"), 0.5f, 0.5f, true);
			glow = New<IntroCrateGlow>("Glow", 0, 50).gameObject.AddComponent<SpriteRenderer>();
			orbit = New<SpriralOrbitSpell>("Orbit", 0, 60).transform;
			orbit.GetComponent<SpriralOrbitSpell>().orbitals = new[] { Make("Blade", orbit, 1, 0) };
			Make("Sparkle", null, 0, 70, null, 0, typeof(ParticleSystem), typeof(SpriteRenderer), typeof(SortParticleLayer));
			follower = New<CameraFollow>("Follower", 0, 0).transform;
			follower.GetComponent<CameraFollow>().target = GameObject.Find("Player").transform;
			// The camera may go no further right than x 22.
			Object.FindObjectOfType<CameraManager>().maxCameraPos = new Vector2(22, 20);
		});
		var cam = GameObject.Find("Main Camera").transform;
		var layers = Object.FindObjectOfType<ParallaxScroller>().backgrounds;
		// Background layer 2 sits left of layer 0, and both are left of x 0.
		Assert.True(layers[2].position.x < layers[0].position.x && layers[0].position.x < 0);
		Assert.Equal(X(P), X(cam), 1);
		Assert.True(Vector3.Distance(P.transform.position, follower.position) < 0.01f);
		Assert.Equal("Pickup", GameObject.Find("Sparkle").GetComponent<Renderer>().sortingLayerName);
		float min = 999, max = -999;
		void Go(string keys, int frames)
		{
			// Records the lift's furthest left and right x after every frame.
			for (int i = 0; i < frames; i++) { Play.Keys(keys, 1); min = Math.Min(min, X(lift)); max = Math.Max(max, X(lift)); }
		}
		Go("D", 14);
		Go("-", 30);
		// Standing in the fake wall's trigger makes the tilemap fully transparent.
		Assert.Equal(Color.clear, wall.Material.color);
		Go("D", 30);
		Go("-", 30);
		// Past it, the wall is white again and the info zone at 23 has faded the panel fully in.
		Assert.True(wall.Material.color == Color.white && panel.alpha == 1);
		Go("D", 20);
		float turn = orbit.eulerAngles.z;
		Go("-", 30);
		// Further right the panel is hidden again and the camera is held at its limit of 22.
		Assert.True(panel.alpha == 0 && X(cam) == 22);
		// Thirty frames count as 0.6 seconds, 0.02 each, so the orbit turns 45 times 0.6, which is
		// 27 degrees.
		Assert.Equal((turn + 45 * 0.6f) % 360, orbit.eulerAngles.z, 1);
		// The blade keeps an identity rotation while the orbit turns.
		Assert.Equal(1, Quaternion.Dot(Quaternion.identity, orbit.GetChild(0).rotation), 4);
		Assert.Equal(Mathf.PingPong(Time.time, 1), glow.color.a, 4);
		var spark = Pool("Particles").transform.GetChild(0);
		// The Particles pool's first child is a pickup spark that is inactive and not counted as
		// spawned.
		Assert.True(spark.name.StartsWith("PickupSpark") && !spark.gameObject.activeSelf && !Pool("Particles").IsSpawned(spark));
		Go("-", 60);
		Assert.True(min > 98.1f && min < 98.4f && max > 101.6f && max < 101.9f);
	}
}
