using UnityEngine;

/// <summary>
/// Collects the AI's gates (the children of the scene's P_IA object, in order) for every car.
/// </summary>
[System.Serializable]
public class MapConfigurator : MonoBehaviour
{
	[System.NonSerialized]
	public static Transform[] P_IA;

	public void Awake()
	{
		Transform contenitore = GameObject.Find("P_IA").transform;
		P_IA = new Transform[contenitore.childCount];
		for (int i = 0; i < contenitore.childCount; i++) P_IA[i] = contenitore.GetChild(i);
	}
}
