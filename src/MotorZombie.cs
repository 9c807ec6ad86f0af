/*
 * Walks a zombie back and forth after detection. It reverses when a circle at WallCheck overlaps
 * the WhatIsWall layers, or when the circle at EdgeCheck finds nothing ahead. Flip mirrors the x
 * scale and tracks facingLeft so the sprite follows MoveRight. The animator's speed parameter is 0
 * while the zombie is hit.
 */
using UnityEngine;

public class MotorZombie : MonoBehaviour, IEnemyMotor {

	public Transform WallCheck;
	public Transform EdgeCheck;
	public LayerMask WhatIsWall;
	public float Speed = 1.5f;
	public bool MoveRight;
	public bool IsBlocking;
	private Rigidbody2D body;
	private Animator anim;
	private EnemyManager enemy;
	private float moveSpeed;
	private float wallCheckRadius = 0.3f;
	private bool facingLeft = true;
	private bool isHittingWall;
	private bool isNotAtEdge;
	private bool isHit;
	private bool isActive;
	
	// Use this for initialization
	void Start () {
		body = GetComponent<Rigidbody2D>();
		anim = GetComponent<Animator>();
		enemy = GetComponent<EnemyManager>();
	}
	
	void FixedUpdate () {
		if (isActive)
		{
			isHittingWall = Physics2D.OverlapCircle(WallCheck.position, wallCheckRadius, WhatIsWall);
			// isNotAtEdge is true while ground overlaps EdgeCheck, so false means a drop ahead.
			// Both checks use the 0.3 radius.
			isNotAtEdge = Physics2D.OverlapCircle(EdgeCheck.position, wallCheckRadius, WhatIsWall);
			isHit = enemy.IsHit;


			if (isHittingWall || !isNotAtEdge)
			{
				MoveRight = !MoveRight;
			}

			if (!isHit)
			{
				moveSpeed = Speed;
				if (MoveRight)
				{
					// Flip runs only when facing and direction disagree; each call negates the
					// scale, so the two stay in step.
					if (facingLeft)
					{
						Flip();
					}
					body.velocity = new Vector2(moveSpeed, body.velocity.y);
				}
				else
				{
					if (!facingLeft)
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

			anim.SetFloat("speed", moveSpeed);
		}
	}

	void Flip()
	{
		facingLeft = !facingLeft;
		Vector3 theScale = transform.localScale;
		theScale.x *= -1;
		transform.localScale = theScale;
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
