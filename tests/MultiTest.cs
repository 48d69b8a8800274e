/*
 * Tests the online race by playing the opponents through the local room. Each opponent joins with
 * a receiver that records the type byte of every message the player broadcasts, and the opponents'
 * own packets reach RaceManager through Deliver. Stato builds a state packet and Pronti runs the
 * readiness handshake until the lights are green. The room, the engine and Global are
 * process-wide, so the facts depend on Aiuto.Avvia building a fresh scene each time.
 */
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using Xunit;

public class MultiTest
{
    /// <summary>
    /// One (opponent id, message type) entry per opponent for each message the player sends,
    /// because SendMessageToAll hands every message to every joined receiver.
    /// </summary>
    readonly List<(string, byte)> ricevuti = new List<(string, byte)>();

    /// <summary>
    /// The type byte is followed by the payload, the same layout RaceManager.invia builds; only
    /// INFO goes unreliable, as RaceManager sends it.
    /// </summary>
    static void Invia(string id, byte tipo, byte[] dati) => PlayGamesPlatform.Instance.RealTime.Deliver(id, new[] { tipo }.Concat(dati).ToArray(), tipo != RaceManager.INFO);

    static void Stato(string id, float tempo, Vector3 posizione, float velocita) =>
        Invia(id, RaceManager.INFO, new MultiplayerExchangeParameters { tempo = tempo, position = posizione, rotation = Quaternion.Euler(0, 90, 0), velocita = velocita, accelera = true }.toByteArray());

    // An online race with the given opponents, all in the room before the race scene loads.
    void Avvia(params string[] avversari)
    {
        // With nAuto 0, Global.nAutoSinglePlayer stays as it is; the opponents join in the prima
        // callback, after the scene is built and before its first frame.
        Aiuto.Avvia("multi", 0, () =>
        {
            foreach (var id in avversari)
                PlayGamesPlatform.Instance.RealTime.Join(new Participant(id, "Nome" + id, new Player("Pilota" + id)), (da, dati) => ricevuti.Add((id, dati[0])));
        });
    }

    // Each opponent's car has a first packet, and each opponent says it is ready: the lights start.
    void Pronti(params string[] avversari)
    {
        // No frame runs between these deliveries and the asserts: readiness is counted inside the
        // delivery call itself, so semaforoEnabled changes at once.
        foreach (var id in avversari) Stato(id, 0, GameObject.Find("Auto" + id).transform.position, 0);
        Assert.False(Global.semaforoEnabled);
        foreach (var id in avversari) Invia(id, RaceManager.SEMAFORO, new byte[0]);
        Assert.True(Global.semaforoEnabled);
        // Simulated seconds enough in this scene for the lights to turn green.
        Loop.RunSeconds(6.5f);
        Assert.True(Global.semaforoVerde);
    }

    [Fact]
    public void SemaforoQuandoTuttiSonoProntiEAutoRemotaCheSegueIPacchetti()
    {
        Avvia("p1");
        var remota = GameObject.Find("Autop1");
        // The player's car is plain "Auto", while a remote car is "Auto" plus its participant id,
        // which is the name RaceManager looks it up by.
        Assert.Equal("Auto", Global.autoPlayer.name);
        Assert.Equal("Pilotap1", remota.transform.Find("Nome").GetComponent<TextMesh>().text);
        Assert.NotNull(remota.GetComponent<IAAutoMulti>());
        Assert.Null(remota.GetComponent<IAAuto>());
        Loop.RunFrames(2);
        // Within two frames the player has broadcast at least one INFO state packet.
        Assert.Contains(("p1", RaceManager.INFO), ricevuti);

        // the first packet snaps the car and, all others being ghosts, sends the player's readiness
        Stato("p1", 0, new Vector3(100, 0, 8), 0);
        Assert.Equal(new Vector3(100, 0, 8), remota.transform.position);
        Loop.RunFrames(1);
        Assert.Contains(("p1", RaceManager.SEMAFORO), ricevuti);
        Assert.False(Global.semaforoEnabled);
        Invia("p1", RaceManager.SEMAFORO, new byte[0]);
        Assert.True(Global.semaforoEnabled);
        Loop.RunSeconds(6.5f);
        Assert.True(Global.semaforoVerde);

        // a point ahead is chased 5% faster; one behind 5% slower
        var engine = remota.GetComponent<Engine>();
        Stato("p1", 1, remota.transform.position + new Vector3(3, 0, 0), 100);
        Loop.RunFrames(1);
        Assert.InRange(engine.velocita, 104.9f, 105.1f);
        Stato("p1", 1.5f, remota.transform.position - new Vector3(3, 0, 0), 100);
        Loop.RunFrames(1);
        Assert.InRange(engine.velocita, 94.9f, 95.1f);
        // an older packet is ignored; one more than five units away snaps the car
        Stato("p1", 1.2f, new Vector3(0, 0, -150), 100);
        Loop.RunFrames(1);
        Assert.InRange(engine.velocita, 94.9f, 95.1f);
        // The car keeps 1.5, the newest packet time, not the older 1.2.
        Assert.Equal(1.5f, remota.GetComponent<Auto>().ultimoTempoMulti);
        var lontano = remota.transform.position + new Vector3(20, 0, 0);
        Stato("p1", 2, lontano, 100);
        Loop.RunFrames(1);
        Assert.True(Vector3.Distance(lontano, remota.transform.position) < 0.5f);
        // after the snap nothing is left to correct: the sent speed plus 5%, the sent steering
        Assert.InRange(engine.velocita, 104.9f, 105.1f);
        Assert.Equal(0f, remota.GetComponent<Auto>().sterzata);
        // standing, a point 30 degrees to the right draws the car right by sin 30 = 0.5 units a second
        var t = remota.transform;
        // A packet with zero speed and the car's current rotation, so any sideways drift comes
        // from the point alone.
        void Fermo(float tempo, Vector3 punto) => Invia("p1", RaceManager.INFO, new MultiplayerExchangeParameters { tempo = tempo, position = punto, rotation = t.rotation }.toByteArray());
        Fermo(3, t.position);
        Loop.RunSeconds(1);
        Vector3 destra = t.rotation * Vector3.right, prima = t.position;
        Fermo(4, prima + Quaternion.Euler(0, 30, 0) * t.forward * 2);
        Loop.RunFrames(1);
        // The sideways shift of one frame, divided by that frame's time, gives the speed in units
        // a second.
        Assert.InRange(Vector3.Dot(t.position - prima, destra) / Time.deltaTime, 0.49f, 0.51f);
    }

    [Fact]
    public void OrdineDArrivoOnlinePerTempoConLUltimoTempoDiChiNonHaFinito()
    {
        Avvia("p1", "p2");
        // With zero laps the race ends within the few seconds this test drives.
        Global.nGiri = 0;
        Pronti("p1", "p2");
        Stato("p1", 3, GameObject.Find("Autop1").transform.position, 50);
        Stato("p2", 2, GameObject.Find("Autop2").transform.position, 50);
        // The payload is the float's four bytes, read back with BitConverter.ToSingle at offset 1.
        Invia("p2", RaceManager.FINE_GARA, System.BitConverter.GetBytes(5f));
        Assert.Equal(5f, GameObject.Find("Autop2").GetComponent<Auto>().tempoFineGara);
        // p2 has finished: leaving the room keeps its place in the results
        PlayGamesPlatform.Instance.RealTime.Leave("p2");
        Input.PressKey(KeyCode.A);
        Assert.True(Aiuto.Finche(() => Aiuto.Player.garaFinita, 5));
        Assert.Contains(("p1", RaceManager.FINE_GARA), ricevuti);
        Assert.InRange(Aiuto.Player.tempoFineGara, 0.5f, 3);
        var ordine = Aiuto.Trova<ClassificaManager>("Classifica").classificaFineGaraMulti;
        // Player at most 3, p1's last packet time 3 without a finish, p2's finish time 5: Auto,
        // Autop1, Autop2.
        Assert.Equal(new[] { "Auto", "Autop1", "Autop2" }, ordine.Select(a => a.name));
        Assert.Equal(new[] { 1, 2, 3 }, ordine.Select(a => a.GetComponent<Auto>().posizioneFinale));
    }

    [Fact]
    public void ChiAbbandonaERimossoEDaSoliLaGaraFinisce()
    {
        Avvia("p1", "p2", "p3");
        PlayGamesPlatform.Instance.RealTime.ReportProgress(40);
        Loop.RunFrames(1);
        // ReportProgress reaches OnRoomSetupProgress, and after one frame the loading slider shows
        // 40.
        Assert.Equal(40, Aiuto.Trova<UnityEngine.UI.Slider>("SliderLoadingMultiplayer").value);
        // p3 is the only one not ready, and leaves: the lights start with those who stay
        foreach (var id in new[] { "p1", "p2", "p3" }) Stato(id, 0, GameObject.Find("Auto" + id).transform.position, 0);
        foreach (var id in new[] { "p1", "p2" }) Invia(id, RaceManager.SEMAFORO, new byte[0]);
        Assert.False(Global.semaforoEnabled);
        // OnParticipantLeft runs before the stub removes p3, so controllaPronti skips p3 by id and
        // finds everyone else ready.
        PlayGamesPlatform.Instance.RealTime.Leave("p3");
        Assert.True(Global.semaforoEnabled);

        PlayGamesPlatform.Instance.RealTime.Leave("p1");
        var lista = Aiuto.Trova<ListaAutoManager>("ListaAuto");
        // The car leaves the list at once, while its object is gone only after the next frame.
        Assert.Equal(new[] { "Auto", "Autop2" }, lista.lista.Select(a => a.name));
        Assert.Equal("Pilotap1 ha abbandonato la gara\n", MessaggioOnScreen.istanza.testo.text);
        Loop.RunFrames(1);
        Assert.False(GameObject.Find("Autop1"));
        Assert.False(Aiuto.Player.garaFinita);
        PlayGamesPlatform.Instance.RealTime.Leave("p2");
        Assert.Single(lista.lista);
        // Once no opponent is left, the player's race is over.
        Assert.True(Aiuto.Player.garaFinita);
        // Past the time this message stays on screen in this scene, Update has cleared it.
        Loop.RunSeconds(5.1f);
        Assert.Equal(string.Empty, MessaggioOnScreen.istanza.testo.text);

        GameObject.Find("Settings").GetComponent<SettingsManager>().mainMenu();
        // mainMenu leaves the room: LeaveRoom empties the participants and calls OnLeftRoom, which
        // clears partecipantiPronti.
        Assert.Empty(PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants());
        Assert.False(Global.multiplayerEnabled);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }
}
