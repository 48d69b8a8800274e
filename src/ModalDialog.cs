/*
 * Keeps one yes/no window, reached through the static istanza that Awake sets. visualizzaDialog
 * fills the text and callbacks and opens it, and either button closes it before running its own
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;

public delegate void ConfirmCallback();

/// <summary>
/// The yes/no question window; its buttons call premiSi and premiNo.
/// </summary>
[System.Serializable]
public class ModalDialog : MonoBehaviour
{
	[System.NonSerialized]
	public static bool aperta;
	[System.NonSerialized]
	public static ModalDialog istanza;
	public GameObject finestra;
	public Text testo;
	public ConfirmCallback callbackSi;
	public ConfirmCallback callbackNo;

	public void Awake()
	{
		istanza = this;
		aperta = false;
	}

	public static void visualizzaDialog(string messaggio, ConfirmCallback si, ConfirmCallback no)
	{
		istanza.testo.text = messaggio;
		istanza.callbackSi = si;
		istanza.callbackNo = no;
		istanza.finestra.SetActive(true);
		aperta = true;
	}

	/// <summary>
	/// Closing first lets a callback open a new dialog without it being hidden again.
	/// </summary>
	public void premiSi()
	{
		chiudi();
		if (callbackSi != null) callbackSi();
	}

	public void premiNo()
	{
		chiudi();
		if (callbackNo != null) callbackNo();
	}

	public void chiudi()
	{
		finestra.SetActive(false);
		aperta = false;
	}
}
