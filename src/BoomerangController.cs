using UnityEngine;

public class BoomerangController : MonoBehaviour {
	private Rigidbody2D body;
	private AudioManager audioManager;
	private MotorAxeArmor axeArmor;
	
	public float speed;
	public float angle;//滑翔角度
	public GameObject hitEffect;//傷害特效
	public int startSound; //砍中範圍
	public int hitSound;//砍中敵人
	public float lifeTime = 5.0f;//生命週期
	
	/// <summary>
	/// The launch happens in Awake, so it runs once for each instantiated boomerang.
	/// </summary>
	void Awake () {
		body = GetComponent<Rigidbody2D>();
		audioManager = FindObjectOfType<AudioManager>();
		axeArmor = FindObjectOfType<MotorAxeArmor>();
		
		body.velocity = new Vector2(0,0);
		// Unlike the other weapons, speed flips when the axe armor's x scale is positive.
		if (axeArmor.transform.localScale.x > 0.0f) {
			this.speed = -this.speed;
			Vector3 ls = this.transform.localScale;
			ls.x *= -1.0f;
			this.transform.localScale = ls;
		}
		
		Vector3 force = Quaternion.AngleAxis(angle * Mathf.Sign(speed), Vector3.forward) * Vector3.right;
		// Spin is twice the speed value.
		body.AddTorque(-speed*2.0f);
		body.AddForce(force * speed);
		// Removed after lifeTime seconds.
		Destroy(this.gameObject, lifeTime);
	}
}
