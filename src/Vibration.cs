/*
 * Makes the device vibrate once through Unity's Handheld.Vibrate.
 */
using UnityEngine;

public class Vibration
{
	public static void Vibrate(long millisecondi)
	{
		Handheld.Vibrate();
	}
}
