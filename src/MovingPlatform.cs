/*
 * Drives a platform horizontally at a constant speed, reversing direction each time it enters a
 * trigger tagged Turn.
 */
using UnityEngine;

public class MovingPlatform : MonoBehaviour {
    
    Rigidbody2D body;
    public float speed;
    float move = 1.0f;
    
    // Use this for initialization
    void Start() {
        body = GetComponent<Rigidbody2D>();
    }
    
    
    void FixedUpdate() {
        // Velocity is reassigned every physics step, so outside pushes are overridden on the next
        // step.
        body.velocity = new Vector2((move * speed), 0);
    }
    
    void OnTriggerEnter2D(Collider2D other) {
        if (other.tag == "Turn") {
            if (move >= 0) {
                move = -1;   
            } else {
                move = 1;  
            }
        }
    }
}
