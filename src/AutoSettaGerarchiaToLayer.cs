/*
 * On start, moves this object's hierarchy to layerName. It reads the tag of the ancestor
 * nProfonditaTagPlayer levels up, using 1 when the value is left at 0, and skips the change when
 * that tag is Player unless setToPlayerToo is set.
 */
using UnityEngine;

[System.Serializable]
public class AutoSettaGerarchiaToLayer : MonoBehaviour
{
	public string layerName;
	public bool setToPlayerToo;
	public int nProfonditaTagPlayer;
	public void Start()
	{
		if (nProfonditaTagPlayer == 0)
			nProfonditaTagPlayer = 1;
		string tagPlayer = null;
		var trans = transform;
		try
		{
			// Walking past the root leaves trans null and the next access throws; the error is
			// logged, tagPlayer stays null and the layer change still runs.
			for (var i = 1; i <= nProfonditaTagPlayer; i++)
			{
				trans = trans.parent;
				if (i == nProfonditaTagPlayer)
					tagPlayer = trans.tag;
			}
		}
		catch (System.Exception e)
		{
			Debug.LogError("FormulaAngel-Error " + e.TargetSite + " : " + e.Message + " in AutoSettaGerarchiaToLayer.Start_1  " + e.StackTrace, this);
		}
		
		try
		{
			if (!string.IsNullOrEmpty(layerName))
			{
				if (setToPlayerToo || (!setToPlayerToo && tagPlayer != "Player"))
					Utility.changeLayersRecursively(transform, layerName);
			}
		}
		catch (System.Exception e)
		{
			Debug.LogError("FormulaAngel-Error " + e.TargetSite + " : " + e.Message + " in AutoSettaGerarchiaToLayer.Start_2  " + e.StackTrace, this);
		}
	}
}
