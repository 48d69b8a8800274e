/*
 * Turns the device accelerometer into steering for the player car on Android and Windows Phone.
 * Each frame the raw reading is smoothed, shown on optional debug objects, and its x component
 * sets the steering.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class InputAccelerometro : MonoBehaviour {

	public float AccelerometerUpdateInterval = 0.01f;
    public float LowPassKernelWidthInSeconds = 0.001f;
    public Vector3 lowPassValue = Vector3.zero;
    public Vector3 lowPassValuePrev = Vector3.zero;
    public Quaternion referanceRotation = Quaternion.identity;

    public virtual Vector3 lowpass () {
        // Moves 20% of the way toward the new reading each frame, so a jump from 0 to 1 gives 0.2
        // on the first frame.
        lowPassValue = Vector3.Lerp(lowPassValue, Input.acceleration, 0.2f);
        return lowPassValue;
    }

    public virtual void Update() {
        if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.WP8Player) {
        	return;
        }
        lowpass();
        if (GameObject.Find("Gravita")) {
        	GameObject.Find("Gravita").GetComponent<TextMesh>().text = lowPassValue.ToString();
        }
        if (GameObject.Find("arrow")) {
        	GameObject.Find("arrow").transform.rotation =  Quaternion.AngleAxis(-lowPassValue.x * 90, Vector3.forward);
        }
        Auto auto = GameObject.FindGameObjectWithTag("Player").GetComponent<Auto>();
        // With a modifier of 1, a smoothed tilt of 0.5 steers 45 degrees.
        auto.setSterzata(Global.modificatoreAccelerometro * lowPassValue.x * 90f);
    }

    public virtual Quaternion ConvertRotation(Quaternion q)
    {
        // Returns the quaternion with its z and w signs flipped.
        return new Quaternion (q.x, q.y, -q.z, -q.w); 
    }

}
