using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message shown over the race for some seconds, in a box of the given share of the screen.
/// </summary>
[System.Serializable]
public class MessaggioOnScreen : MonoBehaviour
{
	[System.NonSerialized]
	public static MessaggioOnScreen istanza;
	public Text testo;
	public float orarioFine;

	public void Awake()
	{
		istanza = this;
	}

	public static void visualizzaDialog(string messaggio, float durata, float larghezzaPercento, float altezzaPercento)
	{
		istanza.testo.text = messaggio;
		((RectTransform)istanza.testo.transform).sizeDelta = new Vector2(Screen.width * larghezzaPercento / 100, Screen.height * altezzaPercento / 100);
		istanza.orarioFine = Time.time + durata;
	}

	public void Update()
	{
		if (testo.text != string.Empty && Time.time >= orarioFine) testo.text = string.Empty;
	}
}
