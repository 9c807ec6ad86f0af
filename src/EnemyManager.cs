/*
 * Holds an enemy's health and turns incoming damage into a hit, a block or a death. Magic damage
 * always lands, while Melee and Ranged damage first ask the sibling IEnemyMotor's BlockCheck. A
 * hit the enemy survives starts Flasher, which keeps IsHit true; the motors read IsHit each
 * physics step to stop moving. On death it spawns effects and loot, resets the detector, fires the
 * optional trigger, tells the player and motor, then despawns into the "Enemies" pool, whose
 * OnSpawned and OnDespawned callbacks refill health and clear state.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

public class EnemyManager : MonoBehaviour {

	public bool IsHit = false;
    public int maxHealth = 1;
    public int health = 1;
	public int HitSound = 9;
	public int BlockSound = 14;
    public int DeathSound = 10;
	public GameObject HitEffect;
    public GameObject BlockEffect;
	public GameObject DeathEffect;
	public GameObject[] Loot;
	private AudioManager audioManager;
	private Renderer rend;
	private IEnemyMotor motor;
	private DetectPlayer detector;
    public ActionDeathTrigger actionDeathTrigger;
    public Spawner SourcedSpawner;
    public bool IsPlayerDeathActionsClearedOnDeath = false;

	void Start() {
		audioManager = FindObjectOfType<AudioManager>();
		rend = GetComponent<Renderer>();
		detector = GetComponentInChildren<DetectPlayer>();
		motor = transform.GetComponent(typeof(IEnemyMotor)) as IEnemyMotor;
	}

    /// <summary>
    /// Run when the pool reuses this enemy, so it comes back with full health instead of the zero
    /// or less it died with.
    /// </summary>
    void OnSpawned()
    {
        health = maxHealth;
    }

    void OnDespawned()
    {
        
        // health <= 0 separates a kill from any other despawn, so the spawner counts deaths only.
        if (SourcedSpawner && health <= 0)
        {
            SourcedSpawner.SpawnedItemHasDied();
        }
        Debug.Log("EnemyManager(): OnDespawned");
        if (detector)
        {
            detector.isDetected = false;
        }
        // Clears any red tint left if the enemy is despawned while Flasher is still running.
        rend.material.color = Color.white;
    }

	public void giveDamage(int damage, BaseWeaponController.DamageType type) {

		switch(type)
		{
			case BaseWeaponController.DamageType.Magic:
				health -= damage;
                if (HitEffect)
                {
                    PoolManager.Pools["Particles"].Spawn(HitEffect, transform.position, transform.rotation);
                }
				if (health <= 0)
                {
					killEnemy();
				}
                else
                {
					StartCoroutine(Flasher());
					audioManager.PlayEnemyHit(HitSound);
				}
				break;
			case BaseWeaponController.DamageType.Melee:
			case BaseWeaponController.DamageType.Ranged:
				
				// A blocked Melee or Ranged hit costs no health. Example: health 3 and a Melee hit
				// of 1 while the motor blocks leaves health at 3 and plays only BlockSound.
				if (motor.BlockCheck())
				{
                    if (BlockEffect)
                    {
                        PoolManager.Pools["Particles"].Spawn(BlockEffect, transform.position, transform.rotation);
                    }
					audioManager.PlayEnemyHit(BlockSound);
				}
				else
				{
					health -= damage;

                    if (HitEffect)
                    {
                        PoolManager.Pools["Particles"].Spawn(HitEffect, transform.position, transform.rotation);
                    }

					if (health <= 0)
					{
						killEnemy();
					}
					else
					{
						StartCoroutine(Flasher());
						audioManager.PlayEnemyHit(HitSound);
					}
				}
				break;
			
		}
			
	}

	private void killEnemy()
	{
        if (DeathEffect)
        {
            PoolManager.Pools["Particles"].Spawn(DeathEffect, transform.position, transform.rotation);
        }

        
        audioManager.PlayEnemyDeath(DeathSound);

        if (Loot.Length > 0)
        {
            for (int i = 0; i < Loot.Length; i++)
            {
                PoolManager.Pools["Items"].Spawn(Loot[i], transform.position, transform.rotation);
            }
        }

		if (detector)
		{
			detector.isDetected = false;
		}
        if (actionDeathTrigger)
        {
            actionDeathTrigger.FireTrigger();
        }

        if (IsPlayerDeathActionsClearedOnDeath)
        {
            PlayerManager.Instance.ClearDeathActions();
        }

        // The motor is told before the despawn below, while the object is still active.
        motor.IsKilled();

        PoolManager.Pools["Enemies"].Despawn(transform);
	}

	IEnumerator Flasher()
	{
		IsHit = true;
		float elapsedTime = 0.0f;
		float time = 0.3f;
		// Runs for about 0.3 s of frames and pulses between white and red. PingPong of Time.time *
		// 5 gives one white-red-white cycle every 0.4 s. The loop ends early if health reaches
		// zero, and IsHit stays true the whole time.
		while (elapsedTime < time && health > 0)
		{
			rend.material.color = Color.Lerp(Color.white, Color.red, Mathf.PingPong(Time.time * 5f, 1.0f));
			elapsedTime += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		rend.material.color = Color.white;
		IsHit = false;
	}

	public void PlayAttack()
	{
		// The motors call this partway through an attack to play its sound through the death-sound
		// player.
		audioManager.PlayEnemyDeath(5);
	}
}
