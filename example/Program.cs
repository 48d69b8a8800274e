/*
 * Runs one race from the command line and prints it. It takes a mode (gara when none is given),
 * builds the scene with Scena, lets one frame pass so the race exists, and turns the AI on for the
 * player's car. It then advances 50 frames per printed second until the mode's end condition holds
 * or 900 seconds pass, and prints the result. In multi, AvversarioRemoto joins as a second
 * participant and returns the player's own packets as its own a second later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;

/// <summary>
/// The start: dotnet run --project example -- [prove|qualifiche|gara|multi]. Builds the race scene,
/// switches the AI-player setting on as a user would, runs the race and prints it once a second.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string modo = args.Length > 0 ? args[0] : "gara";
        // Any other mode word prints the usage and exits with code 2 before anything is built.
        if (!new[] { "prove", "qualifiche", "gara", "multi" }.Contains(modo))
        {
            Console.Error.WriteLine("uso: dotnet run --project example -- [prove|qualifiche|gara|multi]");
            return 2;
        }
        var settings = Scena.Costruisci(modo);
        // Created after Costruisci has left any earlier room and, for multi, created the quick
        // game. For other modes it is null, and the ?. in the frame loop skips it.
        var avversario = modo == "multi" ? new AvversarioRemoto() : null;
        // The settings start the race at the first frame, so after it Global.autoPlayer and the
        // car list are filled and the AI toggle acts on the player's car.
        Loop.RunFrames(1);
        settings.toggleIAPlayer(true);
        var player = Global.autoPlayer.GetComponent<Auto>();
        var lista = GameObject.Find("ListaAuto").GetComponent<ListaAutoManager>();
        // At most 900 printed seconds. Each one runs 50 frames, and the remote participant gets
        // its turn before every frame.
        for (int secondo = 1; secondo <= 900; secondo++)
        {
            for (int i = 0; i < 50; i++) { avversario?.Fotogramma(); Loop.RunFrames(1); }
            Stampa(secondo, player, lista);
            // End test per mode: qualifiche ends when the game is back at the main menu, prove
            // after 80 printed seconds, multi once every car has a finish time above zero, and
            // gara once every car is marked finished.
            bool finita = modo == "qualifiche" ? Application.loadedLevelName == "MainMenu"
                : modo == "prove" ? secondo >= 80
                : modo == "multi" ? lista.lista.All(a => a.GetComponent<Auto>().tempoFineGara > 0)
                : lista.lista.All(a => a.GetComponent<Auto>().garaFinita);
            if (finita) break;
        }
        var classifica = GameObject.Find("Classifica").GetComponent<ClassificaManager>();
        if (modo == "qualifiche")
            Console.WriteLine("Posizione in qualifica: " + player.posizioneFinale + "/" + Global.nAutoSinglePlayer + " con " + Utility.FormatSeconds(player.tempoUltimoGiro));
        else if (modo == "prove")
            Console.WriteLine("Giro migliore: " + Utility.FormatSeconds(player.bestTempoGiro));
        else
        {
            // Cars without a final place (posizioneFinale 0) sort as 99, after every placed car;
            // places 3, 0, 1 print as 1, 3, then the unplaced one. Multi uses the ranking that
            // ClassificaManager already sorted.
            var ordine = modo == "multi" ? classifica.classificaFineGaraMulti : lista.lista.OrderBy(a => a.GetComponent<Auto>().posizioneFinale == 0 ? 99 : a.GetComponent<Auto>().posizioneFinale).ToArray();
            Console.WriteLine("Ordine d'arrivo:");
            foreach (var a in ordine)
            {
                var auto = a.GetComponent<Auto>();
                Console.WriteLine("  " + (auto.posizioneFinale > 0 ? auto.posizioneFinale + "." : "--") + " " + a.name + (a.tag == "Player" ? " (giocatore)" : "")
                    + (modo == "multi" ? " " + Utility.FormatSeconds(auto.tempoFineGara) : ""));
            }
        }
        return 0;
    }

    static void Stampa(int secondo, Auto player, ListaAutoManager lista)
    {
        var semaforo = UnityEngine.Object.FindObjectsOfType(typeof(Semaforo)).Cast<Semaforo>().FirstOrDefault();
        // Shows verde once the lights are green; otherwise the number of lit lamps out of 5, or
        // spento when no Semaforo exists.
        string luci = Global.semaforoVerde ? "verde" : semaforo ? semaforo.semaforoAcc.Count(l => l.activeSelf) + "/5" : "spento";
        // A negative gear prints as R. In multiplayer, each car's x and z, rounded, are appended
        // to the line.
        Console.WriteLine(string.Format("{0,4}s semaforo {1,-6} giro {2}/{3} pos {4}/{5} vel {6,3:0} marcia {7,2} attuale {8} ultimo {9} migliore {10}",
            secondo, luci, player.giro, Global.nGiri, player.posizione, lista.lista.Length, player.engine.velocita, player.engine.marcia < 0 ? "R" : player.engine.marcia.ToString(),
            Utility.FormatSeconds(player.tempoAttualeGiro), Utility.FormatSeconds(player.tempoUltimoGiro), Utility.FormatSeconds(player.bestTempoGiro))
            + (Global.multiplayerEnabled ? string.Join("", lista.lista.Select(a => "  " + a.name + " x " + a.transform.position.x.ToString("0") + " z " + a.transform.position.z.ToString("0"))) : ""));
    }

    /// <summary>
    /// The second participant of the stand-in room: it sends back the player's own packets as its
    /// own, a second late; its finish time is a second later than the player's.
    /// </summary>
    public class AvversarioRemoto
    {
        public const string id = "p1";
        /// <summary>
        /// Each packet the player sends, paired with the real time it arrived.
        /// </summary>
        readonly List<(float, byte[])> inArrivo = new List<(float, byte[])>();

        public AvversarioRemoto()
        {
            PlayGamesPlatform.Instance.RealTime.Join(new Participant(id, "Avversario", new Player("Avversario")), (mittente, dati) => inArrivo.Add((Time.realtimeSinceStartup, dati)));
        }

        public void Fotogramma()
        {
            // ToList copies the due packets first, so removing them from inArrivo inside the loop
            // does not disturb the query.
            foreach (var (ora, dati) in inArrivo.Where(m => Time.realtimeSinceStartup - m.Item1 >= 1).ToList())
            {
                inArrivo.Remove((ora, dati));
                var copia = (byte[])dati.Clone();
                // In a finish packet the float after the type byte is the finish time; it is
                // raised by one second (95.3 becomes 96.3), so this participant finishes a second
                // behind the player.
                if (copia[0] == RaceManager.FINE_GARA) BitConverter.GetBytes(BitConverter.ToSingle(copia, 1) + 1).CopyTo(copia, 1);
                // Only INFO packets go unreliable, matching how RaceManager sends them.
                PlayGamesPlatform.Instance.RealTime.Deliver(id, copia, copia[0] != RaceManager.INFO);
            }
        }
    }
}
