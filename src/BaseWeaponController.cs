using UnityEngine;

public class BaseWeaponController : MonoBehaviour {
	public Sprite uiSprite; //道具的圖片
	/// <summary>
	/// Weapons that follow the player's facing flip the sign of this on spawn.
	/// </summary>
	public float speed = 0;//道具的移動速度
	public int damage = 0;//道具的威力
	public enum DamageType {Melee, Ranged, Magic}; //攻擊類型
	public DamageType damageType; //攻擊類型
	public int manaCost = 20; //魔法攻擊消耗魔力值
}
