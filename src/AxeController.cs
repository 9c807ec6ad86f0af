/*
 * Thrown axe from the "Items" pool: each spawn faces it the player's way, launches it spinning
 * along a tilted line and despawns it after 4 s, and each despawn undoes the facing flip. Enemy,
 * Ghost or Breakable trigger contact deals damage, spawns a hit particle and plays a sound without
 * stopping the axe.
 */
using UnityEngine;

public class AxeController : BaseWeaponController {
	private Rigidbody2D body;
	private PlayerManager player;
	
	public float angle;//滑翔角度
	public GameObject hitEffect;//傷害特效
	
	public AudioClip attackStartSound;//攻擊音效
	public AudioClip attackHitSound;//傷害音效
		
	void Awake () {
		body = GetComponent<Rigidbody2D>();
	}

	void OnSpawned() {
		player = PlayerManager.Instance;
		body.velocity = new Vector2(0,0);
		if (player.transform.localScale.x < 0.0f) {
			this.speed = -this.speed;
			Vector3 ls = this.transform.localScale;
			ls.x *= -1.0f;
			this.transform.localScale = ls;
		}
		AudioManager.Instance.PlayAttack(attackStartSound);

		// Rotates the right vector by angle, mirrored by the sign of speed; with angle 30 and
		// speed -10 the direction is about (0.87, -0.5), so the force becomes (-8.7, 5), up and to
		// the left.
		Vector3 force = Quaternion.AngleAxis(angle * Mathf.Sign(speed), Vector3.forward) * Vector3.right;
		body.AddTorque(-speed);
		body.AddForce(force * speed);
		PathologicalGames.PoolManager.Pools["Items"].Despawn(this.transform, 4.0f);
	}
	
	void OnDespawned() {
		// Restores positive speed and x scale 1 so the next spawn's flip starts from a known
		// state; without it a second left-facing spawn would turn speed back to positive.
		speed = Mathf.Abs(speed);
		Vector3 ls = this.transform.localScale;
		ls.x = 1.0f;
		this.transform.localScale = ls;
	}
	
	void OnTriggerEnter2D(Collider2D other) {	
		if (other.tag == "Enemy") { //碰到Enemy
			other.GetComponent<EnemyManager>().giveDamage(damage, damageType);
			PathologicalGames.PoolManager.Pools["Particles"].Spawn(hitEffect, this.transform.position, this.transform.rotation);
			AudioManager.Instance.PlayWeaponHit(attackHitSound);
		}
		
		if (other.tag == "Breakable")  { //碰到Breakable物件
			other.GetComponent<BreakableManager>().giveDamage(damage, damageType);
			PathologicalGames.PoolManager.Pools["Particles"].Spawn(hitEffect, this.transform.position, this.transform.rotation);
			AudioManager.Instance.PlayWeaponHit(attackHitSound);
		}
		
		if (other.tag == "Ghost") { //碰到幽靈敵人
			other.GetComponent<EnemyManager>().giveDamage(damage, damageType);
			PathologicalGames.PoolManager.Pools["Particles"].Spawn(hitEffect, this.transform.position, this.transform.rotation);
			AudioManager.Instance.PlayWeaponHit(attackHitSound);
		}
	}
}
