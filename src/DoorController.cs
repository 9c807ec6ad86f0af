/*
 * On player entry, asks the level manager to move from this room to the linked door's room, using
 * that door's music and background.
 */
using UnityEngine;

public class DoorController : MonoBehaviour {
	public GameObject Room;
	public DoorController ToDoor;
	public AudioManager.Music RoomMusic;
	public LevelManager.RoomBackgroundType RoomBackground;
	public Vector3 SpawnPosition;

	// Use this for initialization
	void Start () {
		// Needs a child named Spawn; its world position is cached here.
		SpawnPosition = transform.FindChild("Spawn").position;
	}
	void OnTriggerEnter2D(Collider2D other) {
		Debug.Log("Entered Door: " + name);
		if (other.tag == "Player") {
			LevelManager.Instance.MoveBetweenDoor(this, this.Room, ToDoor.Room, ToDoor.RoomMusic, ToDoor.RoomBackground);
 		}
	}
}
