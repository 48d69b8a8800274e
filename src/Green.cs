/*
 * Colours the attached renderer's material green when the object starts.
 */
using UnityEngine;

[System.Serializable]
public class Green : MonoBehaviour
{
	public void Start()
	{
		transform.renderer.material.color = Color.green;
	}
}
