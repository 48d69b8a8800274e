/*
 * Places a camera behind a target each late frame. It eases its yaw and height toward the
 * target's, sets itself the inherited distance back along the eased yaw, and looks at the target.
 * It can then replace its roll with one taken from the accelerometer, found by name once in Start.
 */
using UnityEngine;
[System.Serializable]
[AddComponentMenu("Camera-Control/Smooth Follow")]
public class SmoothFollowMine : SmoothFollow
{
	public bool rotateOnInclination;
	public InputAccelerometro inputAccelerometro;
	public virtual void Start ()
	{
		if (GameObject.Find ("InputAccelerometro")) {
			inputAccelerometro = (InputAccelerometro)GameObject.Find ("InputAccelerometro").GetComponent (typeof(InputAccelerometro));
		}
	}

	public override void LateUpdate ()
	{
		if (!target) {
			return;
		}
		var wantedRotationAngle = target.eulerAngles.y;
		var wantedHeight = target.position.y + height;
		var currentRotationAngle = transform.eulerAngles.y;
		var currentHeight = transform.position.y;
		// Damping times frame time is the blend factor: with rotationDamping 3 and a 0.02 second
		// frame, the yaw closes 6% of the remaining gap.
		currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
		currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);
		var currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);
		transform.position = target.position;
		transform.position = transform.position - currentRotation * Vector3.forward * distance;
		transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);
		transform.LookAt (target, target.up);
		// This runs after LookAt, so the accelerometer roll replaces the roll that LookAt set from
		// the target's up axis.
		if (rotateOnInclination && inputAccelerometro) {
			var angle = -inputAccelerometro.lowPassValue.x * 90;
			var rotaux = transform.eulerAngles;
			rotaux.z = angle;
			transform.eulerAngles = rotaux;
		}
	}
}
