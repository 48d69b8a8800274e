/*
 * Picks car livery textures from seven named colour sets, falling back to Custom for any index
 * outside 0-6, and applies them to a car model's body meshes. Each set's texture comes from
 * Resources unless a PNG with the same name exists under persistentDataPath/CustomTextures.
 * SaveTexture, ResetTexture and isCustomized write, delete and test that file. Constructing a
 * ColoriAuto also fills the shared static texture slot for its index.
 */
using UnityEngine;

[System.Serializable]
public class ColoriAuto
{
	public Texture autoTexture;
	[System.NonSerialized]
	public static int nSetColori = 7;
	[System.NonSerialized]
	public static string[] arrayNomiSetColori = new string[]{"Ferrari", "Mercedes", "RedBull", "Williams", "McLaren", "Lotus", "Sauber" };
	[System.NonSerialized]
	public static string[] arrayNomiSetColori2 = new string[]{"Ferrrari", "Mercedess", "RedBulll", "Willliams", "McLarenn", "Lotuss", "Sauberr" };
	[System.NonSerialized]
	public static Texture[] arrayAutoTexture = new Texture[nSetColori];
	[System.NonSerialized]
	public static Texture autoTextureDefault;
	[System.NonSerialized]
	public static string nomeSetColoriDefault = "Custom";
	public object nome;
	public object nome2;
	[System.NonSerialized]
	public static string path = Application.persistentDataPath + "/CustomTextures/";
	public ColoriAuto() : this(0)
	{
	}
	public ColoriAuto(int index)
	{
		// Index 0-6 loads the named set into its arrayAutoTexture slot; anything else, such as -1
		// or 7, loads the Custom texture into autoTextureDefault.
		if (index < nSetColori && index >= 0)
		{
			arrayAutoTexture[index] = RetrieveTexture(Resources.Load("CarTextures/TextureAuto_" + ColoriAuto.arrayNomiSetColori[index]) as Texture2D, index);
			autoTexture = arrayAutoTexture[index];
			nome = ColoriAuto.arrayNomiSetColori[index];
			nome2 = ColoriAuto.arrayNomiSetColori2[index];
		}
		else
		{
			autoTextureDefault = RetrieveTexture(Resources.Load("CarTextures/TextureAuto_" + nomeSetColoriDefault) as Texture2D, index);
			autoTexture = autoTextureDefault;
			nome = nomeSetColoriDefault;
			nome2 = nomeSetColoriDefault;
		}
	}
	public static string getNameByIndex(int index)
	{
		// Returns the entry from the second name array, while getTextureNameByIndex returns the
		// name used for resources and files.
		return (index < nSetColori && index >= 0 ? ColoriAuto.arrayNomiSetColori2[index] : nomeSetColoriDefault);
	}
	public static string getTextureNameByIndex(int index)
	{
		return (index < nSetColori && index >= 0 ? ColoriAuto.arrayNomiSetColori[index] : nomeSetColoriDefault);
	}
	public static void setRandomAutoMaterialColor(GameObject auto)
	{
		// Random.Range with int bounds excludes the upper one, so the index is 0 to 6.
		setAutoMaterialColorByIndex(auto, UnityEngine.Random.Range(0, ColoriAuto.arrayNomiSetColori.Length));
	}
	public static void setAutoMaterialColorByIndex(GameObject auto, int index)
	{
		var colori = new ColoriAuto(index);
		ColoriAuto.setAutoMaterialColor(auto, colori);
	}
	public static void setAutoMaterialColor(GameObject auto, ColoriAuto colori)
	{
		Utility.changeMaterialTextureByName(auto.transform.Find("modello3d/f1/Scocca"), "TextureAuto_base", colori.autoTexture);
		Utility.changeMaterialTextureByName(auto.transform.Find("modello3d/f1/Scocca/Ali"), "TextureAuto_base", colori.autoTexture);
		// The f1_LP, f1_VLP and f1_VVLP variants are retextured only when present under modello3d.
		if (auto.transform.Find("modello3d/f1_LP"))
		{
			Utility.changeMaterialTextureByName(auto.transform.Find("modello3d/f1_LP/Scocca"), "TextureAuto_base", colori.autoTexture);
		}
		if (auto.transform.Find("modello3d/f1_VLP"))
		{
			Utility.changeMaterialTextureByName(auto.transform.Find("modello3d/f1_VLP/Scocca"), "TextureAuto_base", colori.autoTexture);
		}
		if (auto.transform.Find("modello3d/f1_VVLP"))
		{
			Utility.changeMaterialTextureByName(auto.transform.Find("modello3d/f1_VVLP/Scocca"), "TextureAuto_base", colori.autoTexture);
		}
	}
	/// <summary>
	/// Maps an index to a 4x4 grid of 16-pixel cells, filled left to right, with index 0 at y 48
	/// and each row of four 16 lower; index 5 gives x 16, y 32.
	/// </summary>
	public static Rect getRectByIndex(int index)
	{
		var value = new Rect();
		value.x = index % 4 * 16;
		value.y = (3 - Mathf.FloorToInt(index / 4)) * 16;
		value.width = 16;
		value.height = 16;
		return value;
	}
	public static void SaveTexture(Texture2D texture, int index)
	{
		// CreateDirectory does not fail when the folder exists, so saves can repeat. Because the
		// name comes from getTextureNameByIndex, any out-of-range index writes the Custom file.
		System.IO.Directory.CreateDirectory(ColoriAuto.path);
		System.IO.File.WriteAllBytes(ColoriAuto.path + "TextureAuto_" + ColoriAuto.getTextureNameByIndex(index) + ".png", texture.EncodeToPNG());
	}
	public static void ResetTexture(int index)
	{
		if (System.IO.File.Exists(ColoriAuto.path + "TextureAuto_" + ColoriAuto.getTextureNameByIndex(index) + ".png"))
		{
			System.IO.File.Delete(ColoriAuto.path + "TextureAuto_" + ColoriAuto.getTextureNameByIndex(index) + ".png");
		}
	}
	public static bool isCustomized(int index)
	{
		return System.IO.File.Exists(ColoriAuto.path + "TextureAuto_" + ColoriAuto.getTextureNameByIndex(index) + ".png");
	}
	/// <summary>
	/// Returns a new texture filled from the saved PNG when one exists, otherwise the resource
	/// texture itself; with a saved PNG the source must not be null because its size is read.
	/// </summary>
	public static Texture2D RetrieveTexture(Texture2D texture, int index)
	{
		if (System.IO.File.Exists(ColoriAuto.path + "TextureAuto_" + ColoriAuto.getTextureNameByIndex(index) + ".png"))
		{
			// LoadImage resizes the texture to the PNG's own dimensions, so the starting size is
			// only a placeholder.
			var newTexture = new Texture2D(texture.width, texture.height);
			newTexture.LoadImage(System.IO.File.ReadAllBytes(ColoriAuto.path + "TextureAuto_" + ColoriAuto.getTextureNameByIndex(index) + ".png"));
			return newTexture;
		}
		return texture;
	}
}
