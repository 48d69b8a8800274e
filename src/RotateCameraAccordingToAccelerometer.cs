/*
 * Rolls this object about its local z axis from the filtered sideways accelerometer reading, or
 * holds that roll at zero when tilting is off or no input was found. Start looks the input up by
 * name once, and OnDisable zeroes the roll so the object is not left tilted.
 */
using UnityEngine;
[System.Serializable]
public class RotateCameraAccordingToAccelerometer : MonoBehaviour
{
	public InputAccelerometro inputAccelerometro;
	public bool rotateOnInclination;
	public virtual void Start ()
	{
		if (GameObject.Find ("InputAccelerometro")) {
			inputAccelerometro = (InputAccelerometro)GameObject.Find ("InputAccelerometro").GetComponent (typeof(InputAccelerometro));
		}
	}

	public virtual void Update ()
	{
		if (rotateOnInclination && inputAccelerometro) {
			// The x reading is scaled to degrees and negated, so a reading of 0.5 gives a roll of
			// -45.
			var angle = -inputAccelerometro.lowPassValue.x * 90;
			var rot = transform.localRotation;
			var rotEula = rot.eulerAngles;
			rotEula.z = angle;
			rot.eulerAngles = rotEula;
			transform.localRotation = rot;
		} else {
			var rot = transform.localRotation;
			var rotEula = rot.eulerAngles;
			rotEula.z = 0;
			rot.eulerAngles = rotEula;
			transform.localRotation = rot;
		}
	}

	public virtual void OnDisable ()
	{

		var rot = transform.localRotation;
		var rotEula = rot.eulerAngles;
		rotEula.z = 0;
		rot.eulerAngles = rotEula;
		transform.localRotation = rot;
	}
}
