/*
 * Sets up a dropped weapon's direction when it wakes, then stops the body on its first collision
 * and enables a child trigger collider.
 */
using UnityEngine;

public class WeaponDrop : MonoBehaviour {

    public BaseWeaponController weapon;

    PlayerManager player;
    Rigidbody2D body;
    GameObject parentName;

    public float speed;
    public float angle;

    public int value;

    public int pickupSound;
    public GameObject effect;
    public bool fromPlayer;

    Collider2D TriggerBox;

    Vector3 dir;

    void Awake(){
        body = GetComponent<Rigidbody2D>();
        // This needs a child named "trigger" with a BoxCollider2D; otherwise Awake throws.
        TriggerBox = transform.Find("trigger").GetComponent<BoxCollider2D>();

        if (fromPlayer){
            player = FindObjectOfType<PlayerManager>();
            if (player.transform.localScale.x > 0){
                speed = -speed;
            }
            // The speed is negated when the player's x scale is positive, and the angle's sign
            // follows the speed; without a player, dir points straight up, or down for negative
            // speed.
            dir = Quaternion.AngleAxis(angle * Mathf.Sign(speed),Vector3.forward) * Vector3.right;
        }
        else {
            dir = Quaternion.AngleAxis(90 * Mathf.Sign(speed),Vector3.forward) * Vector3.right;
        }
    }

    void OnCollisionEnter2D(Collision2D other){
        body.velocity = new Vector2(0,0);
        TriggerBox.enabled = true;
    }
}
