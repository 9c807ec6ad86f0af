/*
 * Pooled thrown flask launched like the axe: each spawn faces it the player's way, clears leftover
 * velocity and pushes it with spin along a line tilted by angle. Enemy and Ghost contact deals
 * damage and plays the hit sound without stopping it. MagicBrick contact damages the brick through
 * its EnemyManager and returns the flask to the "Items" pool. A Level collider also returns it to
 * the pool, after spawning two effects. Each despawn restores positive speed and x scale 1.
 */
using UnityEngine;

public class HolyWaterController : BaseWeaponController {
	private Rigidbody2D body;
	private PlayerManager player;
	
	public float angle;//滑翔角度
	public GameObject hitEffect;//傷害特效
	public GameObject hitEffect2;
	
	public AudioClip attackStartSound;//攻擊音效
	public AudioClip attackHitSound;//傷害音效
	
	
	
	void Awake () {
		body = GetComponent<Rigidbody2D>();
	}

	void OnSpawned() {
		// The player is cached at spawn and read again on a Level hit to orient the first effect.
		player = PlayerManager.Instance;
		body.velocity = new Vector2(0,0);
		if (player.transform.localScale.x < 0.0f) {
			this.speed = -this.speed;
			Vector3 ls = this.transform.localScale;
			ls.x *= -1.0f;
			this.transform.localScale = ls;
		}
		
		AudioManager.Instance.PlayAttack(attackStartSound);
		
		Vector3 force = Quaternion.AngleAxis(angle * Mathf.Sign(speed), Vector3.forward) * Vector3.right;
		body.AddTorque(-speed);
		body.AddForce(force * speed);
	}
	
	void OnDespawned() {
		speed = Mathf.Abs(speed);
		Vector3 ls = this.transform.localScale;
		ls.x = 1.0f;
		this.transform.localScale = ls;
	}
	
	void OnTriggerEnter2D(Collider2D other) {	
		if (other.tag == "Enemy") { //碰到Enemy
			other.GetComponent<EnemyManager>().giveDamage(damage, damageType);
			AudioManager.Instance.PlayWeaponHit(attackHitSound);
		}
		
		if (other.tag == "Breakable")  { //碰到Breakable物件
		}
		
		if (other.tag == "Ghost") { //碰到幽靈敵人
			other.GetComponent<EnemyManager>().giveDamage(damage, damageType);
			AudioManager.Instance.PlayWeaponHit(attackHitSound);
		}
		
		if (other.tag == "MagicBrick") { //碰到魔法磚塊
			other.GetComponent<EnemyManager>().giveDamage(damage, damageType);
			AudioManager.Instance.PlayWeaponHit(attackHitSound);
			PathologicalGames.PoolManager.Pools["Items"].Despawn(this.transform);
		}
		
		if (other.tag == "Level") { // 碰到一般牆壁
			// The first effect takes the player's rotation, the second the flask's own.
			PathologicalGames.PoolManager.Pools["Particles"].Spawn(hitEffect, 
																this.transform.position, 
																this.player.transform.rotation);
			PathologicalGames.PoolManager.Pools["Particles"].Spawn(hitEffect2, 
																this.transform.position, 
																this.transform.rotation);
			AudioManager.Instance.PlayWeaponHit(attackHitSound);
			PathologicalGames.PoolManager.Pools["Items"].Despawn(this.transform);
		}
	}
}
