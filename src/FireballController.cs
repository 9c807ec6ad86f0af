/*
 * Pooled fireball that Update drives horizontally at speed, keeping the body's own vertical
 * velocity, until isHit is set. Each spawn faces it the player's way and despawns it after 3 s.
 * Hitting an Enemy, Ghost or Level collider stops it, sets isHit, plays the "hit" animation and
 * despawns it after 0.6 s. A Breakable collider is damaged with a particle while the fireball
 * flies on, and a FireGemSwitch fires its ActionTrigger. Each despawn resets the speed sign, x
 * scale and isHit for reuse.
 */
using UnityEngine;

public class FireballController : BaseWeaponController {
	private Rigidbody2D body;
	private Animator anim;
	private PlayerManager player;
	public GameObject hitEffect; //爆炸特效
	
	public AudioClip attackStartSound;//攻擊音效
	public AudioClip attackHitSound;//傷害音效
	
	private bool isHit = false; //標記是否打中
	
	void Awake () {
		body = GetComponent<Rigidbody2D>();
		anim = GetComponent<Animator>();
		player = FindObjectOfType<PlayerManager>();
	}
	
	void Update() {
		// Without this guard the next frame would overwrite the zero velocity set on a hit, and
		// the fireball would keep moving.
		if(!isHit)
		{
			body.velocity = new Vector2(speed, body.velocity.y);	
		}
	}
	
	void OnSpawned()
	{
		if (player.transform.localScale.x < 0.0f) {
			this.speed = -this.speed;
			Vector3 ls = this.transform.localScale;
			ls.x *= -1.0f;
			this.transform.localScale = ls;
		}
		
		AudioManager.Instance.PlayAttack(attackStartSound);
		PathologicalGames.PoolManager.Pools["Items"].Despawn(this.transform, 3.0f);
	}
	
	void OnDespawned() {
		speed = Mathf.Abs(speed);
		Vector3 ls = this.transform.localScale;
		ls.x = 1.0f;
		this.transform.localScale = ls;
		isHit = false; //標記是否打中
	}
	
	void OnTriggerEnter2D(Collider2D other) {	
		if (other.tag == "Enemy") { //碰到Enemy
			isHit  = true;
			body.velocity = new Vector2(0,0);
			anim.SetTrigger("hit");
			
			PathologicalGames.PoolManager.Pools["Items"].Despawn(this.transform, 0.6f);
		}
		
		if (other.tag == "Breakable")  { //碰到Breakable物件
			other.GetComponent<BreakableManager>().giveDamage(damage, damageType);
			PathologicalGames.PoolManager.Pools["Particles"].Spawn(hitEffect, this.transform.position, this.transform.rotation);
		}
		
		if (other.tag == "Ghost") { //碰到幽靈敵人
			isHit  = true;
			body.velocity = new Vector2(0,0);
			anim.SetTrigger("hit");
			
			PathologicalGames.PoolManager.Pools["Items"].Despawn(this.transform, 0.6f);
		}
		
		if (other.tag == "Level")  { //碰到磚塊
			isHit  = true;
			body.velocity = new Vector2(0,0);
			anim.SetTrigger("hit");
			AudioManager.Instance.PlayWeaponHit(attackHitSound);
			PathologicalGames.PoolManager.Pools["Items"].Despawn(this.transform, 0.6f);
		}
		
		if (other.tag == "FireGemSwitch")  { //碰到火焰按鈕
			ActionTrigger actionTrigger = other.GetComponent<ActionTrigger>();
			// Checks that the component exists before firing it.
			if (actionTrigger)
				actionTrigger.FireTrigger();
		}
	}
}
