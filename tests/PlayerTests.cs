/*
 * End-to-end xUnit tests of the player and what it touches: running, jumping, ducking, ledges and
 * walls, sword and thrown weapons, pickups, damage zones, death, checkpoints, and two standalone
 * controllers on a second body. Every test starts a fresh run, either directly or through
 * CollectFireball. Each then builds its own fixtures with the statically imported GameScene
 * helpers, steps frames with Play.Keys and checks positions, health, mana, gems and HUD values. A
 * standing player rests at y 1, and the height and landing checks are measured from that.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameScene;

public class PlayerTests
{
    /// <summary>
    /// These properties are expression-bodied, so every read goes back to the current singleton and
    /// never holds a reference from an earlier run.
    /// </summary>
    static PlayerManager P => PlayerManager.Instance;
    static PlayerController2D C => P.controller;
    static Vector3 Pos => P.transform.position;
    /// <summary>
    /// Collider height, 2 when standing and 1 when ducked, as the duck test shows.
    /// </summary>
    static float BoxH => P.GetComponent<BoxCollider2D>().size.y;
    static GUIManager Gui => GUIManager.Instance;
    static string Music => IntroloopPlayer.Instance.Current.name;
    static bool On(Component c) => c.gameObject.activeSelf;
    static string Icon => Gui.CurrentWeapon.GetComponent<UnityEngine.UI.Image>().sprite.name;

    /// <summary>
    /// A solid Ground-layer box of w by h centred at (x, y). The tag Platform makes it a one-way
    /// platform that can be dropped through.
    /// </summary>
    static GameObject Block(float x, float y, float w, float h, string tag = "Level")
    {
        var go = Make("Block", null, x, y, tag, Ground);
        Box(go, w, h);
        return go;
    }

    /// <summary>
    /// A trigger box whose name and tag are the same string. The tests pick the tag to choose what
    /// the player reacts to.
    /// </summary>
    static GameObject Zone(string tag, float x, float y, float w, float h, params Type[] components)
    {
        var go = Make(tag, null, x, y, tag, 0, components);
        Box(go, w, h, true);
        return go;
    }

    /// <summary>Height of the jump above standing (y=1): Space for 2 frames, then keys.</summary>
    static float Peak(Transform t, string keys, int frames)
    {
        // Starts from the current height and keeps the highest y over all frames. Subtracting 1
        // makes the result relative to standing at y 1.
        float top = t.position.y;
        for (int i = 0; i < frames; i++) { Play.Keys(i < 2 ? "Space" : keys, 1); top = Math.Max(top, t.position.y); }
        return top - 1;
    }

    /// <summary>
    /// Signed x change over the frames; a negative value means leftward.
    /// </summary>
    static float Shift(Transform t, string keys, int frames)
    {
        float x = t.position.x;
        Play.Keys(keys, frames);
        return t.position.x - x;
    }

    static float Moved(string keys, int frames) => Math.Abs(Shift(P.transform, keys, frames));

    [Fact]
    public void Job03_RunFacingJumpShortHopFallAndLand()
    {
        Play.StartRun();
        // Twenty-five frames of A cover 2 to 3 units and flip localScale.x to -1. One frame of D
        // faces right again, and facing holds while idle.
        Assert.InRange(Moved("A", 25), 2f, 3f);
        Assert.Equal(-1, P.transform.localScale.x);
        Play.Keys("D", 1);
        Assert.Equal(1, P.transform.localScale.x);
        Play.Keys("-", 10);
        Assert.Equal(1, P.transform.localScale.x);
        // A held jump peaks 3.5 to 4.1 above standing, while a 2-frame tap peaks only 0.3 to 1.2,
        // so releasing early cuts the jump short.
        Assert.InRange(Peak(P.transform, "Space", 60), 3.5f, 4.1f);
        Play.Keys("-", 30);
        Assert.InRange(Peak(P.transform, "-", 60), 0.3f, 1.2f);
        Assert.True(C.controllerBase.isGrounded);
        Assert.Equal(1f, Pos.y, 2);
    }

    [Fact]
    public void Job03_DashAndSlideOutrunARun()
    {
        Play.StartRun();
        // Dash covers 1 plus 24 frames, about the same time as the 25-frame run, and slide covers
        // 25 frames. Both must go more than 1.4 times as far as the run; the 20 idle frames let
        // each move end first.
        float run = Moved("A", 25);
        Play.Keys("-", 20);
        Play.Keys("A+L", 1);
        Assert.True(C.isDashing);
        float dash = Moved("A+L", 24);
        Play.Keys("-", 20);
        float slide = Moved("S+Space", 25);
        Assert.True(dash > run * 1.4f);
        Assert.True(slide > run * 1.4f);
    }

    [Fact]
    public void Job03_DuckCrawlAndStayDuckedUnderALowCeiling()
    {
        Play.StartRun();
        // Ducking halves the collider from 2 to 1, and letting go restores it when nothing is
        // overhead.
        Play.Keys("S", 5);
        Assert.Equal(1f, BoxH);
        Play.Keys("-", 5);
        Assert.Equal(2f, BoxH);
        // The ceiling block spans y 1.2 to 2.2, below the 2.0 top of a player standing at y 1.
        // After crawling under it and releasing S, the player stays ducked at height 1.
        Zone("CrawlSpace", 12, 1, 12, 2);
        Block(12, 1.7f, 6, 1);
        Play.Keys("S", 5);
        Assert.InRange(Moved("S+A", 100), 3f, 4.5f);
        Assert.True(C.isCrawling);
        Play.Keys("-", 10);
        Assert.Equal(1f, BoxH);
        Assert.True(C.isDucking);
    }

    [Fact]
    public void Job03_DropThroughAOneWayPlatform()
    {
        Play.StartRun();
        // The platform top is 2.5 (centre 2.4 plus 0.1), so a 2-tall player rests on it at 3.5.
        // Down plus jump then drops through to the ground at y 1.
        Block(17, 2.4f, 6, 0.2f, "Platform");
        Play.Keys("Space", 40);
        Play.Keys("-", 40);
        Assert.Equal(3.5f, Pos.y, 2);
        Play.Keys("S+Space", 3);
        Play.Keys("-", 50);
        Assert.Equal(1f, Pos.y, 2);
    }

    [Fact]
    public void Job03_GrabALedgeAndClimbUp()
    {
        Play.StartRun();
        // The block's top is at y 3 and its right face at x 14, with the grip zone along the top.
        // Jumping into it hangs the player at (14.5, 2). Up starts a climb with input off until
        // the player stands at (13, 4), one unit above the block.
        Block(13, 1.5f, 2, 3);
        Zone("ClimbGrip", 14, 3, 2, 0.5f);
        Play.Keys("A", 60);
        Play.Keys("Space", 45);
        Assert.True(C.isHanging);
        Assert.Equal(new Vector3(14.5f, 2, 0), Pos);
        Play.Keys("W", 1);
        Assert.False(C.isInputEnabled);
        Play.Keys("-", 40);
        Assert.False(C.isHanging);
        Assert.True(C.isInputEnabled);
        Assert.Equal(13f, Pos.x, 2);
        Assert.Equal(4f, Pos.y, 2);
    }

    [Fact]
    public void Job03_WallSlideAndWallJump()
    {
        Play.StartRun();
        // The wall spans x 13 to 14. Dividing the 10-frame drop by 0.2 and expecting 3 means the
        // slide falls 0.6 over those frames. A+Space then leaps up and off to the right, past x
        // 14.6.
        Block(13.5f, 5, 1, 10);
        C.isWallSlidingEnabled = true;
        Play.Keys("A", 60);
        Play.Keys("A+Space", 35);
        float y = Pos.y;
        Play.Keys("A", 10);
        Assert.Equal(3f, (y - Pos.y) / 0.2f, 1);
        y = Pos.y;
        Play.Keys("A+Space", 5);
        Assert.True(Pos.x > 14.6f && Pos.y > y);
    }

    static EnemyManager Enemy(string tag, float x, int health = 3)
    {
        // A 1-by-4 enemy-layer body centred at height 2 with an empty loot list. Health and max
        // health share the given value, 3 by default.
        var go = Make(tag, null, x, 2, tag, EnemyLayer, typeof(SpriteRenderer), typeof(IntroMotorWall), typeof(EnemyManager));
        Box(go, 1, 4);
        var e = go.GetComponent<EnemyManager>();
        e.maxHealth = e.health = health;
        e.Loot = new GameObject[0];
        return e;
    }

    [Fact]
    public void Job04_SwordHitsEnemyBreakableGhostAndOpensAChest()
    {
        Play.StartRun();
        // The enemy, ghost, breakable and chest all sit at x 19. The sword object is off at rest,
        // on 6 frames after J and off 20 frames later, and that single swing takes 1 from each
        // health and opens the chest with its new sprite.
        var enemy = Enemy("Enemy", 19);
        var ghost = Enemy("Ghost", 19);
        var barrel = Zone("Breakable", 19, 0.5f, 1, 1, typeof(SpriteRenderer), typeof(BreakableManager)).GetComponent<BreakableManager>();
        barrel.loot = new GameObject[0];
        var chest = Zone("Chest", 19, 0.5f, 1, 1, typeof(SpriteRenderer), typeof(ChestManager)).GetComponent<ChestManager>();
        chest.chestOpened = Art("Open");
        chest.loot = new GameObject[0];
        var sword = P.transform.Find("Sword").gameObject;
        Play.Keys("-", 2);
        Assert.False(sword.activeSelf);
        Play.Keys("J", 1);
        Play.Keys("-", 6);
        Assert.True(sword.activeSelf);
        Play.Keys("-", 20);
        Assert.False(sword.activeSelf);
        Assert.Equal(2, enemy.health);
        Assert.Equal(2, ghost.health);
        Assert.Equal(2, barrel.enemyHealth);
        Assert.True(chest.isOpened);
        Assert.Equal("Open", chest.GetComponent<SpriteRenderer>().sprite.name);
    }

    /// <summary>
    /// This is the weapon held by the scene's FireballSpawner pickup, so tests compare against the
    /// same instance the player collects.
    /// </summary>
    static FireballController Fireball => GameObject.Find("FireballSpawner").GetComponent<Spawner>().fireballPickup.weapon as FireballController;

    /// <summary>A fresh run; the player walks over the scene's Fireball pickup, then faces left.</summary>
    static void CollectFireball()
    {
        Play.StartRun();
        // Forty-five frames right cover the pickup. One frame of A then faces the player left, and
        // the following tests throw toward negative x.
        Play.Keys("D", 45);
        Play.Keys("A", 1);
        Play.Keys("-", 5);
    }

    static T Thrown<T>(string name, float speed, float angle) where T : BaseWeaponController
    {
        // A trigger prefab tagged PlayerWeapon on the item layer, with damage 1 and its own icon.
        // Reflection fills angle and the hit effects only where T declares those public fields,
        // and the null-conditional skips the rest; the hit effects are borrowed from the fireball.
        var go = Make(name, null, 0, 0, "PlayerWeapon", ItemLayer);
        Body(go);
        Box(go, 0.6f, 0.6f, true);
        Engine.MakePrefab(go);
        var w = go.AddComponent<T>();
        w.speed = speed; w.damage = 1; w.uiSprite = Art(name);
        foreach (var f in new[] { "angle", "hitEffect", "hitEffect2" })
            typeof(T).GetField(f)?.SetValue(w, f == "angle" ? (object)angle : Fireball.hitEffect);
        return w;
    }

    static float Flight(Component w, int frames)
    {
        float top = w.transform.position.y;
        // Tracks the highest y and stops early once the weapon is deactivated, so its final
        // position is where it ended.
        for (int i = 0; i < frames && On(w); i++) { top = Math.Max(top, w.transform.position.y); Play.Keys("-", 1); }
        return top;
    }

    static T Cast<T>(int frames = 12) where T : Component
    {
        Play.Keys("K", 1);
        Play.Keys("-", frames);
        // Returns the last object of type T that FindObjectsOfType reports after the cast and
        // wait.
        return UnityEngine.Object.FindObjectsOfType<T>().Last();
    }

    [Fact]
    public void Job05_FireballCastFromTheItemsPoolInFrontInTheFacing()
    {
        // The cast comes from the Items pool and takes mana from a full 100 to 80 or 81, which is
        // a 20 cost plus up to one point regained in 12 frames. Facing right, it spawns ahead of
        // the player moving right; facing left, a different object spawns on the left and moves
        // left.
        CollectFireball();
        Assert.Same(Fireball, P.currentWeapon);
        Play.Keys("D", 1);
        var right = Cast<FireballController>();
        Assert.True(Items.IsSpawned(right.transform));
        Assert.InRange(P.currentMana, 80, 81);
        Assert.True(right.GetComponent<Rigidbody2D>().velocity.x > 0 && right.transform.position.x > Pos.x);
        Play.Keys("-", 20);
        Play.Keys("A", 1);
        var left = Cast<FireballController>();
        Assert.NotSame(right, left);
        Assert.True(left.transform.position.x < Pos.x);
        float x = left.transform.position.x;
        Play.Keys("-", 5);
        Assert.True(left.transform.position.x < x - 0.5f);
    }

    [Fact]
    public void Job05_FireballFiresASwitchDamagesABreakableBurstsOnEnemyAndWallElseEndsAfter3s()
    {
        CollectFireball();
        float x = Pos.x;
        // A fire-gem switch on a torch 2 left toggles a door, a breakable 3 left has health 9, and
        // an enemy stands 5 left. One fireball opens the door, wounds the barrel and bursts near
        // the enemy, where it stops moving until it is deactivated.
        var door = Make("Door", null, 0, 0, null, 0, typeof(ActionDoor)).GetComponent<ActionDoor>();
        door.TargetAction = ActionManager.ActionType.ToggleDoor;
        var gem = Zone("FireGemSwitch", 0, 0, 0.5f, 0.5f, typeof(ActionTrigger)).GetComponent<ActionTrigger>();
        gem.transform.SetParent(Make("Torch", null, x - 2, 1).transform, false);
        gem.ActionTargets = new ActionHost[] { door };
        var barrel = Zone("Breakable", x - 3, 1, 1, 1, typeof(SpriteRenderer), typeof(BreakableManager)).GetComponent<BreakableManager>();
        barrel.enemyHealth = 9;
        barrel.loot = new GameObject[0];
        var enemy = Enemy("Enemy", x - 5);
        var fireball = Cast<FireballController>(40);
        Assert.True(door.IsOpen);
        Assert.True(barrel.enemyHealth < 9);
        Assert.Equal(2, enemy.health);
        float at = fireball.transform.position.x;
        Assert.InRange(at, x - 5.8f, x - 4.2f);
        Play.Keys("-", 5);
        Assert.Equal(at, fireball.transform.position.x);
        Play.Keys("-", 35);
        Assert.False(On(fireball));
        enemy.gameObject.SetActive(false);
        // With the enemy gone, a wall 6 left stops the fireball the same way. With the wall gone
        // it is still active 12 plus 135 frames after the cast, about 2.9 s, and gone 20 frames
        // later, past 3 s.
        var wall = Block(x - 6, 1, 1, 2);
        fireball = Cast<FireballController>(40);
        Assert.InRange(fireball.transform.position.x, x - 6.5f, x - 5);
        Play.Keys("-", 35);
        Assert.False(On(fireball));
        wall.SetActive(false);
        fireball = Cast<FireballController>();
        Play.Keys("-", 135);
        Assert.True(On(fireball));
        Play.Keys("-", 20);
        Assert.False(On(fireball));
    }

    [Fact]
    public void Job05_AxeArcsSpinsPassesThroughEnemiesAndEndsAfter4s()
    {
        CollectFireball();
        var axe = Thrown<AxeController>("Axe", 400, 30);
        P.availableWeapons.Add(axe);
        Play.Keys("I", 1);
        Assert.Same(axe, P.currentWeapon);
        Assert.Equal("Axe", Icon);
        float x = Pos.x;
        var a = Enemy("Enemy", x - 2);
        var b = Enemy("Enemy", x - 3.5f);
        var thrown = Cast<AxeController>();
        float y0 = thrown.transform.position.y, top = Flight(thrown, 60);
        Assert.True(top > y0 + 0.5f && thrown.transform.position.y < y0);
        Assert.NotEqual(0, thrown.transform.eulerAngles.z);
        Assert.Equal(2, a.health);
        Assert.Equal(2, b.health);
        Assert.True(thrown.transform.position.x < x - 5);
        Play.Keys("-", 130);
        Assert.True(On(thrown));
        Play.Keys("-", 15);
        Assert.False(On(thrown));
    }

    [Fact]
    public void Job05_HolyWaterArcsHurtsEnemiesBurstsOnWallsAndHitsAMagicBrick()
    {
        CollectFireball();
        // Thrown at 45 degrees, the flask arcs, hurts the near enemy and bursts on the magic brick
        // 3 units away, staying right of x-3.6. With the brick gone, the wall spans x-4.5 to
        // x-3.5, so the second flask bursts between x-3.6 and x-3 and hits the enemy again.
        P.availableWeapons.Add(Thrown<HolyWaterController>("HolyWater", 300, 45));
        Play.Keys("I", 1);
        float x = Pos.x;
        var enemy = Enemy("Enemy", x - 1.5f);
        var brick = Enemy("MagicBrick", x - 3);
        var flask = Cast<HolyWaterController>();
        float y0 = flask.transform.position.y, top = Flight(flask, 100);
        Assert.True(top > y0 + 0.3f);
        Assert.False(On(flask));
        Assert.Equal(2, enemy.health);
        Assert.Equal(2, brick.health);
        Assert.True(flask.transform.position.x > x - 3.6f);
        brick.gameObject.SetActive(false);
        Block(x - 4, 2, 1, 4);
        flask = Cast<HolyWaterController>();
        Flight(flask, 100);
        Assert.False(On(flask));
        Assert.Equal(1, enemy.health);
        Assert.InRange(flask.transform.position.x, x - 3.6f, x - 3);
    }

    static PathologicalGames.SpawnPool Items => PathologicalGames.PoolManager.Pools["Items"];
    /// <summary>
    /// Spawning through the Items pool reuses a despawned instance, which the gem test checks with
    /// Assert.Same.
    /// </summary>
    static Transform Spawn(GameObject prefab, float x, float y) => Items.Spawn(prefab, new Vector3(x, y, 0), Quaternion.identity);

    [Fact]
    public void Job06_GemPopsUpBouncesOnceStopsAndCounts()
    {
        Play.StartRun();
        GameDataManager.GemsCollected = 5;
        // A fixed seed makes the gem's random pop-up repeatable from run to run.
        UnityEngine.Random.InitState(3);
        var prefab = GameObject.Find("BarrelSpawner").GetComponent<Spawner>().loot[0];
        var gem = Spawn(prefab, Pos.x - 4, 1);
        var body = gem.GetComponent<Rigidbody2D>();
        // Counts frames where vertical velocity turns from falling or still to rising: the initial
        // pop and one bounce give exactly 2. The gem must rise above 1.5, drift sideways and come
        // to rest at y 0.25 with zero velocity.
        void PopsBouncesOnceAndStops()
        {
            float x = gem.position.x, top = 0;
            int rises = 0;
            for (int i = 0; i < 100; i++)
            {
                float vy = body.velocity.y;
                Play.Keys("-", 1);
                if (vy <= 0 && body.velocity.y > 0) rises++;
                top = Math.Max(top, gem.position.y);
            }
            Assert.Equal(2, rises);
            Assert.True(top > 1.5f && gem.position.x != x);
            Assert.Equal(Vector2.zero, body.velocity);
            Assert.Equal(0.25f, gem.position.y, 2);
        }
        PopsBouncesOnceAndStops();
        // Walking left collects the gem: it is deactivated, the count goes from 5 to 6 and the HUD
        // shows 6. The next spawn returns the same instance, which must pop and bounce the same
        // way.
        Play.Keys("A", 40);
        Assert.False(On(gem));
        Assert.Equal(6, GameDataManager.GemsCollected);
        Assert.Equal("6", Gui.GemText.text);
        Assert.Same(gem, Spawn(prefab, Pos.x - 4, 1));
        PopsBouncesOnceAndStops();
    }

    [Fact]
    public void Job06_WeaponDropLandsThenItsTriggerTakesThePlayer()
    {
        Play.StartRun();
        var drop = Spawn(GameObject.Find("FireballSpawner").GetComponent<Spawner>().fireballPickup.gameObject, Pos.x - 3, 3);
        var trigger = drop.Find("trigger").GetComponent<BoxCollider2D>();
        // The drop's pickup trigger is still off 5 frames after spawning and on by frame 45, once
        // the drop has landed. Walking into it equips the fireball and shows its icon.
        Play.Keys("-", 5);
        Assert.False(trigger.enabled);
        Play.Keys("-", 40);
        Assert.True(trigger.enabled);
        Play.Keys("A", 30);
        Assert.False(On(drop));
        Assert.Same(Fireball, P.currentWeapon);
        Assert.Equal("FireballIcon", Icon);
        // A hover item built on the same pattern rises above 2.5 with its trigger off, then
        // settles at y 0.4 with the trigger on. Picking it up gives the fireball the player
        // already holds, and the list still has one entry, so it does not hold the fireball twice.
        var go = Make("Hover", null, 0, 0, "Item", ItemLayer);
        Body(go);
        Box(go, 0.8f, 0.8f);
        Box(Make("trigger", go.transform, 0, 0, "Weapon", ItemLayer), 1, 1, true).enabled = false;
        var hoverItem = Engine.MakePrefab(go).AddComponent<ItemHover>();
        hoverItem.speed = 300;
        hoverItem.weapon = Fireball;
        hoverItem.effect = drop.GetComponent<WeaponDrop>().effect;
        var hover = Spawn(go, Pos.x - 3, 1);
        Assert.True(Flight(hover, 30) > 2.5f);
        Assert.False(hover.Find("trigger").GetComponent<BoxCollider2D>().enabled);
        Play.Keys("-", 50);
        Assert.Equal(0.4f, hover.position.y, 2);
        Assert.True(hover.Find("trigger").GetComponent<BoxCollider2D>().enabled);
        Play.Keys("A", 30);
        Assert.False(On(hover));
        Assert.Single(P.availableWeapons);
    }

    /// <summary>
    /// A 4-tall damage trigger centred at height 2, so it covers a player standing on the ground.
    /// </summary>
    static AttackEnemy Spikes(float x, float w) => Zone("Spikes", x, 2, w, 4, typeof(AttackEnemy)).GetComponent<AttackEnemy>();

    [Fact]
    public void Job07_AttackZoneHitsOnEntryAgainEvery08sAfterImmunityWithKnockback()
    {
        Play.StartRun();
        Play.Keys("A", 60);
        float x = Pos.x;
        Spikes(x + 1, 14);
        // Entering costs 1 health, 10 to 9, moves the slider and grants immunity, and the
        // knockback throws the player up and away from the zone. Still inside after 52 frames
        // there is no further loss, but by 132 frames a second hit lands.
        Play.Keys("-", 2);
        Assert.Equal(9, P.currentHealth);
        Assert.Equal(9, Gui.SliderHP.value);
        Assert.True(P.isHitImmune);
        Play.Keys("-", 10);
        Assert.True(Pos.x < x - 0.5f && Pos.y > 1.5f);
        Play.Keys("-", 40);
        Assert.Equal(9, P.currentHealth);
        Assert.False(C.isKnockedBack);
        Play.Keys("-", 80);
        Assert.Equal(8, P.currentHealth);
    }

    [Fact]
    public void Job07_DeathAfterTheKnockbackPlaysDeathMusicThenTheTitle()
    {
        Play.StartRun();
        // From 3 health the spikes kill within 20 frames. The stage track plays through the
        // knockback, death music has taken over by frame 60, and by frame 410 the title is back
        // with health 10.
        P.currentHealth = 3;
        Spikes(Pos.x + 1, 2);
        Play.Keys("-", 20);
        Assert.True(P.isDead);
        Assert.Equal("startArea", Music);
        Play.Keys("-", 40);
        Assert.Equal("playerDeath", Music);
        Play.Keys("-", 350);
        Assert.Equal("title", Music);
        Assert.True(Gui.MenuPanels[0].gameObject.activeSelf);
        Assert.Equal(10, P.currentHealth);
        Assert.False(P.isDead);
    }

    [Fact]
    public void Job07_ShortDemoDeathGoesBackThroughTheDoorFiresDeathActionsAndRestores()
    {
        Play.StartRun();
        LevelManager.Instance.IsShortDemoMode = true;
        var crypt = Make("Crypt");
        Block(100, -0.5f, 10, 1).transform.SetParent(crypt.transform);
        DoorController Door(GameObject room, float x)
        {
            var d = Make("Door", room.transform, x, 1, null, 0, typeof(DoorController)).GetComponent<DoorController>();
            Make("Spawn", d.transform, 1, 0);
            d.Room = room;
            return d;
        }
        var back = Door(crypt, 99);
        P.lastEnteredDoor = Door(GameObject.Find("Entrance01"), 30);
        P.lastEnteredDoor.ToDoor = back;
        var action = Make("Gate", null, 0, 0, null, 0, typeof(ActionDoor)).GetComponent<ActionDoor>();
        action.TargetAction = ActionManager.ActionType.ToggleDoor;
        Play.Keys("-", 2);
        P.AddDeathAction(action);
        P.currentHealth = 3;
        P.currentMana = 5;
        Spikes(Pos.x + 1, 2);
        Play.Keys("-", 280);
        Assert.Equal(new Vector3(100, 1, 0), Pos);
        Assert.True(action.IsOpen);
        Assert.Equal(10, P.currentHealth);
        Assert.Equal(100, P.currentMana);
        Assert.Equal(10, Gui.SliderHP.value);
        Assert.False(P.isDead);
    }

    [Fact]
    public void Job07_CheckpointIsSetAndABorderRespawnsThere()
    {
        Play.StartRun();
        var cp = Zone("Checkpoint", Pos.x - 3, 1, 1, 2);
        Zone("Border", Pos.x - 6, 1, 1, 2);
        float last = Pos.x;
        // Walks left one frame at a time until x stops decreasing, at most 80 frames. Passing the
        // checkpoint 3 left makes it current, and the border 6 left puts the player back at the
        // checkpoint's x, within 0.2.
        for (int i = 0; i < 80 && Pos.x <= last; i++) { last = Pos.x; Play.Keys("A", 1); }
        Assert.Same(cp, LevelManager.Instance.currentCheckpoint);
        Assert.Equal(cp.transform.position.x, Pos.x, 0.2f);
    }

    /// <summary>A second body on Prime31's controller, standing on a one-way platform at x.</summary>
    static Transform Hero<T>(float x) where T : Component
    {
        // The body is created between BeginScene and EndScene, and 1 << Ground gives a collision
        // mask holding only that layer. The 10 idle frames let it settle on the platform at 3.5.
        Block(x, 2.4f, 4, 0.2f, "Platform");
        Engine.BeginScene();
        var go = Make("Hero", null, x, 3.5f, null, 0, typeof(Prime31.CharacterController2D), typeof(Animator));
        Box(go, 1, 2);
        go.GetComponent<Prime31.CharacterController2D>().collisionMask = 1 << Ground;
        go.AddComponent<T>();
        Engine.EndScene();
        Play.Keys("-", 10);
        return go.transform;
    }

    /// <summary>Drops through the platform, runs, jumps, slides and dashes back; returns the animator.</summary>
    static Animator Drive(Transform hero, string dashKey)
    {
        // Each step checks one move: drop to y 1, run more than 2, jump above 3, crawl under 1
        // unit in 20 frames, and slide more than 2. The dash key then carries the body over 2
        // units left while localScale.x stays 1, and one frame of A turns it to face left.
        Play.Keys("S", 5);
        Play.Keys("S+Space", 1);
        Play.Keys("-", 40);
        Assert.Equal(1f, hero.position.y, 2);
        Assert.True(Shift(hero, "D", 25) > 2);
        Play.Keys("-", 10);
        Assert.True(Peak(hero, "Space", 40) > 3);
        Play.Keys("-", 25);
        Play.Keys("D", 5);
        Assert.InRange(Shift(hero, "S+D", 20), 0, 1);
        Assert.True(Shift(hero, "S+Space", 20) > 2);
        Play.Keys("-", 60);
        Assert.True(Shift(hero, dashKey, 15) < -2);
        Assert.Equal(1, hero.localScale.x);
        Play.Keys("-", 10);
        Play.Keys("A", 1);
        Assert.Equal(-1, hero.localScale.x);
        return hero.GetComponent<Animator>();
    }

    [Fact]
    public void Job19_PlayerControllerOnUnityInputAxesAndButtons()
    {
        Play.StartRun();
        // PlayerController reads the engine's input axes and buttons, so its dash key is
        // LeftShift, and its animator ends in Run.
        Assert.Equal("Run", Drive(Hero<PlayerController>(5), "LeftShift").currentState);
    }

    [Fact]
    public void Job19_PlayerMotorOnPlayerControls()
    {
        Play.StartRun();
        // PlayerMotor reads the shared controls. Two frames of S already halve its collider,
        // LeftArrow is its dash, and J and K set the attack and weapon animator triggers.
        var hero = Hero<PlayerMotor>(5);
        Play.Keys("S", 2);
        Assert.Equal(1, hero.GetComponent<BoxCollider2D>().size.y);
        var anim = Drive(hero, "LeftArrow");
        Play.Keys("J", 1);
        Assert.True(anim.IsTriggerSet("attack"));
        Play.Keys("-", 30);
        Play.Keys("K", 1);
        Assert.True(anim.IsTriggerSet("weapon"));
    }

    static GameObject Item(ItemType type, int value)
    {
        // An item prefab with a solid box for landing and a larger trigger box for pickup, with
        // the given type and value.
        var go = Make(type.ToString(), null, 0, 0, "Item", ItemLayer, typeof(ItemController));
        Body(go, false, 1, 3);
        Box(go, 0.5f, 0.5f);
        Box(go, 1, 1, true);
        var item = go.GetComponent<ItemController>();
        item.itemType = type; item.itemValue = value; item.effect = Fireball.hitEffect;
        return Prefab<Transform>(go).gameObject;
    }

    [Fact]
    public void Job06_PotionsRestoreHealthAndManaWithTheHudSliders()
    {
        Play.StartRun();
        // Potions add their value: health goes from 4 plus 3 to 7, and mana from 50 plus 30 to 80,
        // or 81 with one point regained. Each change shows on its slider.
        P.currentHealth = 4;
        P.currentMana = 50;
        Spawn(Item(ItemType.HealthPotion, 3), Pos.x, 1);
        Spawn(Item(ItemType.ManaPotion, 30), Pos.x, 1);
        Play.Keys("-", 2);
        Assert.Equal(7, P.currentHealth);
        Assert.Equal(7, Gui.SliderHP.value);
        Assert.InRange(P.currentMana, 80, 81);
        Assert.Equal(P.currentMana, Gui.SliderMP.value);
    }

    [Fact]
    public void Rule_HealthPotionNeverAboveMaxAndHitsIgnoredWhileImmune()
    {
        Play.StartRun();
        // Health 8 plus 5 is capped at 10. Both spike zones then overlap the player with damage 3,
        // yet health only falls to 7 because the first hit grants immunity, which has ended after
        // 85 more frames.
        P.currentHealth = 8;
        Spawn(Item(ItemType.HealthPotion, 5), Pos.x, 1);
        Play.Keys("-", 2);
        Assert.Equal(10, P.currentHealth);
        Assert.Equal(10, Gui.SliderHP.value);
        Spikes(Pos.x + 1, 2).Damage = 3;
        Spikes(Pos.x - 1, 2).Damage = 3;
        Play.Keys("-", 2);
        Assert.Equal(7, P.currentHealth);
        Play.Keys("-", 85);
        Assert.False(P.isHitImmune);
    }

    [Fact]
    public void Rule_GemTotalStaysWithin0And9999()
    {
        Play.StartRun();
        // The gem total clamps at both ends: 9998 plus 5 stops at 9999, and 2 minus 5 stops at 0.
        GameDataManager.GemsCollected = 9998;
        Spawn(Item(ItemType.Gem, 5), Pos.x, 1);
        Play.Keys("-", 2);
        Assert.Equal(9999, GameDataManager.GemsCollected);
        Assert.Equal("9999", Gui.GemText.text);
        GameDataManager.GemsCollected = 2;
        Spawn(Item(ItemType.Gem, -5), Pos.x, 1);
        Play.Keys("-", 2);
        Assert.Equal(0, GameDataManager.GemsCollected);
    }

    [Fact]
    public void Rule_SpellRefusedWithoutManaWhichRegainsOnePerQuarterSecondUpToMax()
    {
        CollectFireball();
        // With 10 mana the cast is refused and logged, nothing spawns, and only regeneration
        // raises mana. Fifty frames regain 3 to 5 points at one per quarter second, and starting
        // from 99 the total stops at 100.
        P.currentMana = 10;
        Assert.Contains("Not Enough Mana", Play.Logged(() => { Play.Keys("K", 1); Play.Keys("-", 12); }));
        Assert.Null(Play.Find<FireballController>());
        Assert.InRange(P.currentMana, 10, 13);
        P.currentMana = 50;
        Play.Keys("-", 50);
        Assert.InRange(P.currentMana, 53, 55);
        P.currentMana = 99;
        Play.Keys("-", 50);
        Assert.Equal(100, P.currentMana);
        Assert.Equal(100, Gui.SliderMP.value);
    }

    [Fact]
    public void Rule_WeaponCyclingWrapsAround()
    {
        CollectFireball();
        var axe = Thrown<AxeController>("Axe", 400, 30);
        var holy = Thrown<HolyWaterController>("HolyWater", 300, 45);
        P.availableWeapons.AddRange(new BaseWeaponController[] { axe, holy });
        foreach (var next in new BaseWeaponController[] { axe, holy, Fireball, axe })
        {
            Play.Keys("-", 1);
            Play.Keys("I", 1);
            Assert.Same(next, P.currentWeapon);
            Assert.Equal(next.uiSprite.name, Icon);
        }
    }
}
