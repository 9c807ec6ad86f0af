/*
 * Drives an axe-armor enemy once DetectPlayer calls PlayerFound. In each physics step it walks
 * toward the player's x unless it is hit or attacking. It starts a new attack whenever neither the
 * attack nor the cool-down coroutine is running. attackToggle keeps isAttacking set for 2 s, and
 * attackWaitToggle keeps isAttackWait set for 2 to 7 s, so the next attack starts once both have
 * ended. IsKilled swaps the weapon sprites and clears isInBossFight on every
 * ActionPlayerDeathWatch in the scene.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

public class MotorAxeArmor : MonoBehaviour, IEnemyMotor {

	public bool MoveRight;
	public bool IsBlocking;
	public float Speed = 1.5f;
	private bool faceRight;
    public bool FaceRight
    {
        get { return faceRight; }
        // Setting FaceRight turns the sprite at once. Start applies the stored value again.
        set 
        {
            faceRight = value;
            Debug.Log("AxeArmor Face Right set to: " + faceRight);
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
    public GameObject weapon;
    public GameObject highSpawn;
    public GameObject lowSpawn;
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
	private bool isAttacking;
    private bool isAttackWait;
    private float waitTime;
    public GameObject WeaponSprite1;
    public GameObject WeaponSprite2;
	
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

    /// <summary>
    /// Clears the flags so a pooled armor stays idle until it is detected again; while isActive is
    /// false, FixedUpdate does nothing.
    /// </summary>
    void OnDespawned()
    {
        Debug.Log("AxeArmor despawned: " + name);
        isHit = false;
        isAttackWait = false;
        isAttacking = false;
        isActive = false;
    }

	void FixedUpdate () {
		if (isActive)
		{
			isHit = enemy.IsHit;

			// Both coroutines start in the same step, so the attack begins at once and the
			// cool-down runs from the same moment. Example: waitTime 3 gives 5 s between attack
			// starts, and the first 2 s of those are the attack.
			if (!isAttacking && !isAttackWait)
			{
				StartCoroutine(attackToggle());
                StartCoroutine(attackWaitToggle());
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
				// Only horizontal velocity is zeroed, so gravity still acts while the armor is hit
				// or attacking.
				moveSpeed = 0;
				body.velocity = new Vector2(moveSpeed, body.velocity.y);
			}

			anim.SetFloat("speed", moveSpeed);
		}
	}

    /// <summary>
    /// Facing right sets the x scale to -1 and facing left sets it to 1, so the art faces left at a
    /// scale of 1.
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
        WeaponSprite1.SetActive(true);
        WeaponSprite2.SetActive(false);

        ActionPlayerDeathWatch[] others = FindObjectsOfType<ActionPlayerDeathWatch>();
        foreach (ActionPlayerDeathWatch o in others)
        {
            o.isInBossFight = false;
        }
	}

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
        yield return new WaitForSeconds(1.5f);
        isAttacking = false;
    }

    private IEnumerator attackWaitToggle()
    {
        isAttackWait = true;
        // Random.value lies in [0, 1], so the wait comes out between 2 and 7 s.
        waitTime = Random.value * 5f;
        yield return new WaitForSeconds(waitTime + 2f);
        isAttackWait = false;
    }

    /// <summary>
    /// Creates the weapon prefab at the high or low spawn point, and does nothing if either
    /// reference is unset.
    /// </summary>
    public void SpawnHighWeapon()
    {
        if (highSpawn && weapon)
        {
            Instantiate(weapon, highSpawn.transform.position, highSpawn.transform.rotation);
        }
    }

    public void SpawnLowWeapon()
    {
        if (lowSpawn && weapon)
        {
            Instantiate(weapon, lowSpawn.transform.position, lowSpawn.transform.rotation);
        }
    }
}
