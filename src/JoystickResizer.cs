/*
 * Sizes and places the object from the screen width when it wakes: a width of 1800 gives scale
 * 0.09, y scale 0.153, and x and y position 0.1.
 */
using System;
using UnityEngine;

[System.Serializable]
public class JoystickResizer : MonoBehaviour {

	public virtual void Awake() {
		float screenWidth = 0.1f * Screen.width;
		Debug.Log(screenWidth);
		transform.localScale = Vector3.one * screenWidth / 2000;
		Vector3 scale = transform.localScale;
		scale.y *= 1.7f;
		transform.localScale = scale;

		Vector3 pos = transform.position;
		pos.x = screenWidth / 1800;
		transform.position = pos;

		Vector3 pos2 = transform.position;
		pos2.y = screenWidth / 1800;
		transform.position = pos2;
	}

}
