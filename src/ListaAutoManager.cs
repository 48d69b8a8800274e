using UnityEngine;

/// <summary>
/// The cars of the race, filled by SettingsManager at the race's start.
/// </summary>
[System.Serializable]
public class ListaAutoManager : MonoBehaviour
{
	public GameObject[] lista = new GameObject[0];
}
