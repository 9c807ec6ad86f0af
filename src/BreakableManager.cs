/*
 * A pooled destructible that loses health to hits. While it survives, a hit makes it flash red and
 * play a sound. At zero health it spawns its effects and loot and returns itself to the Breakables
 * pool.
 */
using PathologicalGames;
using System.Collections;
using UnityEngine;

public class BreakableManager: MonoBehaviour
{
		private AudioManager audioManager;
		private Renderer rend;

		public bool isHit;
		public int hitSound;
		public int deathSound;
		public GameObject hitEffect;
		public GameObject deathEffect;
		public GameObject[] loot;

		public int enemyHealth = 3;
		private int maxHealth;

	    void Awake ()
	    {
            // The inspector value is saved once and used as the refill amount on later spawns.
            maxHealth = enemyHealth;
	    }

	    void Start ()
	    {
            audioManager = FindObjectOfType<AudioManager>();
            rend = GetComponent<Renderer>();
	    }

	    // Pooled breakables are reused, so health is refilled on every spawn.
	    void OnSpawned ()
	    {
            enemyHealth = maxHealth;
	    }

	    public void giveDamage (int damage, BaseWeaponController.DamageType type)
		{
				enemyHealth -= damage;

				if (hitEffect) {
						PoolManager.Pools ["Particles"].Spawn (hitEffect, transform.position, transform.rotation);
				}

				// A large hit can push health below zero; any value at or under zero kills.
				if (enemyHealth <= 0) {
						killEnemy ();
				} else {
						StartCoroutine (Flasher ());

						audioManager.PlayEnemyHit (hitSound);
			}
		}

		void killEnemy ()
		{
				if (deathEffect) {
						PoolManager.Pools ["Particles"].Spawn (deathEffect, transform.position, transform.rotation);
				}

				audioManager.PlayEnemyDeath (deathSound);

				if (loot.Length > 0) {
						for (int i = 0; i < loot.Length; i++) {
								PoolManager.Pools ["Items"].Spawn (loot [i], transform.position, transform.rotation);
				}
		}

				PoolManager.Pools ["Breakables"].Despawn (transform);
		}

		IEnumerator Flasher ()
		{
				isHit = true;
				var elapsedTime = 0.0f;
				var time = 0.5f;
				while (elapsedTime < time) {
						// For half a second, PingPong of Time.time times 5 sweeps the colour from
						// white to red and back every 0.4 seconds. Afterwards the colour is reset
						// to white and isHit is cleared.
						rend.material.color = Color.Lerp (Color.white, Color.red, Mathf.PingPong (Time.time * 5, 1));

						elapsedTime += Time.deltaTime;

						yield return new WaitForEndOfFrame ();
		}
				rend.material.color = Color.white;
				isHit = false;
		}
}
