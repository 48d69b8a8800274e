using UnityEngine;

public partial class ClassificaManager
{
	/// <summary>
	/// Called at each lap a car completes in a race. numeroGiro follows the leader's lap; once the
	/// leader has completed nGiri laps, every car finishes at its next crossing, in crossing order.
	/// </summary>
	public void aggiungiAutoAlTraguardo(int giro, GameObject auto)
	{
		if (giro > numeroGiro) numeroGiro = giro;
		if (numeroGiro <= Global.nGiri) return;
		if (classificaAlTraguardo == null || classificaAlTraguardo.Length != listaAutoManager.lista.Length)
			classificaAlTraguardo = new GameObject[listaAutoManager.lista.Length];
		classificaAlTraguardo[indiceClassificaAlTraguardo] = auto;
		indiceClassificaAlTraguardo++;
		(auto.GetComponent("Auto") as Auto).garaFinita = true;
		(auto.GetComponent("Auto") as Auto).posizioneFinale = indiceClassificaAlTraguardo;
	}

	/// <summary>
	/// Online: a car's finish time, or -1 when the race ends without one (a finish time already
	/// recorded stays); a car with a finish time has finished, and the player's race is then over.
	/// </summary>
	public void fineGaraMulti(float tempo, bool isPlayer, Auto auto)
	{
		if (tempo != -1) auto.tempoFineGara = tempo;
		if (isPlayer || tempo != -1) auto.garaFinita = true;
		updatePosizioneFineGaraMulti();
	}

	public void updatePosizioneFineGaraMulti()
	{
		classificaFineGaraMulti = listaAutoManager.lista.Clone() as GameObject[];
		System.Array.Sort(classificaFineGaraMulti, ComparisonMulti);
		for (var i = 0; i < classificaFineGaraMulti.Length; i++)
		{
			(classificaFineGaraMulti[i].GetComponent("Auto") as Auto).posizioneFinale = i + 1;
		}
	}
}
