/*
 * A trigger child that wakes its parent's enemy motor the first time the player or a player weapon
 * touches it.
 */
using UnityEngine;

public class DetectPlayer : MonoBehaviour {

    public bool isDetected = false;
    private IEnemyMotor motor;

    void Awake()
    {
        motor = transform.parent.GetComponent(typeof(IEnemyMotor)) as IEnemyMotor;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // isDetected makes PlayerFound fire once; EnemyManager clears it on death and on despawn,
        // so a reused enemy can be woken again.
        if (!isDetected)
        {
            if (other.tag == "Player" || other.tag == "PlayerWeapon")
            {
                motor.PlayerFound();
                isDetected = true;
            }
        }
    }
}
