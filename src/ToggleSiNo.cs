using UnityEngine;

/// <summary>
/// A yes/no switch of the settings window.
/// </summary>
[System.Serializable]
public class ToggleSiNo : MonoBehaviour
{
	public bool valore;
	public bool interattivo = true;

	public bool getValue()
	{
		return valore;
	}

	public void setValue(bool valore_)
	{
		valore = valore_;
	}

	public void setInteractable(bool interattivo_)
	{
		interattivo = interattivo_;
	}
}
