using UnityEngine;

/// <summary>
/// The race's choices, made by the menu, and the race's shared state. The defaults are those of a
/// race started straight from the race scene.
/// </summary>
[System.Serializable]
public class Global
{
	// scelte del menu
	public static bool isGara = true;
	public static int nAutoSinglePlayer = 10;
	public static int nGiri = 3;
	public static bool piove = false;
	public static bool arcade = false;
	public static int pistaScelta = 0;
	public static Pista pistaInfo = new Pista();
	public static float difficoltaScelta = 1.0f;
	public static Pista.Difficolta difficoltaSceltaConEnum = Pista.Difficolta.medio;
	public static bool multiplayerEnabled = false;
	public static bool lanciandoMultiplayer = false;
	public static bool bypassaSemaforo = false;
	public static bool postGara = false;
	public static float modificatoreAccelerometro = 1.0f;

	// stato della gara
	public static GameObject autoPlayer;
	public static bool semaforoEnabled = false;
	public static bool semaforoVerde = false;
	public static float orarioSemaforoVerde;

	// prestazioni
	public static float ratioAttesaPrestazioni = 1;
	public static float ratioAttesaRaycastPosizionamento = 1;
	public static int riduttoreNumeroAutoDaControllare = 1;

	// telecamere: distanza, altezza, campo visivo; posizione e rotazione quando la telecamera e' figlia dell'auto
	public static float[] cameraDefault = new float[] { 6, 2, 60 };
	public static Vector3 cameraDefaultPosition = new Vector3(0, 2, -6);
	public static Vector3 cameraDefaultEulerRotation = new Vector3(10, 0, 0);
	public static float[] cameraCar = new float[] { 3, 1.2f, 70 };
	public static Vector3 cameraCarPosition = new Vector3(0, 1.2f, -3);
	public static Vector3 cameraCarEulerRotation = new Vector3(5, 0, 0);
	public static float[] cameraPrimaPersona = new float[] { 0.1f, 0.6f, 80 };
	public static Vector3 cameraPrimaPersonaPosition = new Vector3(0, 0.6f, 0.1f);
	public static Vector3 cameraPrimaPersonaEulerRotation = new Vector3(0, 0, 0);
	public static Vector3 telecameraPosition;
}
