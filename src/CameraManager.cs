/*
 * Makes the camera follow a target on x and y with smoothing, keeps it inside a rectangle and
 * leaves its z unchanged.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
		public Transform camTarget;
		public float smoothTime = 0.1f;
		public Vector2 minCameraPos;
		public Vector2 maxCameraPos;

		private Vector2 velocity;
		private float posX;
		private float posY;


		/// <summary>
		/// LateUpdate runs after the target has moved this frame.
		/// </summary>
		void LateUpdate ()
		{
				posX = Mathf.SmoothDamp (transform.position.x, camTarget.position.x, ref velocity.x, smoothTime);
				posY = Mathf.SmoothDamp (transform.position.y, camTarget.position.y, ref velocity.y, smoothTime);

				transform.position = new Vector3 (posX, posY, transform.position.z);

				// Clamping after smoothing stops the camera at the edges even when the target goes
				// past them.
				transform.position = new Vector3 (Mathf.Clamp (transform.position.x, minCameraPos.x, maxCameraPos.x), Mathf.Clamp (transform.position.y, minCameraPos.y, maxCameraPos.y),
		transform.position.z);
		}
}
