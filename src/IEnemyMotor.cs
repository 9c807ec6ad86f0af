/// <summary>
/// The movement half of an enemy; EnemyManager asks it about blocking and death, DetectPlayer wakes it.
/// </summary>
public interface IEnemyMotor {
	void PlayerFound();
	bool BlockCheck();
	void IsKilled();
}
