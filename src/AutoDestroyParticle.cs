using UnityEngine;
using System.Collections;
using PathologicalGames;

/* AUTO DESTROY PARTICLES
 * DEPENDS ON THE POOL MANAGER LIBRARY */

[RequireComponent(typeof(ParticleSystem))]

public class AutoDestroyParticle : MonoBehaviour {
	private ParticleSystem pSystem;
	public bool OnlyDeactivate = false;

	private void Start() {
		pSystem = GetComponent<ParticleSystem>();
	}
	
	// Called by the PoolManager once the particle is instantiated from the pool
	void OnSpawned() {
		// Polling begins on each spawn from the pool, so a reused object starts checking again.
		Debug.Log ("Check if particles are live");
		StartCoroutine(CheckIfAlive());
	}

	IEnumerator CheckIfAlive() {
		while(true) {
			// Checks every 0.25 s; IsAlive(true) includes child systems, so the object returns
			// only after every child has finished.
			yield return new WaitForSeconds(0.25f);
			
			// Check if Particle System is Still Alive, if NOT, follows through
			if( ! pSystem.IsAlive(true) ) {
				
				// MANUALLY DESPAWNS BACK TO PARTICLE POOL
				PoolManager.Pools["Particles"].Despawn(transform);
				
				// Breaking after the despawn stops the loop from despawning the same object twice.
				break;
			 }
		}
	}
}
