/*
 * Shows the intro panel numbered value while the player stands in this trigger, and hides it again
 * on exit.
 */
using UnityEngine;

public class InfoController : MonoBehaviour {

    IntroController intro;

    public int value = 0;
    
    // Use this for initialization
    void Start() {
        // Uses the first IntroController found in the scene; value must index one of its panels.
        intro = FindObjectOfType<IntroController>();	
    }
    
    void OnTriggerEnter2D(Collider2D other) {
        if (other.tag == "Player") {
            intro.ShowInfo(value);
        }
    }
    
    void OnTriggerExit2D(Collider2D other) {
        if (other.tag == "Player") {
            intro.HideInfo(value);
        }
    }
}
