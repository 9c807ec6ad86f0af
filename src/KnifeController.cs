/*
 * Knife created by Instantiate and removed by Destroy rather than pooled: Awake faces it the
 * player's way and plays the attack sound, and Update drives its horizontal speed each frame. Any
 * trigger contact, on entry or while overlapping, damages Enemy or Ghost colliders, then spawns
 * the hit effect, plays the hit sound and destroys the knife.
 */
using UnityEngine;

public class KnifeController : MonoBehaviour {
	private Rigidbody2D body;
	private PlayerManager player;
	
	public float speed = 0;
	public int damage = 0;
	public BaseWeaponController.DamageType type;
	
	public GameObject hitEffect;
	public AudioClip attackStartSound;
	public AudioClip attackHitSound;
	// Use this for initialization
	void Awake () {
		body = GetComponent<Rigidbody2D>();
		player = FindObjectOfType<PlayerManager>();
		
		if (player.transform.localScale.x < 0.0f) {
			this.speed = -this.speed;
			Vector3 ls = this.transform.localScale;
			ls.x *= -1.0f;
			this.transform.localScale = ls;
		}
		AudioManager.Instance.PlayAttack(attackStartSound);
	}
	
	void Update()
	{
		body.velocity = new Vector2(speed, body.velocity.y);
		Destroy(this.gameObject, 3.0f);
	}
	
	void OnTriggerStay2D(Collider2D other) {
		if (other.tag == "Enemy") { //碰到Enemy
			other.GetComponent<EnemyManager>().giveDamage(damage, type);
		}
		
		if (other.tag == "Ghost") { //碰到幽靈敵人
			other.GetComponent<EnemyManager>().giveDamage(damage, type);
		}
		
		// Runs whatever the collider's tag, so contact with any trigger collider ends the knife,
		// not only contact with enemies.
		Instantiate(hitEffect, this.transform.position, this.transform.rotation);
		AudioManager.Instance.PlayWeaponHit(attackHitSound);
		Destroy(this.gameObject);
	}
	
	void OnTriggerEnter2D(Collider2D other) {
	
		if (other.tag == "Enemy") { //碰到Enemy
			other.GetComponent<EnemyManager>().giveDamage(damage, type);
		}
		
		if (other.tag == "Ghost") { //碰到幽靈敵人
			other.GetComponent<EnemyManager>().giveDamage(damage, type);
		}
		
		Instantiate(hitEffect, this.transform.position, this.transform.rotation);
		AudioManager.Instance.PlayWeaponHit(attackHitSound);
		Destroy(this.gameObject);
	}
}
