/*
 * Builds, as plain GameObjects, everything the race scripts look up, and fills Global as the menu
 * would. Costruisci sets the mode's choices and reference times and opens an online room for
 * multi. It then creates the managers, track, lights, controls, GUI and the SettingsManager,
 * wiring in its references and the car prefab. Small helpers layer on one another: a named,
 * optionally parented object; a positioned trigger box; a UI-layer button; a gate across the
 * track.
 */
using System;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part of a race: the race scene as the engine would load it (every object that the
/// scripts find by name or tag, with its components and Inspector values, and the car prefab), and
/// the menu's choices in Global. The track is a closed rectangle of 900 units driven clockwise:
/// x 0 to 300 along z 0 (the finish straight), then down to z -150 and back.
/// </summary>
public static class Scena
{
    /// <summary>
    /// Corners in driving order: side i runs from angoli[i] to angoli[(i + 1) % 4]. Side 0 is the
    /// finish straight along +x, and side 1 runs down -z at x 300.
    /// </summary>
    public static readonly Vector3[] angoli = { new Vector3(0, 0, 0), new Vector3(300, 0, 0), new Vector3(300, 0, -150), new Vector3(0, 0, -150) };
    /// <summary>
    /// The width sets the pieces' overlap, the gates' width and the gates' clearance from corners;
    /// xTraguardo is the finish line's x on side 0.
    /// </summary>
    public const float larghezzaPista = 24, xTraguardo = 120;

    /// <summary>
    /// Sets Global's choices for prove, qualifiche, gara or multi as the menu would, and builds the
    /// scene; its SettingsManager starts the race at the first frame.
    /// </summary>
    public static SettingsManager Costruisci(string modo)
    {
        Loop.Reset();
        Application.LoadLevel("Gara");
        Global.isGara = modo == "gara" || modo == "multi";
        // Practice runs with the player's car alone; every other mode runs with ten cars.
        Global.nAutoSinglePlayer = modo == "prove" ? 1 : 10;
        // Both flags are true only for multi.
        Global.multiplayerEnabled = Global.lanciandoMultiplayer = modo == "multi";
        Global.nGiri = 3;
        Global.piove = false;
        Global.pistaInfo = new Pista();
        // Reference times sized for this 900-unit lap instead of the class defaults. Rows follow
        // Difficolta (facile, medio, difficile) and columns T1, T2, lap, so at medio a lap is 19.5
        // s.
        Global.pistaInfo.tempi = new float[][] { new float[] { 6.2f, 11.2f, 21.5f }, new float[] { 5.6f, 10.2f, 19.5f }, new float[] { 5.3f, 9.7f, 18.5f } };
        // Any earlier room is left first; in multi a new quick game is then created with
        // RaceManager receiving its events.
        PlayGamesPlatform.Instance.RealTime.LeaveRoom();
        if (Global.multiplayerEnabled)
            PlayGamesPlatform.Instance.RealTime.CreateQuickGame(1, 1, 0, RaceManager.getInstance());

        // Looked up by name; MapConfigurator gathers the children of P_IA, which Pista creates.
        Oggetto("Mappa", null, typeof(MapConfigurator));
        Oggetto("ListaAuto", null, typeof(ListaAutoManager));
        Oggetto("Classifica", null, typeof(ClassificaManager));
        Pista();

        var sole = Oggetto("Sole", null, typeof(Light));
        Oggetto("Prato", null, typeof(MeshRenderer), typeof(Green));
        var camera = Oggetto("CameraMain", null, typeof(Camera), typeof(SmoothFollowMine), typeof(RotateCameraAccordingToAccelerometer));
        Oggetto("CameraMap", null, typeof(Camera), typeof(SmoothFollow));
        Oggetto("InputAccelerometro", null, typeof(InputAccelerometro));

        // Five unlit lamps and five lit ones, the lit ones starting inactive; Program counts the
        // active lit lamps to show the lights.
        var semaforo = Oggetto("Semaforo", null).AddComponent<Semaforo>();
        semaforo.semaforo = new GameObject[5];
        semaforo.semaforoAcc = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            semaforo.semaforo[i] = Oggetto("Luce" + (i + 1), semaforo.transform);
            semaforo.semaforoAcc[i] = Oggetto("LuceAccesa" + (i + 1), semaforo.transform);
            semaforo.semaforoAcc[i].SetActive(false);
        }
        Oggetto("BeepSemaforo1", null, typeof(AudioSource));
        Oggetto("BeepSemaforo2", null, typeof(AudioSource));

        // i comandi: pedali e sterzo al tocco, joystick
        var comandi = Oggetto("ComandiAuto", null).transform;
        // Each button is a 4 by 4 by 1 trigger on the UI layer. The accelerator and right-steer
        // buttons set their flag; the brake and left-steer keep the default.
        Pulsante("acceleratore", comandi, new Vector3(14, -6, 0)).AddComponent<AcceleratoreFrenoTouchManager>().isAcceleratore = true;
        Pulsante("freno", comandi, new Vector3(-14.5f, -7.3f, 0)).AddComponent<AcceleratoreFrenoTouchManager>();
        var sterzo = Oggetto("Sterzo", comandi).transform;
        Pulsante("STERZO_DX", sterzo, new Vector3(-6, -6, 0)).AddComponent<SterzoTouchManager>().isDestra = true;
        Pulsante("STERZO_SX", sterzo, new Vector3(-11, -6, 0)).AddComponent<SterzoTouchManager>();
        Oggetto("Single Joystick", Oggetto("Joystick", null).transform, typeof(Joystick), typeof(JoystickResizer));

        // la GUI
        var canvas = Oggetto("GUI_Canvas", null).transform;
        // Each entry is panel/text. The panel is found under the canvas or created once, so the
        // three time texts share one Panel.
        foreach (var testo in new[] { "PanelGiro/GiroText", "Panel/TempoUltimo", "Panel/TempoBest", "Panel/TempoAttuale", "PanelPosizione/PosizioneText" })
        {
            var pannello = canvas.Find(testo.Split('/')[0]) ?? Oggetto(testo.Split('/')[0], canvas).transform;
            Oggetto(testo.Split('/')[1], pannello, typeof(Text));
        }
        var finestra = Oggetto("SettingsIngameWindow", canvas, typeof(CanvasGroup)).transform;
        Oggetto("ToggleAudio", finestra, typeof(ToggleSiNo));
        Oggetto("ToggleIAPlayer", finestra, typeof(ToggleSiNo));
        Oggetto("ToggleSterzo", finestra, typeof(Toggle));
        Oggetto("ToggleJoystick", finestra, typeof(Toggle));
        Oggetto("ToggleAccelerometro", finestra, typeof(Toggle));
        Oggetto("SliderSensibilitaAccelerometro", finestra, typeof(Slider));
        Oggetto("PanelComandi", canvas, typeof(CanvasGroup));
        var ufficiale = Oggetto("GUI_Ufficiale", null).transform;
        Oggetto("IndicatoreGiri", ufficiale).transform.localPosition = new Vector3(0, 1, 0);
        Oggetto("Accelerazione", ufficiale);
        Oggetto("Frenata", ufficiale);
        Oggetto("Velocita", ufficiale, typeof(TextMesh));
        Oggetto("Marcia", ufficiale, typeof(TextMesh));
        // Made with a RectTransform and left without a parent.
        var posizioni = new GameObject("PanelPosizioni", typeof(RectTransform)).transform;
        Oggetto("Giro_TipoTempo", posizioni, typeof(Text));
        for (int i = 1; i <= 6; i++)
        {
            Oggetto("P" + i, posizioni, typeof(Text));
            Oggetto("P" + i + "_Tempo", posizioni, typeof(Text));
        }
        // The window is filled and then deactivated, so the dialog starts closed.
        var dialogo = Oggetto("ModalDialog", canvas).AddComponent<ModalDialog>();
        dialogo.finestra = Oggetto("Finestra", dialogo.transform);
        dialogo.testo = Oggetto("Testo", dialogo.finestra.transform).AddComponent<Text>();
        dialogo.finestra.SetActive(false);
        var messaggio = Oggetto("MessaggioOnScreen", canvas).AddComponent<MessaggioOnScreen>();
        // Given a RectTransform because MessaggioOnScreen casts the text's transform to
        // RectTransform when sizing it.
        messaggio.testo = new GameObject("Testo", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        messaggio.testo.transform.SetParent(messaggio.transform);
        Oggetto("LoadingMultiplayer", canvas, typeof(LoadingMultiplayer));
        Oggetto("SliderLoadingMultiplayer", canvas, typeof(Slider));

        var settings = Oggetto("Settings", null).AddComponent<SettingsManager>();
        settings.sole = sole.GetComponent<Light>();
        settings.cameraMain = camera;
        settings.cambioUp = Oggetto("CambioUp", canvas);
        settings.cambioDown = Oggetto("CambioDown", canvas);
        settings.toggleCambioAutomaticoObject = Oggetto("ToggleCambioAutomatico", finestra, typeof(ToggleSiNo));
        settings.toggleRuotaCameraObject = Oggetto("ToggleRuotaCamera", finestra, typeof(ToggleSiNo));
        settings.GuiPosizioneFinaleQualifiche = Oggetto("GuiPosizioneFinaleQualifiche", canvas, typeof(Text));
        // The qualifying result text starts hidden.
        settings.GuiPosizioneFinaleQualifiche.SetActive(false);
        settings.rainObject = Oggetto("Pioggia", null, typeof(ParticleSystem));
        // Starts with the default camera: distance 6, height 2, field of view 60.
        settings.telecameraScelta = Global.cameraDefault;
        // The car prefab is built last.
        settings.autoPrefab = Auto();
        return settings;
    }

    static GameObject Oggetto(string nome, Transform genitore, params Type[] componenti)
    {
        var g = new GameObject(nome, componenti);
        // Without a parent the object stays at the scene root.
        if (genitore != null) g.transform.SetParent(genitore);
        return g;
    }

    /// <summary>
    /// Positions the object in its parent's local space and adds a box collider of the given size.
    /// Every call in this file passes true, so all these boxes are triggers.
    /// </summary>
    static GameObject Scatola(string nome, Transform genitore, Vector3 posizione, Vector3 dimensione, bool trigger)
    {
        var g = Oggetto(nome, genitore);
        g.transform.localPosition = posizione;
        var box = g.AddComponent<BoxCollider>();
        box.size = dimensione;
        box.isTrigger = trigger;
        return g;
    }

    static GameObject Pulsante(string nome, Transform genitore, Vector3 posizione)
    {
        var g = Scatola(nome, genitore, posizione, new Vector3(4, 4, 1), true);
        g.layer = LayerMask.NameToLayer("UI");
        return g;
    }

    // A piece of track, a gate or a line across the track at a point, facing the direction of travel.
    static GameObject Traversa(string nome, Transform genitore, Vector3 punto, Vector3 direzione)
    {
        // Track-wide, 4 high and 2 deep; the centre raised by 1 makes it span y -1 to 3.
        // LookRotation turns local z to the travel direction, so the 2-unit depth lies along it.
        var g = Scatola(nome, genitore, punto, new Vector3(larghezzaPista, 4, 2), true);
        g.GetComponent<BoxCollider>().center = Vector3.up;
        g.transform.rotation = Quaternion.LookRotation(direzione);
        return g;
    }

    static void Pista()
    {
        // A 1000 by 1000 ground box under the whole track, with its top at y -0.5, on layer Terra.
        var terra = Scatola("Terra", null, new Vector3(150, -1, -75), new Vector3(1000, 1, 1000), true);
        terra.layer = LayerMask.NameToLayer("Terra");
        for (int i = 0; i < 4; i++)
        {
            Vector3 a = angoli[i], b = angoli[(i + 1) % 4], d = b - a;
            // Each piece is centred on its side, sunk 0.4 and stretched by the width in both axes
            // so neighbours overlap at the corners; side 0 is 324 by 24, centred at x 150.
            var pezzo = Scatola("Pista" + (i + 1), null, (a + b) / 2 + Vector3.down * 0.4f,
                new Vector3(Math.Abs(d.x) + larghezzaPista, 1, Math.Abs(d.z) + larghezzaPista), true);
            pezzo.layer = LayerMask.NameToLayer("Pista");
        }
        // the gates every 20 units along each straight, centred on it and clear of the corners (a
        // car on the inside line cuts a corner), from the first one after the finish line round
        // to the one on it: the finish straight is visited twice, after the line and up to it
        var porte = Oggetto("P_IA", null).transform;
        for (int lato = 0; lato <= 4; lato++)
        {
            Vector3 a = angoli[lato % 4], d = angoli[(lato + 1) % 4] - a;
            // Gates stay more than width plus 2 from the ends: a 300 side gives n = (300 - 26) /
            // 20 = 13, a 150 side n = 6, with n + 1 gates each.
            int n = (int)((d.magnitude - larghezzaPista - 2) / 20);
            for (int k = 0; k <= n; k++)
            {
                // Centres the run of gates on the side. On a 300 side p = 20 + 20k, from 20 to
                // 280; on a 150 side p = 15 + 20k, from 15 to 135.
                float p = (d.magnitude - 20 * n) / 2 + 20 * k;
                // Side 0 keeps only the gates past the finish (140 to 280), and sides 1 to 3 keep
                // all theirs. The fifth pass, side 0 again, keeps 20 to 120, ending on the line.
                // That makes 8 + 7 + 14 + 7 + 6 = 42 gates, named P0 to P41 from the child count
                // before each is added.
                if (lato == 0 ? p > xTraguardo : lato < 4 || p <= xTraguardo)
                    Traversa("P" + porte.childCount, porte, a + d.normalized * p, d);
            }
        }
        // The finish line crosses side 0 at x 120. The checkpoints sit at the midpoints of sides 1
        // and 2, each facing that side's travel direction.
        Traversa("TraguardoArea", null, new Vector3(xTraguardo, 0, 0), Vector3.right);
        Traversa("Checkpoint1", null, new Vector3(300, 0, -75), Vector3.back);
        Traversa("Checkpoint2", null, new Vector3(150, 0, -150), -Vector3.right);
        // A 100 by 12 box beside the finish straight, covering x 10 to 110 and z 14 to 26, just
        // outside the track edge at z 12.
        Scatola("PistaBox", null, new Vector3(60, 0, 20), new Vector3(100, 4, 12), true);
        // la griglia: due file sfalsate dietro il traguardo, rivolte verso x
        for (int i = 1; i <= 20; i++)
        {
            var posizione = Oggetto("Posizione" + i, null).transform;
            // Slot 1 is at x 112, z 4 and slot 2 at x 107, z -4; each slot is 5 further back, so
            // slot 20 stands at x 17.
            posizione.position = new Vector3(xTraguardo - 8 - 5 * (i - 1), 0, i % 2 == 1 ? 4 : -4);
            posizione.rotation = Quaternion.Euler(0, 90, 0);
        }
        var qualifiche = Oggetto("StartQualifiche", null).transform;
        // Qualifying starts 30 units before the line, at x 90, facing +x.
        qualifiche.position = new Vector3(xTraguardo - 30, 0, 0);
        qualifiche.rotation = Quaternion.Euler(0, 90, 0);
    }

    static GameObject Figlio(string nome, Transform genitore, Vector3 posizione, params Type[] componenti)
    {
        var g = Oggetto(nome, genitore, componenti);
        // The position is set after parenting, so it is relative to the parent.
        g.transform.localPosition = posizione;
        return g;
    }

    /// <summary>
    /// Adds a renderer and sets only its material's name.
    /// </summary>
    static void Vernice(GameObject g, string materiale) => g.AddComponent<MeshRenderer>().material.name = materiale;

    /// <summary>
    /// The car prefab, facing +z: body, models, sensors, colliders, cockpit and anchors.
    /// </summary>
    static GameObject Auto()
    {
        var auto = Oggetto("Auto", null, typeof(Auto), typeof(Engine), typeof(Specifiche), typeof(IAAuto), typeof(InputManager), typeof(CarGuiDisplay), typeof(AudioSource));
        var corpo = auto.GetComponent<BoxCollider>();
        // The body box is 1.8 wide, 1 high and 4.5 long, raised half a unit so it spans y 0 to 1.
        corpo.center = new Vector3(0, 0.5f, 0);
        corpo.size = new Vector3(1.8f, 1, 4.5f);
        var a = auto.transform;
        var modello = Figlio("modello3d", a, Vector3.zero);
        var settaLayer = modello.AddComponent<AutoSettaGerarchiaToLayer>();
        settaLayer.layerName = "Ignore Raycast";
        var f1 = Figlio("f1", modello.transform, Vector3.zero, typeof(Animator));
        foreach (var ruota in new[] { "FLC", "FRC" }) Figlio("Ruota", Figlio(ruota, f1.transform, Vector3.zero).transform, Vector3.zero);
        Figlio("RearTyres", f1.transform, Vector3.zero);
        Vernice(Figlio("Ruote", f1.transform, Vector3.zero), "ruote_bagnato");
        Figlio("Manubrio", f1.transform, new Vector3(0, 0.6f, 0.5f));
        Figlio("Casco", f1.transform, new Vector3(0, 0.8f, 0));
        var scocca = Figlio("Scocca", f1.transform, Vector3.zero);
        Vernice(scocca, "TextureAuto_base");
        Vernice(Figlio("Ali", scocca.transform, Vector3.zero), "TextureAuto_base");
        foreach (var livello in new[] { "f1_LP", "f1_VLP", "f1_VVLP" })
            Vernice(Figlio("Scocca", Figlio(livello, modello.transform, Vector3.zero).transform, Vector3.zero), "TextureAuto_base");
        // Nose at z 2.25, the front edge of the 4.5-long body.
        Figlio("Punta", a, new Vector3(0, 0.5f, 2.25f));

        var decisori = Figlio("DecisoriNC", a, Vector3.zero, typeof(SorpassoCollisionManagerLightShared)).transform;
        foreach (var (nome, x, z, lunghezza) in new[] { ("P", 0f, 6f, 6f), ("PSX", -0.5f, 5.5f, 7f), ("PDX", 0.5f, 5.5f, 7f), ("PSX2", -0.5f, 9f, 14f),
            ("PDX2", 0.5f, 9f, 14f), ("PSX3", -0.5f, 3.5f, 3f), ("PDX3", 0.5f, 3.5f, 3f), ("LASX", -2.2f, 0f, 6f), ("LADX", 2.2f, 0f, 6f), ("LSX", -4f, 2f, 0.5f), ("LDX", 4f, 2f, 0.5f) })
        {
            var sensore = Figlio("DECISORE_" + nome, decisori, new Vector3(x, 0.5f, z), typeof(MeshRenderer));
            // Sensor length goes to the z scale. L sensors are 2 wide, or 0.5 when shorter than 1
            // (LSX, LDX); all others are 1 wide.
            sensore.transform.localScale = new Vector3(nome.StartsWith("L") ? (lunghezza < 1 ? 0.5f : 2) : 1, 1, lunghezza);
        }

        // A trigger copy of the body box, given the car's Auto and Engine for handling collisions.
        var colliderAuto = Figlio("ColliderAuto", a, Vector3.zero);
        var box = colliderAuto.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 0.5f, 0);
        box.size = new Vector3(1.8f, 1, 4.5f);
        box.isTrigger = true;
        var gestore = colliderAuto.AddComponent<AutoCollisionManager>();
        gestore.auto = auto.GetComponent<Auto>();
        gestore.engine = auto.GetComponent<Engine>();
        // Four wheel triggers at x ±0.8 and z ±1.6, each given its car's Auto.
        foreach (var (nome, x, z) in new[] { ("ColliderFL", -0.8f, 1.6f), ("ColliderFR", 0.8f, 1.6f), ("ColliderRL", -0.8f, -1.6f), ("ColliderRR", 0.8f, -1.6f) })
        {
            var ruota = Scatola(nome, a, new Vector3(x, 0.3f, z), new Vector3(0.4f, 0.6f, 0.6f), true);
            ruota.AddComponent<RuotaCollisionManager>().auto = auto.GetComponent<Auto>();
        }

        Figlio("NebbiaAcqua", a, new Vector3(0, 0.3f, -2.5f), typeof(ParticleSystem));
        Figlio("LucePioggia", a, new Vector3(0, 0.5f, -2.3f), typeof(Light));
        var cockpit = Figlio("CockpitAuto", a, new Vector3(0, 0.7f, 0.6f)).transform;
        foreach (var testo in new[] { "Posizione", "Velocita", "Marcia" }) Figlio(testo, cockpit, Vector3.zero, typeof(TextMesh));
        for (int i = 1; i <= 15; i++) Figlio("IndGiri" + i, cockpit, Vector3.zero, typeof(TextMesh));
        auto.GetComponent<CarGuiDisplay>().cockpitAuto = cockpit;
        // The cockpit display starts disabled.
        auto.GetComponent<CarGuiDisplay>().enabled = false;
        Figlio("Indicatore", a, Vector3.zero, typeof(SpriteRenderer)).SetActive(false);
        // Same offset as Global.cameraDefaultPosition.
        Figlio("PosizioneCamera", a, new Vector3(0, 2, -6));
        Figlio("PosizioneCameraMap", a, new Vector3(0, 80, 0));
        Figlio("PosizioneCameraMirror", a, new Vector3(0, 1, 1));
        Figlio("SuonoMarcia", a, Vector3.zero, typeof(AudioSource));
        Figlio("Nome", a, new Vector3(0, 2, 0), typeof(TextMesh));
        Figlio("CarSparks", a, new Vector3(0, 0, -2), typeof(ParticleSystem));
        // Called last, once every child and reference of the car is in place.
        Loop.MakePrefab(auto);
        return auto;
    }
}
