/*
 * Weapon drop that is launched once on Awake and freezes on its first collision, enabling its
 * pickup trigger.
 */
using UnityEngine;

public class ItemHover : WeaponDrop {

    PlayerManager player;

    Rigidbody2D body;
    
    GameObject parentName;
    
    Collider2D TriggerBox;

    Vector3 dir;

    // Use this for initialization
    void Awake() {
        body = GetComponent<Rigidbody2D>();
        
        TriggerBox = transform.Find("trigger").GetComponent<BoxCollider2D>();
        
        if (fromPlayer) {
            player = FindObjectOfType<PlayerManager>();
            if (player.transform.localScale.x > 0) speed = -speed;
            
            // Example: speed -s and angle a give dir (cos a, -sin a), so the force (-s cos a, s
            // sin a) points left and up; a positive speed gives right and up.
            dir = Quaternion.AngleAxis(angle * Mathf.Sign(speed), Vector3.forward) * Vector3.right;
        } else {
            // Rotating by plus or minus 90 gives a vertical dir whose sign matches speed, so dir *
            // speed always pushes straight up.
            dir = Quaternion.AngleAxis(90f * Mathf.Sign(speed), Vector3.forward) * Vector3.right;
        }
        
        body.AddForce(dir * speed);
    }
    
    void OnCollisionEnter2D(Collision2D other) {
        body.velocity = new Vector2(0, 0);
        TriggerBox.enabled = true;
    }
}
