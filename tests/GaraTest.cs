/*
 * Checks a race from grid to finish: the start setup, the five-light sequence, lap and sector
 * timing, crossing the line backwards, standings by distance and by arrival, qualifying splits in
 * the panel, and the dashboard readouts. Every test starts its scene through Aiuto.Avvia. Several
 * call SettingsManager.toggleIAPlayer(true) so the player laps by itself. Aiuto.Finche waits for a
 * state within a limit of simulated time, not a fixed count of frames.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GaraTest
{
    [Fact]
    public void PartenzaMetteLeAutoInGrigliaConLivreeTelecameraEHud()
    {
        Aiuto.Avvia("gara", 4);
        var lista = Aiuto.Trova<ListaAutoManager>("ListaAuto").lista;
        Assert.Equal(4, lista.Length);
        // With four cars each grid slot PosizioneN holds car N, and the player is the last entry
        // of the list.
        for (int i = 1; i <= 4; i++)
            Assert.Equal(GameObject.Find("Posizione" + i).transform.position, Aiuto.Auto(i).transform.position);
        Assert.Same(Global.autoPlayer, lista[3]);
        Assert.Equal("Player", Global.autoPlayer.tag);
        // AI is off on the player and on for opponents, and opponents carry a name label.
        Assert.False(Aiuto.Player.GetComponent<IAAuto>().enabled);
        Assert.True(Aiuto.Auto(1).GetComponent<IAAuto>().enabled);
        Assert.Equal("Auto 1", Aiuto.Auto(1).transform.Find("Nome").GetComponent<TextMesh>().text);
        // HUD, input and cockpit on the player only
        Assert.True(Aiuto.Player.GetComponent<CarGuiDisplay>().enabled);
        Assert.Null(Aiuto.Auto(1).GetComponent<CarGuiDisplay>());
        Assert.Null(Aiuto.Auto(1).GetComponent<InputManager>());
        Assert.True(Aiuto.Auto(1).cockpitAuto == null);
        Assert.Null(Aiuto.Auto(1).transform.Find("PosizioneCamera"));
        // The main and map cameras follow mount points that exist only on the player.
        Assert.Same(Aiuto.Player.transform.Find("PosizioneCamera"), Aiuto.Trova<SmoothFollowMine>("CameraMain").target);
        Assert.Same(Aiuto.Player.transform.Find("PosizioneCameraMap"), Aiuto.Trova<SmoothFollow>("CameraMap").target);
        // liveries: the player's saved set (0), a set of the seven for each opponent; dry tyres
        var scocca = Aiuto.Player.transform.Find("modello3d/f1/Scocca").renderer.material;
        Assert.Equal("TextureAuto_Ferrari", scocca.mainTexture.name);
        // Opponents are checked through the f1_VLP model and only for the texture prefix, since
        // their set varies.
        Assert.StartsWith("TextureAuto_", Aiuto.Auto(1).transform.Find("modello3d/f1_VLP/Scocca").renderer.material.mainTexture.name);
        Assert.Equal("ruote_asciutto", Aiuto.Player.transform.Find("modello3d/f1/Ruote").renderer.material.mainTexture.name);
        // the lights are on offline
        Assert.True(Global.semaforoEnabled);
        Assert.False(Global.semaforoVerde);
    }

    [Fact]
    public void SemaforoCinqueLuciPoiVerdeEVerdeSubitoConUnaSolaAuto()
    {
        Aiuto.Avvia("gara", 2);
        var semaforo = Aiuto.Trova<Semaforo>("Semaforo");
        // Counts the lamps in semaforoAcc that are active.
        int Accese() => semaforo.semaforoAcc.Count(l => l.activeSelf);
        Assert.Equal(0, Accese());
        // After a 0.1 s offset, each second lights one more lamp. Each step is checked just after
        // it, and the player stays at speed 0 while the light is red.
        Loop.RunSeconds(0.1f);
        for (int i = 1; i <= 5; i++)
        {
            Loop.RunSeconds(1);
            Assert.Equal(i, Accese());
            Assert.False(Global.semaforoVerde);
            Assert.Equal(0f, Aiuto.Player.engine.velocita);
        }
        // About a second after the fifth lamp, all lamps go off, green is set and the second beep
        // plays.
        Loop.RunSeconds(1.1f);
        Assert.Equal(0, Accese());
        Assert.True(Global.semaforoVerde);
        Assert.True(Aiuto.Trova<AudioSource>("BeepSemaforo2").isPlaying);
        // green once: its time is not moved on by the frames that follow
        float verde = Global.orarioSemaforoVerde;
        Loop.RunFrames(2);
        Assert.Equal(verde, Global.orarioSemaforoVerde);
        Loop.RunSeconds(0.5f);
        // Half a second later the light object itself is hidden.
        Assert.False(semaforo.gameObject.activeSelf);

        Aiuto.Avvia("prove");
        Loop.RunFrames(1);
        // In practice mode the light is green after a single frame.
        Assert.True(Global.semaforoVerde);
    }

    [Fact]
    public void GiriSettoriMigliorGiroSalvatoEPassaggioContromano()
    {
        Aiuto.Avvia("gara", 2, () => Global.bypassaSemaforo = true);
        var settings = GameObject.Find("Settings").GetComponent<SettingsManager>();
        settings.toggleIAPlayer(true);
        var player = Aiuto.Player;
        // Up to 40 simulated seconds are allowed for the self-driving player to reach lap 2.
        Assert.True(Aiuto.Finche(() => player.giro == 2, 40));
        // The finished lap lasts 15 to 30 s, is also the best lap and is saved under
        // bestTempoGiro_0. The sector times are ordered with T1 at least 3 and T1 no more than T2,
        // which is no more than the lap.
        Assert.InRange(player.tempoUltimoGiro, 15, 30);
        Assert.Equal(player.tempoUltimoGiro, player.bestTempoGiro);
        Assert.Equal(player.bestTempoGiro, PlayerPrefs.GetFloat("bestTempoGiro_0", 0));
        Assert.InRange(player.tempoPrecedenteT1, 3, player.tempoPrecedenteT2);
        Assert.InRange(player.tempoPrecedenteT2, player.tempoPrecedenteT1, player.tempoUltimoGiro);

        // backwards over the line and forwards again: no lap
        Loop.RunSeconds(1);
        // AI is turned off so the cars placed below keep the heading they are given.
        settings.toggleIAPlayer(false);
        // Heading 270 from x 126 drives back over the line, and two checkpoints count as passed
        // backwards.
        Aiuto.Posiziona(player, 126, 0, 270);
        player.engine.velocita = 100;
        Loop.RunSeconds(1.5f);
        Assert.Equal(2, player.checkPointsAlContrario);
        // Heading 90 from x 114 crosses forward again: the backwards count clears and no lap is
        // added.
        Aiuto.Posiziona(player, 114, 0, 90);
        player.engine.velocita = 100;
        Loop.RunSeconds(1.5f);
        Assert.Equal(0, player.checkPointsAlContrario);
        Assert.Equal(2, player.giro);

        // a line facing 5 degrees crossed forwards at 355: a lap, in and out
        GameObject.Find("TraguardoArea").transform.rotation = Quaternion.Euler(0, 5, 0);
        Aiuto.Posiziona(player, 120, -8, 355);
        player.engine.velocita = 100;
        Loop.RunSeconds(1);
        Assert.Equal(0, player.checkPointsAlContrario);
        // Headings 5 and 355 lie on either side of the 0/360 wrap, yet the forward crossing still
        // counts lap 3.
        Assert.Equal(3, player.giro);
    }

    [Fact]
    public void ClassificaPerDistanzaEOrdineDArrivo()
    {
        // nGiri is set before the first frame, so the race lasts one lap.
        Aiuto.Avvia("gara", 3, () => { Global.bypassaSemaforo = true; Global.nGiri = 1; });
        GameObject.Find("Settings").GetComponent<SettingsManager>().toggleIAPlayer(true);
        var auto = Aiuto.Trova<ListaAutoManager>("ListaAuto").lista.Select(a => a.GetComponent<Auto>()).ToArray();
        Loop.RunSeconds(12);
        // After 12 s, positions 1 to 3 follow descending distance travelled, and the leader has
        // passed a track point.
        var perPosizione = auto.OrderBy(a => a.posizione).ToArray();
        Assert.Equal(new[] { 1, 2, 3 }, perPosizione.Select(a => a.posizione));
        Assert.True(perPosizione[0].distanzaPistaPercorsa >= perPosizione[1].distanzaPistaPercorsa && perPosizione[1].distanzaPistaPercorsa >= perPosizione[2].distanzaPistaPercorsa);
        Assert.True(perPosizione[0].actualPIAIndex > 0);

        // All cars may take up to 60 s to finish. Arrival order gives final positions 1 to 3, and
        // every car reads lap 2.
        Assert.True(Aiuto.Finche(() => auto.All(a => a.garaFinita), 60));
        var arrivo = Aiuto.Trova<ClassificaManager>("Classifica").classificaAlTraguardo;
        Assert.Equal(new[] { 1, 2, 3 }, arrivo.Select(a => a.GetComponent<Auto>().posizioneFinale));
        Assert.All(auto, a => Assert.Equal(2, a.giro));
    }

    [Fact]
    public void CurveAllInternoLaDistanzaCresceELaPosizioneResta()
    {
        Aiuto.Avvia("gara", 2, () => Global.bypassaSemaforo = true);
        var player = Aiuto.Player;
        var rivale = Aiuto.Auto(1);
        rivale.GetComponent<IAAuto>().enabled = false;
        // a lap on the inside line, each corner cut diagonally: the rival on it 10 units behind
        var linea = new[] { (100, -9), (286, -9), (291, -14), (291, -136), (286, -141), (14, -141), (9, -136), (9, -14), (14, -9), (100, -9) }
            .Select(p => new Vector3(p.Item1, 0, p.Item2)).ToArray();
        // Metti subtracts each segment's length from s until s fits within segment i. It then
        // places the car s along that segment, facing its direction. For example, s = 190 passes
        // the first segment, 186 long, leaving 4 along the diagonal from (286,-9) to (291,-14), so
        // the heading is 135.
        void Metti(Auto auto, float s)
        {
            // The distance is read before i++ moves on, so each pass removes the length of the
            // segment just checked.
            for (int i = 1; ; s -= Vector3.Distance(linea[i - 1], linea[i++]))
                if (s <= Vector3.Distance(linea[i - 1], linea[i]))
                {
                    Vector3 d = linea[i] - linea[i - 1], p = linea[i - 1] + d.normalized * s;
                    Aiuto.Posiziona(auto, p.x, p.z, Quaternion.LookRotation(d).eulerAngles.y);
                    return;
                }
        }
        // Holds the largest distance seen so far, and MinValue lets the first frame pass.
        float distanza = float.MinValue;
        // The lap is about 816 long: 788 of straights plus four diagonals of about 7.07. Stopping
        // below 815 keeps i inside the array.
        for (float s = 10; s < 815; s++)
        {
            Metti(player, s);
            Metti(rivale, s - 10);
            Loop.RunFrames(1);
            // near a gate the nose beside its centre may lose a fraction of a unit
            Assert.True(player.distanzaPistaPercorsa > distanza - 1);
            distanza = Mathf.Max(distanza, player.distanzaPistaPercorsa);
            // the standings of a frame rank the distances of the one before
            if (s > 10) Assert.Equal(1, player.posizione);
        }
        // The player must have been credited with more than 800 of distance by the end.
        Assert.True(distanza > 800);
    }

    [Fact]
    public void QualificaIntertempiNelPannelloEPosizioneFinale()
    {
        Aiuto.Avvia("qualifiche", 0, () => Global.bypassaSemaforo = true);
        GameObject.Find("Settings").GetComponent<SettingsManager>().toggleIAPlayer(true);
        var player = Aiuto.Player;
        var classifica = Aiuto.Trova<ClassificaManager>("Classifica");
        Assert.Single(Aiuto.Trova<ListaAutoManager>("ListaAuto").lista);
        // Qualifying has a single car, and it starts at the x of StartQualifiche.
        Assert.Equal(GameObject.Find("StartQualifiche").transform.position.x, player.transform.position.x);

        Assert.True(Aiuto.Finche(() => player.tempoAttualeT1 > 0, 20));
        // After the first split, one more frame lets the panel update before it is read.
        Loop.RunFrames(1);
        int posizione = classifica.getPosizioneIntertempoPerQualifiche(player.tempoAttualeT1, Pista.TipoTempo.T1);
        Assert.True(GameObject.Find("PanelPosizioni").activeSelf);
        Assert.Equal("T1", Aiuto.Testo("Giro_TipoTempo"));
        Assert.Equal(posizione + "/10", Aiuto.Testo("PosizioneText"));
        // The player's split shows on the P1 row when it ranks first. Otherwise it shows on P3,
        // with the best simulated split on P1. The total of 10 is the qualifying table's size.
        Assert.Equal(Utility.FormatSeconds(player.tempoAttualeT1), Aiuto.Testo(posizione == 1 ? "P1_Tempo" : "P3_Tempo"));
        if (posizione > 1) Assert.Equal(Utility.FormatSeconds(classifica.getTopIntertempoPerQualifiche(Pista.TipoTempo.T1)), Aiuto.Testo("P1_Tempo"));

        Assert.True(Aiuto.Finche(() => player.garaFinita, 40));
        Assert.Equal(2, player.giro);
        // The final position is the rank of the last lap against the simulated times. Within 6 s
        // the game loads MainMenu with postGara set.
        Assert.Equal(classifica.getPosizioneFineQualifiche(player.tempoUltimoGiro), player.posizioneFinale);
        Assert.Equal("P" + player.posizioneFinale + "/10", Aiuto.Testo("GuiPosizioneFinaleQualifiche"));
        Assert.True(Aiuto.Finche(() => Application.loadedLevelName == "MainMenu", 6));
        Assert.True(Global.postGara);
    }

    [Fact]
    public void HudVelocitaMarciaGiroTempiEPosizione()
    {
        Aiuto.Avvia("gara", 3, () => Global.bypassaSemaforo = true);
        var player = Aiuto.Player;
        Input.PressKey(KeyCode.A);
        Loop.RunSeconds(3);
        var hud = GameObject.Find("GUI_Ufficiale").transform;
        var cockpit = player.cockpitAuto;
        Assert.Equal(Mathf.Round(player.engine.velocita).ToString(), hud.Find("Velocita").GetComponent<TextMesh>().text);
        Assert.Equal(player.engine.marcia.ToString(), cockpit.Find("Marcia").GetComponent<TextMesh>().text);
        Assert.True(hud.Find("Accelerazione").gameObject.activeSelf);
        Assert.False(hud.Find("Frenata").gameObject.activeSelf);
        int barre = Enumerable.Range(1, 15).Count(i => cockpit.Find("IndGiri" + i).GetComponent<TextMesh>().text == ".");
        float giri = 1f * (player.engine.giri - player.engine.minGiri) / (player.engine.maxGiri - player.engine.minGiri);
        // Bar i of the 15 shows "." when i < ratio × 15 + 0.5, where ratio places the revs between
        // minimum and maximum. With ratio 0.5 the limit is 8, so bars 1 to 7 show.
        Assert.Equal(Enumerable.Range(1, 15).Count(i => i < giri * 15 + 0.5f), barre);
        Assert.Equal("1/3", Aiuto.Testo("GiroText"));
        Assert.Equal(player.posizione + "/3", Aiuto.Testo("PosizioneText"));
        // The position is padded to three digits, so position 2 reads P002.
        Assert.Equal("P" + player.posizione.ToString("000"), cockpit.Find("Posizione").GetComponent<TextMesh>().text);
        Assert.Equal(Utility.FormatSeconds(player.tempoAttualeGiro), Aiuto.Testo("TempoAttuale"));
        Input.ReleaseKey(KeyCode.A);
        Input.PressKey(KeyCode.S);
        // Holding S past a standstill engages gear -1, which shows as R after a frame with the
        // brake indicator on.
        Assert.True(Aiuto.Finche(() => player.engine.marcia == -1, 5));
        Loop.RunFrames(1);
        Assert.Equal("R", hud.Find("Marcia").GetComponent<TextMesh>().text);
        Assert.True(hud.Find("Frenata").gameObject.activeSelf);
        Input.ReleaseKey(KeyCode.S);
    }
}
