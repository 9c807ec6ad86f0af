/*
 * Drives a skeleton enemy once DetectPlayer calls PlayerFound. In each physics step it walks
 * toward the player's x unless it is hit or attacking. It attacks only while isPlayerClose is set,
 * through the PlayerClose and PlayerFar messages that a child CheckPlayer trigger sends. An attack
 * keeps isAttacking set for 1 s, so while the player stays close a new attack starts as soon as
 * the last one ends. OnDespawned hides both swords and clears the weapon sprite and every flag, so
 * a reused skeleton starts idle.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

public class MotorSkel01 : MonoBehaviour, IEnemyMotor {

	public bool MoveRight;
	public bool IsBlocking;
	public float Speed = 1.5f;
	private bool faceRight;
    public bool FaceRight
    {
        get { return faceRight; }
        set 
        {
            faceRight = value;
            Debug.Log("Skel Face Right set to: " + faceRight);
            if (faceRight)
            {
                TurnToFaceRight();
            }
            else
            {
                TurnToFaceLeft();
            }
        }
    }

	private Rigidbody2D body;
	private Animator anim;
	private EnemyManager enemy;
	private GameObject player;
	private float moveSpeed;
	private float wallCheckRadius = 0.3f;
	private bool facingLeft = true;
	private bool isHittingWall;
	private bool isNotAtEdge;
	private bool isHit;
	private bool isActive;
	public bool isPlayerClose;
	private bool isAttacking;
    public GameObject Sword01;
    public GameObject Sword02;
    public SpriteRenderer WeaponSprite;
	
	// Use this for initialization
	void Start () {
		body = GetComponent<Rigidbody2D>();
		anim = GetComponent<Animator>();
		enemy = GetComponent<EnemyManager>();
		player = FindObjectOfType<PlayerManager>().gameObject;
        if (FaceRight)
        {
            TurnToFaceRight();
        }
        else
        {
            TurnToFaceLeft();
        }
	}

    void OnDespawned()
    {
        Debug.Log("Skeleton despawned: " + name);
        Sword01.SetActive(false);
        Sword02.SetActive(false);
        WeaponSprite.sprite = null;

        isHit = false;
        isPlayerClose = false;
        isAttacking = false;
        isActive = false;
    }

	void FixedUpdate () {
		if (isActive)
		{
			isHit = enemy.IsHit;


			// There is no cool-down: the !isAttacking check alone stops a second attack coroutine
			// from starting in the same step.
			if (isPlayerClose && !isAttacking)
			{
				StartCoroutine(attackToggle());
			}
			if (!isHit && !isAttacking)
			{
				moveSpeed = Speed;
                if (player.transform.position.x > gameObject.transform.position.x) {
                    MoveRight = true;
                }
                else
                {
                    MoveRight = false;
                }
				if (MoveRight)
				{
					if (facingLeft)
					{
                        TurnToFaceRight();
					}
					body.velocity = new Vector2(moveSpeed, body.velocity.y);
				}
				else
				{
					if (!facingLeft)
					{
						TurnToFaceLeft();
					}
					body.velocity = new Vector2(-moveSpeed, body.velocity.y);
				}
			}
			else
			{
				// Only horizontal velocity is zeroed; falling continues while the skeleton is hit
				// or attacking.
				moveSpeed = 0;
				body.velocity = new Vector2(moveSpeed, body.velocity.y);
			}

			anim.SetFloat("speed", moveSpeed);
		}
	}

    /// <summary>
    /// Facing right sets the x scale to -1 and facing left sets it to 1, the same mapping as the
    /// FaceRight setter uses.
    /// </summary>
    private void TurnToFaceRight()
    {
        facingLeft = false;
        Vector3 theScale = transform.localScale;
        theScale.x = -1;
        transform.localScale = theScale;
    }
    private void TurnToFaceLeft()
    {
        facingLeft = true;
        Vector3 theScale = transform.localScale;
        theScale.x = 1;
        transform.localScale = theScale;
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

	/// <summary>
	/// Reached by SendMessage from CheckPlayer when the player enters or leaves the close-range
	/// trigger.
	/// </summary>
	public void PlayerClose()
	{
		isPlayerClose = true;
	}

	public void PlayerFar()
	{
		isPlayerClose = false;
	}

	/// <summary>
	/// Picks a high or low attack with even odds, plays the attack sound 0.5 s in, and frees the
	/// skeleton to move or attack again 1 s after the start.
	/// </summary>
	private IEnumerator attackToggle()
	{
		if (Random.value < 0.5f)
		{
			anim.SetBool("high", true);
		}
		else
		{
			anim.SetBool("high", false);
		}
		isAttacking = true;
		anim.SetTrigger("attack");
		yield return new WaitForSeconds(0.5f);
		enemy.PlayAttack();
		yield return new WaitForSeconds(0.5f);
		isAttacking = false;
	}
}
