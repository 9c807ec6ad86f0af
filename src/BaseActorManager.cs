/*
 * Holds the health, mana and weapon state that actors share, along with the common rules for
 * collecting, cycling and firing weapons and for taking damage. Here die only marks the actor
 * dead; subclasses can override spawnWeapon, TakeDamage and die.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

public class BaseActorManager : MonoBehaviour
{
		public int currentHealth;
		public int maxHealth;
		public int currentMana;
		public int maxMana;
		public bool isDead;
		public BaseWeaponController currentWeapon;
		public List<BaseWeaponController> availableWeapons = new List<BaseWeaponController> ();

		/// <summary>
		/// Add new weapons to the currently availabe set of weapons
		/// </summary>
		/// <param name="weaponDrop">Weapon drop.</param>
		public void CollectWeapon (WeaponDrop weaponDrop)
		{
				// A weapon that is already owned is not added again, but the drop is still
				// consumed below.
				if (availableWeapons != null && !availableWeapons.Contains(weaponDrop.weapon)) {
						availableWeapons.Add (weaponDrop.weapon);
				}

				if (currentWeapon == null) {
						currentWeapon = weaponDrop.weapon;
				}

				GUIManager.Instance.updateWeapon(currentWeapon.uiSprite);


				AudioManager.Instance.PlayItemCollected(weaponDrop.pickupSound);

				PoolManager.Pools ["Particles"].Spawn (weaponDrop.effect, weaponDrop.transform.position, weaponDrop.transform.rotation);
				PoolManager.Pools ["Items"].Despawn (weaponDrop.transform);
		}

		/// <summary>
		/// Change the current weapon to the next of the avaialble weapons list
		/// </summary>
		public void ChangeSpell ()
		{

				if (availableWeapons.Count > 1) {
						// IndexOf gives -1 when the current weapon is not in the list, so index +
						// 1 selects the first weapon. With three weapons, index 2 wraps to 0.
						var index = availableWeapons.IndexOf(currentWeapon);
						if(index == availableWeapons.Count - 1){
								currentWeapon = availableWeapons [0];
						}
						else{
								currentWeapon = availableWeapons [index + 1];
						}

						GUIManager.Instance.updateWeapon(currentWeapon.uiSprite);
				}		
		}

		protected virtual void spawnWeapon ()
		{
				Debug.Log("SpawnWeapon: "+currentWeapon);
				if (currentWeapon) {
						Debug.Log("Weapon Mana Cost:" + currentWeapon.manaCost);
						// The weapon is spawned only if GUIManager reports that the mana was
						// spent.
						if (GUIManager.Instance.UseMana (currentWeapon.manaCost)) {
								PoolManager.Pools ["Particles"].Spawn (currentWeapon.transform, transform.position, Quaternion.identity);
						}
				}
		}

		public virtual void TakeDamage (BaseWeaponController weapon)
		{              
				// Health is clamped to 0..maxHealth. Health 2 hit for 5 becomes 0 and dies; a
				// negative damage heals, up to maxHealth.
				currentHealth = Mathf.Clamp (currentHealth - weapon.damage, 0, maxHealth);
				if (currentHealth == 0) {
						die ();
				}
		}

		protected virtual void die ()
		{
				isDead = true;
		}
}
