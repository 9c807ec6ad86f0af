/*
 * Forwards the player entering or leaving this trigger to the parent object as the PlayerClose and
 * PlayerFar messages.
 */
using UnityEngine;

public class CheckPlayer : MonoBehaviour {

	void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
			transform.parent.SendMessage ("PlayerClose");
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            transform.parent.SendMessage("PlayerFar");
        }
    }

}
