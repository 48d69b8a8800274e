using UnityEngine;

[System.Serializable]
public class Utility
{
	/// <summary>
	/// Minutes, seconds and thousandths: 83.4567 gives "1:23.457".
	/// </summary>
	public static string FormatSeconds(float secondi)
	{
		int millesimi = Mathf.RoundToInt(secondi * 1000);
		return (millesimi / 60000) + ":" + string.Format("{0:00}.{1:000}", millesimi / 1000 % 60, millesimi % 1000);
	}

	/// <summary>
	/// Brings an angle into -180..180, so 270 gives -90.
	/// </summary>
	public static float aggiustaAngolo(float angolo)
	{
		angolo = angolo % 360;
		if (angolo > 180) angolo -= 360;
		if (angolo < -180) angolo += 360;
		return angolo;
	}

	/// <summary>
	/// Reflects an angle of -180..180 into -90..90 around the side axis, so 120 gives 60 and -150
	/// gives -30.
	/// </summary>
	public static float aggiustaAngoloRiflettiMeno90A90(float angolo)
	{
		if (angolo > 90) return 180 - angolo;
		if (angolo < -90) return -180 - angolo;
		return angolo;
	}

	public static int limitaA01(int valore)
	{
		return valore < 0 ? 0 : valore > 1 ? 1 : valore;
	}

	public static float rnd(float min, float max)
	{
		return Random.Range(min, max);
	}

	/// <summary>
	/// Sets the texture of every material named materialName in the hierarchy under oggetto.
	/// </summary>
	public static void changeMaterialTextureByName(Transform oggetto, string materialName, Texture texture)
	{
		foreach (Renderer renderer in oggetto.gameObject.GetComponentsInChildren<Renderer>(true))
			foreach (Material materiale in renderer.materials)
				if (materiale.name.StartsWith(materialName)) materiale.mainTexture = texture;
	}

	public static void changeLayersRecursively(Transform oggetto, string layerName)
	{
		oggetto.gameObject.layer = LayerMask.NameToLayer(layerName);
		for (int i = 0; i < oggetto.childCount; i++) changeLayersRecursively(oggetto.GetChild(i), layerName);
	}

	/// <summary>
	/// The track or ground under a position, by a ray cast down from above it onto the layers of
	/// layerMask.
	/// </summary>
	public static RaycastHit getPistaTerrenoPosition(Vector3 posizione, int layerMask)
	{
		RaycastHit hit;
		Physics.Raycast(posizione + Vector3.up * 100, Vector3.down, out hit, 200, layerMask);
		return hit;
	}

	public static bool checkIfInsidePista(Vector3 posizione, int layerMask)
	{
		RaycastHit hit;
		return Physics.Raycast(posizione + Vector3.up * 100, Vector3.down, out hit, 200, layerMask);
	}
}
