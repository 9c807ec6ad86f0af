/*
 * Makes a flying skull home in on the player after detection. Each physics step it adds a force
 * toward the player and clamps its speed to MaxSpeed. When EnemyManager flags a hit, it applies
 * one knockback push away from the player. isKnockable stops that push from repeating until the
 * hit flag clears. The sprite is mirrored from the sign of its x velocity, and BlockCheck always
 * returns false.
 */
using UnityEngine;
using PathologicalGames;

public class MotorFlySkull : MonoBehaviour, IEnemyMotor {

    public float Speed = 2f;
    public float MaxSpeed = 4f;
    public int KnockForce = 200;
    private bool IsBlocking = false;
    private Rigidbody2D body;
    private SpriteRenderer rend;
    private GameObject player;
    private EnemyManager enemy;
    private bool isFollowing = false;
    private bool isHit;
    private bool isKnockable = true;
    private DetectPlayer detector;
    private bool facingLeft = true;

	// Use this for initialization
	void Start () {
        body = GetComponent<Rigidbody2D>();
        rend = GetComponent<SpriteRenderer>();
        player = FindObjectOfType<PlayerManager>().gameObject;
        enemy = GetComponent<EnemyManager>();
        detector = GetComponentInChildren<DetectPlayer>();
	}

    void OnSpawned()
    {
       
    }

    void OnDespawned()
    {
        Debug.Log("Skull Despawned: " + name);
       isFollowing = false;
       detector.isDetected = false;
    }

	void FixedUpdate () 
    {
       
       isHit = enemy.IsHit;
       if (isFollowing) 
       {
          if (!isHit)
          {
              isKnockable = true;
              // The force grows with distance. Example: Speed 2 with the player 3 units away gives
              // a force of 6 toward them; the clamp then keeps the speed at or below MaxSpeed.
              body.AddForce((player.transform.position - transform.position) * Speed);
              body.velocity = Vector2.ClampMagnitude(body.velocity, MaxSpeed);
              
          }
          else if (isKnockable)
          {
              isKnockable = false;
              // Velocity is zeroed first so the knockback is not spent cancelling the current
              // approach speed.
              body.velocity = new Vector2(0,0);
              body.AddForce((player.transform.position - transform.position).normalized * -KnockForce);
          }
       }


       
       
       // flipX true shows the skull facing right. At an x velocity of exactly zero, the facing is
       // left unchanged.
       if (!isHit)
       {
           if (body.velocity.x < 0 && !facingLeft)
           {
               rend.flipX = false;
               facingLeft = true;
           }
           else if (body.velocity.x > 0 && facingLeft)
           {
               rend.flipX = true;
               facingLeft = false;
           }
       }
	}

    public void PlayerFound()
    {
		isFollowing = true;
    }

    public bool BlockCheck()
    {
        return IsBlocking;
    }

	public void IsKilled()
	{
		
	}
}
