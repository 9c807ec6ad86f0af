/*
 * Patrols a flying eye back and forth within Range of the x position where it started or was last
 * spawned, once DetectPlayer activates it. It turns when it has gone more than Range past that
 * centre. It stops moving sideways while EnemyManager reports a hit, and BlockCheck returns the
 * IsBlocking setting.
 */
using UnityEngine;

public class MotorFlyEye : MonoBehaviour, IEnemyMotor {

    public float Speed = 1f;
    public float Range = 3f;
    public bool MoveRight = true;
    public bool IsBlocking = false;
    private Rigidbody2D body;
    private EnemyManager enemy;
    private bool isActive = false;
    private bool isHit;
    private float moveSpeed;
    float startX = 0;
    float currentX = 0;

    // Use this for initialization
    void Start()
    {
        body = GetComponent<Rigidbody2D>();
        enemy = GetComponent<EnemyManager>();
        // The patrol centre is the start position, taken again at each spawn from the pool.
        startX = transform.position.x;
    }

    void OnSpawned()
    {
        startX = transform.position.x;
    }

    void FixedUpdate()
    {
        if (isActive)
        {
            isHit = enemy.IsHit;

            if (!isHit)
            {
                moveSpeed = Speed;
                currentX = transform.position.x;

                if (MoveRight)
                {
                    // Example: with startX 10 and Range 3, moving right, it flips at x 13.1, and
                    // the next step moves it left.
                    if (currentX - startX > Range)
                    {
                        Flip();
                    }
                    body.velocity = new Vector2(moveSpeed, body.velocity.y);
                }
                else
                {
                    if (startX - currentX > Range)
                    {
                        Flip();
                    }

                    body.velocity = new Vector2(-moveSpeed, body.velocity.y);
                }
            }
            else
            {
                moveSpeed = 0;
                // Vertical velocity is kept; only the sideways motion stops while the eye is hit.
                body.velocity = new Vector2(moveSpeed, body.velocity.y);
            }

        }
    }


    void Flip()
    {
        MoveRight = !MoveRight;
    }

    public void PlayerFound()
    {
        isActive = true;
    }

    public bool BlockCheck()
    {
        return IsBlocking;
    }

    public void IsKilled()
    {

    }
}
