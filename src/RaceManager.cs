using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;

/// <summary>
/// The online race over the room: sends the player's state, finish and readiness, and hands what
/// the others send to their cars ("Auto" + participant id).
/// </summary>
public class RaceManager : RealTimeMultiplayerListener
{
	[System.NonSerialized]
	private static RaceManager istanza;
	public const byte INFO = 0;
	public const byte FINE_GARA = 1;
	public const byte SEMAFORO = 2;
	public float mRoomSetupProgress;
	public List<string> partecipantiPronti = new List<string>();

	public static RaceManager getInstance()
	{
		if (istanza == null) istanza = new RaceManager();
		return istanza;
	}

	public void BroadCastInfo(MultiplayerExchangeParameters mep)
	{
		invia(false, INFO, mep.toByteArray());
	}

	public void BroadCastFineGara(float tempo)
	{
		invia(true, FINE_GARA, System.BitConverter.GetBytes(tempo));
	}

	/// <summary>
	/// Tells the room that the player is ready; the lights start once every participant is.
	/// </summary>
	public IEnumerator attivaRichiestaSemaforo()
	{
		invia(true, SEMAFORO, new byte[0]);
		segnaPronto(PlayGamesPlatform.Instance.RealTime.GetSelf().ParticipantId);
		yield break;
	}

	public Participant GetParticipant(string participantId)
	{
		return PlayGamesPlatform.Instance.RealTime.GetParticipant(participantId);
	}

	private void invia(bool affidabile, byte tipo, byte[] dati)
	{
		byte[] messaggio = new byte[dati.Length + 1];
		messaggio[0] = tipo;
		dati.CopyTo(messaggio, 1);
		PlayGamesPlatform.Instance.RealTime.SendMessageToAll(affidabile, messaggio);
	}

	private void segnaPronto(string participantId)
	{
		if (!partecipantiPronti.Contains(participantId)) partecipantiPronti.Add(participantId);
		controllaPronti(null);
	}

	// The lights start once every participant who stays in the room (all but uscito) is ready.
	private void controllaPronti(string uscito)
	{
		foreach (Participant p in PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants())
			if (p.ParticipantId != uscito && !partecipantiPronti.Contains(p.ParticipantId)) return;
		Global.semaforoEnabled = true;
	}

	public void OnRoomSetupProgress(float percent)
	{
		mRoomSetupProgress = percent;
	}

	public void OnLeftRoom()
	{
		partecipantiPronti.Clear();
	}

	public void OnParticipantLeft(Participant participant)
	{
		GameObject auto = GameObject.Find("Auto" + participant.ParticipantId);
		if (auto) ((ClassificaManager)GameObject.Find("Classifica").GetComponent(typeof(ClassificaManager))).rimuoviAvversariMulti(new GameObject[] { auto });
		controllaPronti(participant.ParticipantId);
	}

	public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
	{
		if (data[0] == SEMAFORO)
		{
			segnaPronto(senderId);
			return;
		}
		GameObject auto = GameObject.Find("Auto" + senderId);
		if (!auto) return;
		if (data[0] == INFO)
			((IAAutoMulti)auto.GetComponent(typeof(IAAutoMulti))).updateGhost(MultiplayerExchangeParameters.fromByteArray(data, 1));
		else if (data[0] == FINE_GARA)
			((Auto)auto.GetComponent(typeof(Auto))).fineGaraMultiRemoto(System.BitConverter.ToSingle(data, 1));
	}
}
