/// <summary>
/// A track's information: whether it has slopes, and its reference times for each split at each
/// difficulty.
/// </summary>
[System.Serializable]
public class Pista
{
	// The split names of the checkpoints and of the HUD are the same three splits.
	public enum TipoTempo { prima, seconda, quarta, T1 = prima, T2 = seconda, GIRO = quarta }

	public enum Difficolta { facile, medio, difficile }

	public bool is3d;

	// tempi di riferimento [difficolta][tipoTempo] in secondi
	public float[][] tempi = new float[][] {
		new float[] { 26f, 52f, 76f },
		new float[] { 24f, 48f, 70f },
		new float[] { 22f, 44f, 64f }
	};

	public float getTempoByType(TipoTempo tipoTempo, Difficolta difficolta)
	{
		return tempi[(int)difficolta][(int)tipoTempo];
	}

	public static string getTipoTempoDescrByEnum(TipoTempo tipoTempo)
	{
		return tipoTempo == TipoTempo.prima ? "T1" : tipoTempo == TipoTempo.seconda ? "T2" : "Giro";
	}
}
