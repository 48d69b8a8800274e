/*
 * Builds the race scene at its start and runs the pause window and the end of qualifying.
 * initialize must run first, because it finds finestraSettings and hands the cars to ListaAuto and
 * Classifica, and openSettings and closeSettings then use that window. openSettings and
 * closeSettings set settingsAperto, show or hide the window, and switch Time.timeScale between 0
 * and 1. FineQualificheEnumerator runs as a state machine on _state: it shows the position, waits,
 * then goes to the main menu.
 */
using Boo.Lang;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using System;
using System.Collections;
using UnityEngine;

#pragma warning disable 109, 1591

public partial class SettingsManager
{
    /// <summary>
    /// Cloned once for each car in initialize, and each clone is then set up by setAutoPlayer or
    /// setAutoOther.
    /// </summary>
    public GameObject autoPrefab;

    /// <summary>
    /// Found by name in initialize, so openSettings and closeSettings need initialize to have run
    /// first.
    /// </summary>
    public GameObject finestraSettings;

    /// <summary>
    /// The race's start: loads the settings, creates the cars on the grid (one per participant
    /// online, the player last offline, the player alone in practice and qualifying), gives the
    /// standings the track, applies the saved settings and camera view, then hides the settings
    /// window and, offline, switches the lights on.
    /// </summary>
    public virtual void initialize()
    {
        this.loadSettings();
        // The saved value wins, and the current Global value is the default when nothing is saved.
        Global.modificatoreAccelerometro = PlayerPrefs.GetFloat("modificatoreAccelerometro", Global.modificatoreAccelerometro);
        // Both lights flags are cleared before any car exists, and offline semaforoEnabled becomes
        // true only at the end of this method.
        Global.semaforoVerde = false;
        Global.semaforoEnabled = false;
        // Each car gets the rain object only when it rains, and null otherwise.
        GameObject pioggia = Global.piove ? this.rainObject : null;
        // rainObject may be unassigned, and Unity's bool test on it skips this step then.
        if (this.rainObject)
        {
            this.rainObject.SetActive(Global.piove);
        }
        GameObject[] lista;
        if (Global.multiplayerEnabled)
        {
            // A participant's place in this list fixes its car number x, counting from 1.
            System.Collections.Generic.List<Participant> partecipanti = PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();
            this.myID = PlayGamesPlatform.Instance.RealTime.GetSelf().ParticipantId;
            lista = new GameObject[partecipanti.Count];
            for (int x = 1; x <= lista.Length; x++)
            {
                lista[x - 1] = (GameObject)UnityEngine.Object.Instantiate(this.autoPrefab);
                if (partecipanti[x - 1].ParticipantId == this.myID)
                {
                    this.setAutoPlayer(lista[x - 1], false, x, partecipanti[x - 1], pioggia, false);
                }
                else
                {
                    this.setAutoOther(lista[x - 1], false, x, partecipanti[x - 1], pioggia, null);
                }
            }
        }
        else
        {
            // An offline race fills the grid with nAutoSinglePlayer cars, while practice and
            // qualifying get one car.
            lista = new GameObject[Global.isGara ? Global.nAutoSinglePlayer : 1];
            for (int x = 1; x <= lista.Length; x++)
            {
                lista[x - 1] = (GameObject)UnityEngine.Object.Instantiate(this.autoPrefab);
                // The player takes the last slot. With 6 cars, x=6 is the player and cars 1 to 5
                // are set up as "Auto".
                if (x == lista.Length)
                {
                    this.setAutoPlayer(lista[x - 1], true, x, null, pioggia, !Global.isGara && Global.nAutoSinglePlayer > 1);
                }
                else
                {
                    this.setAutoOther(lista[x - 1], true, x, null, pioggia, "Auto");
                }
            }
        }
        ((ListaAutoManager)GameObject.Find("ListaAuto").GetComponent(typeof(ListaAutoManager))).lista = lista;
        ClassificaManager classificaManager = (ClassificaManager)GameObject.Find("Classifica").GetComponent(typeof(ClassificaManager));
        classificaManager.setPistaInfo(Global.pistaInfo);
        classificaManager.creaListaTempiPerQualifiche(Global.pistaInfo.getTempoByType(Pista.TipoTempo.GIRO, Global.difficoltaSceltaConEnum), Global.nAutoSinglePlayer);
        classificaManager.lunghezzaTracciato = 0;
        // Sums the track as a closed loop. The modulo joins the last point back to the first, so 4
        // points give 0-1, 1-2, 2-3 and 3-0, and an empty P_IA leaves 0.
        for (int i = 0; i < MapConfigurator.P_IA.Length; i++)
        {
            classificaManager.lunghezzaTracciato += Vector3.Distance(MapConfigurator.P_IA[i].position, MapConfigurator.P_IA[(i + 1) % MapConfigurator.P_IA.Length].position);
        }
        this.finestraSettings = GameObject.Find("SettingsIngameWindow");
        this.updateGUIWithSettings();
        if (this.sterzoEnabled)
        {
            this.toggleSterzo(true);
        }
        else if (this.joystickEnabled)
        {
            this.toggleJoystick(true);
        }
        else
        {
            this.toggleAccelerometro(this.accelerometroEnabled);
        }
        this.toggleIAPlayer(this.IAPlayerEnabled);
        this.updateAudioSources();
        // Saved camera view, or view 0 when none is saved.
        this.cambiaTelecamera(PlayerPrefs.GetInt("telecameraScelta", 0));
        this.finestraSettings.SetActive(false);
        this.settingsAperto = false;
        // Online, the lights stay disabled here.
        if (!Global.multiplayerEnabled)
        {
            Global.semaforoEnabled = true;
        }
    }

    /// <summary>
    /// Escape: the game pauses, every sound is muted and only the settings window takes input.
    /// </summary>
    public virtual void openSettings()
    {
        this.settingsAperto = true;
        this.finestraSettings.SetActive(true);
        this.updateGUIWithSettings();
        this.bloccaAltriPanel();
        this.muteOnOpenSettings();
        // At scale 0 the loop skips FixedUpdate and physics, and WaitForSeconds stops counting.
        Time.timeScale = 0f;
    }

    /// <summary>
    /// The settings window's close button, the reverse of openSettings: every panel takes input
    /// again, the audio choice is applied and saved, and the game runs on.
    /// </summary>
    public virtual void closeSettings()
    {
        this.settingsAperto = false;
        this.finestraSettings.SetActive(false);
        // Every CanvasGroup in the scene is turned back on, so one that had blocksRaycasts false
        // before the window opened ends up true as well.
        CanvasGroup[] array = (CanvasGroup[])UnityEngine.Object.FindObjectsOfType(typeof(CanvasGroup));
        for (int i = 0; i < array.Length; i++)
        {
            array[i].blocksRaycasts = true;
        }
        // Reapplies the audio choice and so undoes muteOnOpenSettings.
        this.updateAudioSources();
        Time.timeScale = 1f;
    }

    public virtual void restart()
    {
        // Time.timeScale is static and survives the scene load, so a restart from the paused
        // window would otherwise load a frozen race.
        Time.timeScale = 1f;
        Application.LoadLevel(Application.loadedLevelName);
    }

    internal sealed partial class FineQualificheGenerator
    {
        internal sealed partial class FineQualificheEnumerator
        {
            /// <summary>
            /// Shows the player's qualifying position for the lap just completed, waits five
            /// seconds, then ends the session.
            /// </summary>
            public override bool MoveNext()
            {
                // Any state but 1 or 2 is the entry, 2 resumes after the wait, and 1 is finished.
                switch (this._state)
                {
                    default:
                        Auto autoPlayer = (Auto)Global.autoPlayer.GetComponent(typeof(Auto));
                        // The position comes from the time of the last lap only.
                        autoPlayer.posizioneFinale = ((ClassificaManager)GameObject.Find("Classifica").GetComponent(typeof(ClassificaManager))).getPosizioneFineQualifiche(autoPlayer.tempoUltimoGiro);
                        autoPlayer.garaFinita = true;
                        this.Owner.GuiPosizioneFinaleQualifiche.SetActive(true);
                        ((UnityEngine.UI.Text)this.Owner.GuiPosizioneFinaleQualifiche.GetComponent(typeof(UnityEngine.UI.Text))).text = "P" + autoPlayer.posizioneFinale + "/" + Global.nAutoSinglePlayer;
                        // Hands out the five-second wait and resumes at state 2. The label reads,
                        // for example, "P3/8".
                        return this.Yield(2, new WaitForSeconds(5f));
                    case 2:
                        this.Owner.mainMenu();
                        // Sets _state to 1, and the break falls through to return false, so any
                        // later MoveNext also returns false.
                        this.YieldDefault(1);
                        break;
                    case 1:
                        break;
                }
                return false;
            }
        }
    }
}
