using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's texts by key, from the texts file Resources/Lingua/testi.txt ("[chiave]=testo" lines).
/// </summary>
public class LinguaManager
{
	[System.NonSerialized]
	public static Dictionary<string, string> testi;

	/// <summary>
	/// Returns null for a key that the file does not hold.
	/// </summary>
	public static string recuperaTesto(string chiave)
	{
		if (testi == null)
		{
			testi = new Dictionary<string, string>();
			foreach (string riga in (Resources.Load("Lingua/testi") as TextAsset).text.Split('\n'))
			{
				int uguale = riga.IndexOf('=');
				if (uguale > 0) testi[riga.Substring(0, uguale).Trim()] = riga.Substring(uguale + 1).Trim();
			}
		}
		string testo;
		return testi.TryGetValue(chiave, out testo) ? testo : null;
	}
}
