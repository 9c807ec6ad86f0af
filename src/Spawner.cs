/*
 * Places one pooled object at this spawner's position: an enemy, a breakable or a pickup chosen by
 * spawnType, taken from the PoolManager pool named "Enemies", "Breakables" or "Items". Spawn
 * fetches the instance and stores it in spawnedItem. It then wires the instance back to this
 * spawner with loot, a copied ActionDeathTrigger, the boss flag and facing. DeSpawn returns the
 * instance to the same pool and clears the reference. Other code drives the cycle through ReSpawn,
 * Spawn, SpawnedItemHasDied, Reset and the static DespawnAll, and the hasSpawned and
 * hasSpawnedItemDied flags decide whether a one-time spawner may fire again.
 */
using UnityEngine;

public class Spawner : MonoBehaviour
{	
	/// <summary>
	/// Selects the prefab, pool and preview sprite in Spawn, DeSpawn and OnDrawGizmos; a value
	/// without a case in a switch is skipped there, so Spawn would leave spawnedItem untouched and
	/// DeSpawn would not return it to a pool.
	/// </summary>
	public enum SpawnType
	{
		FlyingSkull, Slime, Zombie, Skeleton01, 
		Barrel, Crate, TorchFloor, TorchWall,
		FireballPickup,
		
		ThornWall,
		AxeKnight,
		BossSyntax,
		AxePickup,
		HolyWaterPickup,
		FlyEyeLong,
		FlyEyeShort,
		MagicBrick
	}
	
	/// <summary>
	/// Prefabs handed to the pools; only the one matching spawnType is read, so the others may stay
	/// unassigned.
	/// </summary>
	public EnemyManager flyingSkullEnemy;
	public EnemyManager slimeEnemy;
	public EnemyManager zombieEnemy;
	public EnemyManager skeleton01Enemy;
	public BreakableManager 	barrelBreakable;
	public BreakableManager 	crateBreakable;
	public BreakableManager 	torchFloorBreakable;
	public BreakableManager 	torchWallBreakable;
	public WeaponDrop 			fireballPickup;

	public EnemyManager 		thornWallEnemy;
	public EnemyManager 		axeKnightEnemy;
	public EnemyManager 		bossSyntaxEnemy;
	public WeaponDrop 			axePickup;
	public WeaponDrop 			holyWaterPickup;
	public EnemyManager 		flyEyeLongEnemy;
	public EnemyManager 		flyEyeShortEnemy;
	public EnemyManager			magicBrickEnemy;

	/// <summary>
	/// Preview sprites, read only by OnDrawGizmos.
	/// </summary>
	public Sprite flyingSkullSprite;
	public Sprite slimeSprite;
	public Sprite zombieSprite;
	public Sprite skeleton01Sprite;
	public Sprite barrelSprite;
	public Sprite crateSprite;
	public Sprite torchFloorSprite;
	public Sprite torchWallSprite;
	public Sprite fireballPickupSprite;

	public Sprite thornWallSprite;
	public Sprite axeKnightSprite;
	public Sprite bossSyntaxSprite;
	public Sprite axePickupSprite;
	public Sprite holyWaterPickupSprite;
	public Sprite flyEyeLongSprite;
	public Sprite flyEyeShortSprite;
	public Sprite magicBrickSprite;

	public SpawnType spawnType;
	/// <summary>
	/// When true, ReSpawn does nothing and only a direct Spawn call places the object.
	/// </summary>
	public bool isDirectSpawnOnly;
	public bool enemyFaceRight; // for Skeletons and Axe Knights
	/// <summary>
	/// With this set, Spawn refuses once an item has been spawned and reported dead through
	/// SpawnedItemHasDied, until Reset clears both flags.
	/// </summary>
	public bool isOneTimeSpawn;
	
	/// <summary>
	/// Copied into the spawned enemy's IsPlayerDeathActionsClearedOnDeath on every enemy spawn,
	/// BossSyntax included; breakables and pickups ignore it.
	/// </summary>
	public bool isBoss;

	/// <summary>
	/// Both flags are read only by the one-time check at the top of Spawn; hasSpawned is set at the
	/// end of each Spawn that gets past that check.
	/// </summary>
	private bool hasSpawned = false;
	private bool hasSpawnedItemDied = false;

	/// <summary>
	/// Passed to enemies as EnemyManager.Loot and to breakables as BreakableManager.loot;
	/// BossSyntax and pickups do not receive it.
	/// </summary>
	public GameObject[] loot;
	
	// serve as as reference to spawned item for removal purposes
	protected Transform spawnedItem = null;
	
	// if applicable
	private ActionDeathTrigger actionDeathTrigger = null;
	
	// for boss Syntax
	public Transform[] targetList;
	
	private void Start()
	{
		// The renderer only serves the preview drawn by OnDrawGizmos, so it is hidden at runtime.
		GetComponent<SpriteRenderer>().enabled = false;
		
		// May yield null; Spawn checks it before copying the trigger onto a spawned enemy.
		actionDeathTrigger = GetComponent<ActionDeathTrigger>();
	}
	
	/// <summary>
	/// The spawned item has died.
	/// </summary>
	public void SpawnedItemHasDied()
	{
		// Only records the death and despawns nothing; the flag matters only for spawners with
		// isOneTimeSpawn.
		hasSpawnedItemDied = true;
	}
	
	public void Reset()
	{
		// Clearing both flags lets a one-time spawner spawn again; the current spawnedItem is left
		// in place.
		hasSpawned = false;
		hasSpawnedItemDied = false;
	}
	
	public static void DespawnAll()
	{
		Debug.Log("Spawner.DespawnAll(): Despawning all active spawners.");
		
		// Despawns every found spawner whose spawnedItem is still set; Unity's overloaded bool
		// test also treats a destroyed Transform as unset.
		Spawner[] spawners = (Spawner[]) GameObject.FindObjectsOfType(typeof(Spawner));
		foreach(Spawner spawner in spawners)
		{
			if (spawner.spawnedItem)
			{
				Debug.Log("Spawner.DespawnAll(): Despawning " + spawner.spawnedItem.name);
				spawner.DeSpawn();
			}
		}
	}
	
	/// <summary>
	/// Spawns the object unless this spawner only spawns directly.
	/// </summary>
	public void ReSpawn()
	{
		if (!isDirectSpawnOnly)
		{
			Spawn();	
		}
	}
	
	/// <summary>
	/// Directly spawns the object.
	/// </summary>
	public void Spawn()
	{			
		// Example: with isOneTimeSpawn true, a first Spawn sets hasSpawned, but while the item
		// lives hasSpawnedItemDied is false, so another Spawn still proceeds and replaces
		// spawnedItem; only after SpawnedItemHasDied does this return early.
		if (isOneTimeSpawn && hasSpawned && hasSpawnedItemDied)
		{
			return;
		}

		Debug.Log("ReSpawn called: " + this.name);
		// First pass takes an instance of the chosen prefab from its pool at this spawner's
		// position and rotation, and keeps it in spawnedItem for DeSpawn and DespawnAll.
		switch (spawnType)
		{
			// Enemies
			case SpawnType.FlyingSkull:
				spawnedItem = PathologicalGames.PoolManager.Pools["Enemies"].Spawn(
					flyingSkullEnemy.transform, 
					transform.position, 
					transform.rotation);
				break;				
				
			case SpawnType.Slime:
				spawnedItem = PathologicalGames.PoolManager.Pools["Enemies"].Spawn(
					slimeEnemy.transform, 
					transform.position, 
					transform.rotation);
				break;
				
			case SpawnType.Zombie:
				spawnedItem = PathologicalGames.PoolManager.Pools["Enemies"].Spawn(
					zombieEnemy.transform, 
					transform.position, 
					transform.rotation);			
				break;				
				
			case SpawnType.Skeleton01:
				spawnedItem = PathologicalGames.PoolManager.Pools["Enemies"].Spawn(
					skeleton01Enemy.transform, 
					transform.position, 
					transform.rotation);
				// Facing is written to the motor from enemyFaceRight on every spawn of a pooled
				// skeleton; axe knights get the same through MotorAxeArmor below.
				spawnedItem.GetComponent<MotorSkel01>().FaceRight = enemyFaceRight;
				break;
			
			// Breakables
			case SpawnType.Barrel:
				spawnedItem = PathologicalGames.PoolManager.Pools["Breakables"].Spawn(
					barrelBreakable.transform, 
					transform.position, 
					transform.rotation);
				break;
			
			case SpawnType.Crate:
				spawnedItem = PathologicalGames.PoolManager.Pools["Breakables"].Spawn(
					crateBreakable.transform, 
					transform.position, 
					transform.rotation);
				break;
			
			case SpawnType.TorchFloor:
				spawnedItem = PathologicalGames.PoolManager.Pools["Breakables"].Spawn(
					torchFloorBreakable.transform, 
					transform.position, 
					transform.rotation);
				break;
			
			case SpawnType.TorchWall:
				spawnedItem = PathologicalGames.PoolManager.Pools["Breakables"].Spawn(
					torchWallBreakable.transform, 
					transform.position, 
					transform.rotation);
				break;

			case SpawnType.FireballPickup:
				// Pickups come from the "Items" pool, the same one DeSpawn returns them to.
				spawnedItem = PathologicalGames.PoolManager.Pools["Items"].Spawn(
					fireballPickup.transform,
					transform.position,
					transform.rotation);
				break;
			
			case SpawnType.ThornWall:
				spawnedItem = PathologicalGames.PoolManager.Pools["Enemies"].Spawn(
					thornWallEnemy.transform, 
					transform.position, 
					transform.rotation);
				break;
				
			case SpawnType.AxeKnight:
				spawnedItem = PathologicalGames.PoolManager.Pools["Enemies"].Spawn(
					axeKnightEnemy.transform, 
					transform.position, 
					transform.rotation);
				spawnedItem.GetComponent<MotorAxeArmor>().FaceRight = enemyFaceRight;
				break;
				
			case SpawnType.BossSyntax:
				spawnedItem = PathologicalGames.PoolManager.Pools["Enemies"].Spawn(
					bossSyntaxEnemy.transform, 
					transform.position, 
					transform.rotation);
				break;
				
			case SpawnType.AxePickup:
				spawnedItem = PathologicalGames.PoolManager.Pools["Items"].Spawn(
					axePickup.transform, 
					transform.position, 
					transform.rotation);
				break;
				
			case SpawnType.HolyWaterPickup:
				spawnedItem = PathologicalGames.PoolManager.Pools["Items"].Spawn(
					holyWaterPickup.transform, 
					transform.position, 
					transform.rotation);
				break;
				
			case SpawnType.FlyEyeLong:
				spawnedItem = PathologicalGames.PoolManager.Pools["Enemies"].Spawn(
					flyEyeLongEnemy.transform,  
					transform.position, 
					transform.rotation);
				break;
				
			case SpawnType.FlyEyeShort:
				spawnedItem = PathologicalGames.PoolManager.Pools["Enemies"].Spawn(
					flyEyeShortEnemy.transform,  
					transform.position, 
					transform.rotation);
				break;
				
			case SpawnType.MagicBrick:
				spawnedItem = PathologicalGames.PoolManager.Pools["Enemies"].Spawn(
					magicBrickEnemy.transform, 
					transform.position, 
					transform.rotation);
				break;
		}
		
		// Second pass configures the instance just spawned; pickups have no case here and receive
		// no configuration.
		switch(spawnType)
		{
			// Enemies
			case SpawnType.FlyingSkull:
			case SpawnType.Slime:
			case SpawnType.Zombie:
			case SpawnType.Skeleton01:
			case SpawnType.ThornWall:
			case SpawnType.AxeKnight:
			case SpawnType.FlyEyeLong:
			case SpawnType.FlyEyeShort:
			case SpawnType.MagicBrick:
				EnemyManager enemyManager = spawnedItem.GetComponent<EnemyManager>();
				
				// pass reference of self for further reference after spawn
				enemyManager.SourcedSpawner = this;
				enemyManager.Loot = loot;
				
				// Copy Action Death Trigger if applicable
				if (actionDeathTrigger)
				{
					// The copy is placed on the spawned object and handed to its EnemyManager, so
					// the trigger travels with the enemy rather than staying on the spawner.
					enemyManager.actionDeathTrigger = actionDeathTrigger.CopyComponent<ActionDeathTrigger>(spawnedItem.gameObject);
				}				
				
				// Making bosses clear Player death actions on death so they don't interfere the boss rush
				// i.e. the player should be dead for the second boss
				enemyManager.IsPlayerDeathActionsClearedOnDeath = isBoss; 
				
				break;
				
			case SpawnType.BossSyntax:
				// BossSyntax gets the same back-reference, boss flag and death-trigger copy as
				// other enemies, but no loot.
				EnemyManager em = spawnedItem.GetComponent<EnemyManager>();
			
				// pass reference of self for further reference after spawn
				em.SourcedSpawner = this;
				
				// Making bosses clear Player death actions on death so they don't interfere the boss rush
				// i.e. the player should be dead for the second boss
				em.IsPlayerDeathActionsClearedOnDeath = isBoss; 
				
				// Copy Action Death Trigger if applicable
				if (actionDeathTrigger)
				{
					Debug.LogWarning("Assigned Death Trigger!");
					em.actionDeathTrigger = actionDeathTrigger.CopyComponent<ActionDeathTrigger>(spawnedItem.gameObject);
					em.tag = "Enemy"; // change tag to Enemy instead of "Boss" otherwise no action happens
				}
				
				// Special Syntax assignments
				if (targetList.Length > 0)
				{
					// teleportPoints is replaced only when targetList has entries and the boss
					// carries a BossSyntaxMotor; otherwise the motor keeps the points it already
					// had.
					BossSyntaxMotor bossMotor = spawnedItem.GetComponent<BossSyntaxMotor>();
					if (bossMotor)
					{
						bossMotor.teleportPoints = targetList;
					}
				}
				break;
				
			// Breakables
			case SpawnType.Barrel:
			case SpawnType.Crate:
			case SpawnType.TorchFloor:
			case SpawnType.TorchWall:				
				// Breakables only receive the loot array.
				BreakableManager breakableManager = spawnedItem.GetComponent<BreakableManager>();
				
				// set Breakable's loot
				breakableManager.loot = loot;
				break;
		}	
		
		// Set for every Spawn that passed the one-time check, whatever the type, so the one-time
		// rule counts it.
		hasSpawned = true;
	}
	
	/// <summary>
	/// Directly despawns the object.
	/// </summary>
	public void DeSpawn()
	{
		if (spawnedItem)
		{
			// despawn the Death Action Trigger before despawning the parent, otherwise error
			// this should be done before checking for spawned item's active state
			ActionDeathTrigger adt = spawnedItem.GetComponent<ActionDeathTrigger>();
			
			// BossSyntax is exempt, so the trigger copied onto it by Spawn stays on the instance;
			// for every other type the copy is removed, even when the item is inactive.
			if (adt && spawnType!=SpawnType.BossSyntax)
			{
				Destroy(adt);
			}
		}
		
		// Only an active instance is handed back to its pool, chosen by the same grouping Spawn
		// used.
		if (spawnedItem && spawnedItem.gameObject.activeInHierarchy)
		{	
			switch(spawnType)
			{
				// Enemies
				case SpawnType.FlyingSkull:
				case SpawnType.Slime:
				case SpawnType.Zombie:
				case SpawnType.Skeleton01:
				case SpawnType.ThornWall:
				case SpawnType.AxeKnight:
				case SpawnType.BossSyntax:
				case SpawnType.FlyEyeLong:
				case SpawnType.FlyEyeShort:
				case SpawnType.MagicBrick:
					if (spawnedItem)
					{
						PathologicalGames.PoolManager.Pools["Enemies"].Despawn(spawnedItem);
					}					
					break;
					
				// Breakables
				case SpawnType.Barrel:
				case SpawnType.Crate:
				case SpawnType.TorchFloor:
				case SpawnType.TorchWall:				
					if (spawnedItem)
					{
						PathologicalGames.PoolManager.Pools["Breakables"].Despawn(spawnedItem);
					}
					break;	
					
				// Items
				case SpawnType.FireballPickup:
				case SpawnType.AxePickup:
				case SpawnType.HolyWaterPickup:				
					if (spawnedItem)
					{
						PathologicalGames.PoolManager.Pools["Items"].Despawn(spawnedItem);
					}
					break;	
			}
		}
		
		// The reference is cleared in every case, so a second DeSpawn or a later DespawnAll finds
		// nothing to do.
		spawnedItem = null;	
	}
	
	
	// Called by the Unity Editor
	private void OnDrawGizmos()
	{
		// Editor style preview
		switch (spawnType)
		{
			// Enemies
			case SpawnType.FlyingSkull:
				// Each gizmo draw sets the spawner's own sprite to the chosen type so the scene
				// view shows what will appear here.
				GetComponent<SpriteRenderer>().sprite = flyingSkullSprite;
				break;				
				
			case SpawnType.Slime:
				GetComponent<SpriteRenderer>().sprite = slimeSprite;
				break;
				
			case SpawnType.Zombie:
				GetComponent<SpriteRenderer>().sprite = zombieSprite;
				break;				
				
			case SpawnType.Skeleton01:
				GetComponent<SpriteRenderer>().sprite = skeleton01Sprite;
				// flipX mirrors enemyFaceRight, matching the facing Spawn gives the skeleton's
				// MotorSkel01.
				GetComponent<SpriteRenderer>().flipX = enemyFaceRight; // face right
				break;
				
			// Breakables
			case SpawnType.Barrel:
				GetComponent<SpriteRenderer>().sprite = barrelSprite;
				break;
			
			case SpawnType.Crate:
				GetComponent<SpriteRenderer>().sprite = crateSprite;
				break;
			
			case SpawnType.TorchFloor:
				GetComponent<SpriteRenderer>().sprite = torchFloorSprite;
				break;
				
			case SpawnType.TorchWall:
				GetComponent<SpriteRenderer>().sprite = torchWallSprite;
				break;
				
			case SpawnType.FireballPickup:
				GetComponent<SpriteRenderer>().sprite = fireballPickupSprite;
				break;
				
			case SpawnType.ThornWall:
				GetComponent<SpriteRenderer>().sprite = thornWallSprite;
				break;
				
			case SpawnType.AxeKnight:
				GetComponent<SpriteRenderer>().sprite = axeKnightSprite;
				// Same facing preview, matching MotorAxeArmor.FaceRight set in Spawn.
				GetComponent<SpriteRenderer>().flipX = enemyFaceRight; // face right
				break;
				
			case SpawnType.BossSyntax:
				GetComponent<SpriteRenderer>().sprite = bossSyntaxSprite;
				break;
				
			case SpawnType.AxePickup:
				GetComponent<SpriteRenderer>().sprite = axePickupSprite;
				break;
				
			case SpawnType.HolyWaterPickup:
				GetComponent<SpriteRenderer>().sprite = holyWaterPickupSprite;
				break;
				
			case SpawnType.FlyEyeLong:
				GetComponent<SpriteRenderer>().sprite = flyEyeLongSprite;
				break;
				
			case SpawnType.FlyEyeShort:
				GetComponent<SpriteRenderer>().sprite = flyEyeShortSprite;
				break;
				
			case SpawnType.MagicBrick:
				GetComponent<SpriteRenderer>().sprite = magicBrickSprite;
				break;
		}
	}
}
