/*
 * Melee hitbox: each trigger entry logs a message, damages Enemy, Ghost or Breakable colliders by
 * damage of the set type, and opens Chest colliders; a collider matches at most one tag check.
 */
using UnityEngine;

public class SwordController : MonoBehaviour {
	public BaseWeaponController.DamageType type;
	public int damage = 1;
	
	void OnTriggerEnter2D(Collider2D other) {
		Debug.Log("Sword hit something.");
		if (other.tag == "Enemy") { //碰到Enemy
			Debug.Log("Sword hit Enemy");
			other.GetComponent<EnemyManager>().giveDamage(damage, type);
		}
		
		if (other.tag == "Breakable") { //碰到Breakable物件
			other.GetComponent<BreakableManager>().giveDamage(damage, type);
		}
		
		if (other.tag == "Ghost") { //碰到幽靈
			other.GetComponent<EnemyManager>().giveDamage(damage, type);
		}
		
		if (other.tag == "Chest") { //碰到寶箱
			other.GetComponent<ChestManager>().openChest();
		}
	}
}
