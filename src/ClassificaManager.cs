/*
 * Keeps the race standings. Each physics step it copies the car list from the ListaAuto object,
 * sorts it by distance covered and writes 1-based positions into every Auto. Once the local player
 * has finished a multiplayer race, it also calls updatePosizioneFineGaraMulti. For qualifying it
 * generates a random table of lap times around a given lap and ranks a player's lap or split
 * against it. It also removes opponents who leave a multiplayer race.
 */
using UnityEngine;

[System.Serializable]
public partial class ClassificaManager : MonoBehaviour
{
	public ListaAutoManager listaAutoManager;
	public GameObject[] classifica;
	public GameObject[] classificaAlTraguardo;
	public int numeroGiro;
	public int indiceClassificaAlTraguardo;
	public float lunghezzaTracciato;
	public float[] listaTempiPerQualifiche;
	public float[] listaDifferenzeTempiPerQualifiche;
	public float tempoGiroPerQualifiche;
	public Pista pistaInfo;
	public GameObject[] classificaFineGaraMulti;
	public ClassificaManager()
	{
		numeroGiro = -2;
	}
	public void Start()
	{
		listaAutoManager = (ListaAutoManager)GameObject.Find("ListaAuto").GetComponent("ListaAutoManager");
	}
	public void FixedUpdate()
	{
		// Sorting a clone leaves listaAutoManager.lista in its own order; Comparison puts the
		// longest distance first, so index 0 gets position 1.
		classifica = listaAutoManager.lista.Clone() as GameObject[];
		System.Array.Sort(classifica, Comparison);
		for (var i = 0; i < classifica.Length; i++)
		{
			(classifica[i].GetComponent("Auto") as Auto).posizione = i + 1;
		}
		if (Global.multiplayerEnabled && Global.autoPlayer && (Global.autoPlayer.GetComponent("Auto") as Auto).garaFinita)
		{
			updatePosizioneFineGaraMulti();
		}
	}
	/// <summary>
	/// Only slots 0 to nAuto-2 are filled. The first time is tempoGiro plus a random offset between
	/// -0.5 and 0.5, and each later one adds 0.1 to 0.5. Example: tempoGiro 80, offset -0.2 and
	/// steps 0.3 and 0.4 give 79.8, 80.1, 80.5 with gaps -0.2, 0.1, 0.5. The last slot keeps its
	/// default 0.
	/// </summary>
	public void creaListaTempiPerQualifiche(float tempoGiro, int nAuto)
	{
		tempoGiroPerQualifiche = tempoGiro;
		listaTempiPerQualifiche = new float[nAuto];
		listaDifferenzeTempiPerQualifiche = new float[nAuto];
		var random = UnityEngine.Random.Range(-0.5f, 0.5f);
		var tempoAutoVeloce = tempoGiro + random;
		var tempoAuto = tempoAutoVeloce;
		for (var i = 0; i < nAuto - 1; i++)
		{
			listaDifferenzeTempiPerQualifiche[i] = tempoAuto - tempoGiro;
			listaTempiPerQualifiche[i] = tempoAuto;
			random = Random.Range(0.1f, 0.5f);
			tempoAuto += random;
		}
	}
	public void setPistaInfo(Pista pistaInfo_)
	{
		pistaInfo = pistaInfo_;
	}
	/// <summary>
	/// Adds the split's reference time for the chosen difficulty to the generated gap of the car at
	/// the given 1-based position; position 0 or beyond the array throws.
	/// </summary>
	public float getTempoIntertempoByPosizionePerQualifiche(int posizione, Pista.TipoTempo tipoTempo)
	{
		var tempoPistaSceltaUpdated = pistaInfo.getTempoByType(tipoTempo, Global.difficoltaSceltaConEnum);
		var tempo = tempoPistaSceltaUpdated + listaDifferenzeTempiPerQualifiche[posizione - 1];
		return tempo;
	}
	public float getTopIntertempoPerQualifiche(Pista.TipoTempo tipoTempo)
	{
		return this.getTempoIntertempoByPosizionePerQualifiche(1, tipoTempo);
	}
	/// <summary>
	/// Walks the generated gaps added to the reference split and stops at the first one slower than
	/// tempoIntertempo. The loop ends at Length-1, so the result is 1 to Length. Example: four
	/// cars, reference 30, gaps -0.2, 0.1, 0.5 and a split of 30.2 give position 3.
	/// </summary>
	public int getPosizioneIntertempoPerQualifiche(float tempoIntertempo, Pista.TipoTempo tipoTempo)
	{
		var tempoPistaSceltaUpdated = pistaInfo.getTempoByType(tipoTempo, Global.difficoltaSceltaConEnum);
		var i = 0;
		for (; i < listaTempiPerQualifiche.Length - 1; i++)
		{
			if (!(tempoPistaSceltaUpdated + listaDifferenzeTempiPerQualifiche[i] <= tempoIntertempo))
			{
				break;
			}
		}
		return i + 1;
	}

	/// <summary>
	/// Same ranking against the absolute generated lap times; with times 79.8, 80.1, 80.5 for four
	/// cars, a lap of 80.0 stops at 80.1 and returns 2.
	/// </summary>
	public int getPosizioneFineQualifiche(float tempoGiro)
	{
		var i = 0;
		for (; i < listaTempiPerQualifiche.Length - 1; i++)
		{
			if (!(listaTempiPerQualifiche[i] <= tempoGiro))
			{
				break;
			}
		}
		return i + 1;
	}
	public void preCheckpoint()
	{
	}
	public void postCheckpoint()
	{
	}
	/// <summary>
	/// Descending order on distanzaPistaPercorsa: -1 when x has covered more, 1 when less, 0 when
	/// equal.
	/// </summary>
	public int Comparison(GameObject x, GameObject y)
	{
		if ((x.GetComponent("Auto") as Auto).distanzaPistaPercorsa >= (y.GetComponent("Auto") as Auto).distanzaPistaPercorsa)
		{
			if ((x.GetComponent("Auto") as Auto).distanzaPistaPercorsa <= (y.GetComponent("Auto") as Auto).distanzaPistaPercorsa)
			{
				return 0;
			}
			else
			{
				return -1;
			}
			
		}
		else
		{
			return 1;
		}
	}
	/// <summary>
	/// Ascending order on time: tempoFineGara is used unless it is -1, in which case
	/// ultimoTempoMulti is compared, and the lower time sorts first.
	/// </summary>
	public int ComparisonMulti(GameObject x, GameObject y)
	{
		var tempoX = (x.GetComponent("Auto") as Auto).tempoFineGara;
		if (tempoX == -1)
		{
			tempoX = (x.GetComponent("Auto") as Auto).ultimoTempoMulti;
		}
		
		var tempoY = (y.GetComponent("Auto") as Auto).tempoFineGara;
		if (tempoY == -1)
		{
			tempoY = (y.GetComponent("Auto") as Auto).ultimoTempoMulti;
		}
		
		if (tempoX <= tempoY)
		{
			if (tempoX >= tempoY)
			{
				return 0;
			}
			else
			{
				return -1;
			}
			
		}
		else
		{
			return 1;
		}
	}
	/// <summary>
	/// Marks every listed car whose name matches an entry in autoDaRimuovere and whose race is not
	/// finished. It adds one line per car to a dialog, then destroys those cars and replaces the
	/// list with a shorter array. The participant is looked up by the name after its first four
	/// characters, so a shorter name throws.
	/// </summary>
	public void rimuoviAvversariMulti(GameObject[] autoDaRimuovere)
	{
		var testoEsito = string.Empty;
		var testoAbbandonaMulti = string.Empty;
		if (LinguaManager.recuperaTesto("[avversarioAbbandonaMulti]") != null)
		{
			testoAbbandonaMulti = LinguaManager.recuperaTesto("[avversarioAbbandonaMulti]");
		}
		
		var raceManager = RaceManager.getInstance();
		GooglePlayGames.BasicApi.Multiplayer.Participant participant = null;
		var removeList = new System.Collections.Generic.List<int>();
		for (var i = 0; i < listaAutoManager.lista.Length; i++)
		{
			var nomeAutoi = listaAutoManager.lista[i].name;
			foreach (var item in autoDaRimuovere)
			{
				if (item && item.name.Equals(nomeAutoi) && !(item.GetComponent("Auto") as Auto).garaFinita)
				{
					removeList.Add(i);
					participant = raceManager.GetParticipant(item.name.Substring(4));
					// Uses the player's display name when it is set and otherwise the
					// participant's own; an unknown participant leaves only the leave text on its
					// line.
					testoEsito += (participant != null ? ((participant.Player != null && !string.IsNullOrEmpty(participant.Player.DisplayName)) ? participant.Player.DisplayName : participant.DisplayName) : string.Empty) + " " + testoAbbandonaMulti + "\n";
				}
				
			}
		}
		if (removeList.Count > 0)
		{
			MessaggioOnScreen.visualizzaDialog(testoEsito, 5.0f, 30.0f, 50.0f);
			var nuovaLista = new GameObject[listaAutoManager.lista.Length - removeList.Count];
			var index = 0;
			for (var i = 0; i < listaAutoManager.lista.Length; i++)
			{
				if (!removeList.Contains(i))
				{
					nuovaLista[index] = listaAutoManager.lista[i];
					index++;
				}
				else
				{
					GameObject.Destroy(listaAutoManager.lista[i]);
				}
				
			}
			listaAutoManager.lista = nuovaLista;
			// When only one car is left, fineGaraMulti is called with the local player's Auto.
			if (listaAutoManager.lista.Length == 1)
			{
				fineGaraMulti(-1, true, (Global.autoPlayer.GetComponent("Auto") as Auto));
			}
		}
	}
}
