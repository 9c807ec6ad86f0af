/*
 * Eases this camera's x and y toward the target after each frame's movement, keeping its own z
 * depth.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {
    public Transform target;
    public float damping = 10.0f;

    void LateUpdate() {
        Vector3 newPos = new Vector3(target.position.x, target.position.y, transform.position.z);
        transform.position = Vector3.Lerp(transform.position, newPos, (Time.deltaTime * damping));
    }
}
