/*
 * Caches the PlayerManager on its parent object and takes its bumper id from its own object name.
 */
using UnityEngine;

public class BumperController : MonoBehaviour {

	private PlayerManager player;
	// Bumper: 1 Left, 2 Right
	private int bumpid=1;

	// Use this for initialization
	void Start () {
		player = transform.parent.GetComponent<PlayerManager> ();
		// Only an object named exactly BumperTwo gets id 2; any other name keeps the default 1.
		if (this.gameObject.name == "BumperTwo") {
			bumpid=2;
		}
	}
	
	void OnCollisionEnter2D (Collision2D other) {
		if (other.transform.tag == "Platform") {
		} else if (other.transform.tag == "MovingPlatform") { 
		}
		
	}
	
	void OnCollisionExit2D (Collision2D other) {
		if (other.transform.tag == "Platform") {
		} else if (other.transform.tag == "MovingPlatform") { 
		}
		
	}
}
