/*
 * Makes a slime wander around its spawn point after detection, in cycles run by MoveTimer. Each
 * cycle picks a random direction, moves for 5 to 20 s, then idles for 3 to 5 s before the next
 * cycle starts. While moving, it reverses after going more than Range from the centre. A hit stops
 * its sideways motion.
 */
using UnityEngine;
using System.Collections;

public class MotorSlime : MonoBehaviour, IEnemyMotor {

    public float Speed = 0.4f;
    public float Range = 2f;
    public bool MoveRight = true;
	private bool moveDone = true;
    public bool IsBlocking = false;
    private Rigidbody2D body;
    private EnemyManager enemy;
    private bool isActive = false;
    private bool isHit;
	private bool isIdle;
    private float moveSpeed;
    float startX = 0;
    float currentX = 0;
	private float moveTime;
	private float idleTime;

    // Use this for initialization
    void Start()
    {
        body = GetComponent<Rigidbody2D>();
        enemy = GetComponent<EnemyManager>();
		startX = transform.position.x;
    }

    // A reused slime wanders around the point it was spawned at this time.
    void OnSpawned()
    {
        startX = transform.position.x;
    }

    void FixedUpdate()
    {
        if (isActive)
        {
            isHit = enemy.IsHit;

			// moveDone is cleared here and set again only at the end of MoveTimer, so only one
			// cycle runs at a time.
			if (moveDone)
			{
				StartCoroutine(MoveTimer());
				moveDone = false;
			}

            if (!isHit && !isIdle)
            {
                moveSpeed = Speed;
                currentX = transform.position.x;

                if (MoveRight)
                {
                    // Example: with startX 4 and Range 2, moving right, it turns once x passes 6.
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

	private IEnumerator MoveTimer()
	{
		// The integer Random.Range excludes its upper bound and returns 0 or 1, so each direction
		// has even odds.
		if (Random.Range(0, 2) > 0)
		{
			MoveRight = true;
		}
		else
		{
			MoveRight = false;
		}

		// The float Random.Range includes both ends, so the move lasts 5 to 20 s and the idle
		// lasts 3 to 5 s.
		moveTime = Random.Range(5f, 20f);
		idleTime = Random.Range(3f, 5f);

		isIdle = false;
		yield return new WaitForSeconds(moveTime);

		isIdle = true;
		yield return new WaitForSeconds(idleTime);

		moveDone = true;
	}
}
