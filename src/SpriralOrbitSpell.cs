using UnityEngine;

public class SpriralOrbitSpell : MonoBehaviour {
	public GameObject[] orbitals;
	public bool spinLeft = true;
	public float rotationSpeed = 45.0f;
	
	private float currentDegree = 0.0f;
	
	// Update is called once per frame
	void Update () {
		// Orbitals circle because this parent turns around z at rotationSpeed degrees per second,
		// counter-clockwise (left) when spinLeft is set, else clockwise.
		transform.Rotate(0.0f, 0.0f, (spinLeft ? rotationSpeed : -rotationSpeed)*	Time.deltaTime);

		foreach (GameObject o in orbitals)
		{
			// keep sword always pointing forward
			o.transform.rotation = Quaternion.identity;
		}
	}
}
