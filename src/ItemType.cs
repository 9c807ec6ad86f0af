/// <summary>
/// Names four kinds of item; as the first member, Gem is 0.
/// </summary>
public enum ItemType {
	Gem,
	HealthPotion,
	ManaPotion,
	Weapon
}
