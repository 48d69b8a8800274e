/*
 * Forwards touch input from on-screen pedal buttons to the Auto component on the object tagged
 * "Player", turning its accelera and frena flags on and off. A press sets one pedal, a release
 * clears both, and a moving touch hit-tests under the finger to switch pedals by object name.
 */
using System;
using UnityEngine;
using TouchScript.Gestures;
using TouchScript;
using TouchScript.Hit;

[Serializable]
public class AcceleratoreFrenoTouchManager : MonoBehaviour
{
	/// <summary>
	/// Chooses the pedal OnPress engages: true calls accelera, false calls frena.
	/// </summary>
	public bool isAcceleratore = false;

	public void OnPress(Gesture sender)
	{
		if (isAcceleratore)
			((Auto)GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(Auto))).accelera(true);
		else
			((Auto)GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(Auto))).frena(true);
	}

	/// <summary>
	/// Clears both flags, whichever pedal was pressed.
	/// </summary>
	public void OnRelease(Gesture sender)
	{
		((Auto)GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(Auto))).accelera(false);
		((Auto)GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(Auto))).frena(false);
	}

	public void OnTouchMoved(ITouch touch)
	{
		ITouchHit hit;
		TouchManager.Instance.GetHitTarget(touch.Position, out hit);
		// A finger sliding off every hit object stops both pedals.
		if (hit == null || !hit.Transform)
		{
			((Auto)GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(Auto))).accelera(false);
			((Auto)GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(Auto))).frena(false);
		}
		if (hit != null && hit.Transform)
		{
			// Names must match exactly, so a hit on any other object leaves both flags unchanged.
			if (hit.Transform.name == "acceleratore")
			{
				((Auto)GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(Auto))).accelera(true);
				((Auto)GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(Auto))).frena(false);
			}
			if (hit.Transform.name == "freno")
			{
				((Auto)GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(Auto))).accelera(false);
				((Auto)GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(Auto))).frena(true);
			}
		}
	}
}
