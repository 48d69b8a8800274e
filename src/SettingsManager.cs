/*
 * Sets up the player's and opponents' cars at race start and manages the in-game settings: control
 * mode, gearbox, audio, camera view and AI driving. Boolean preferences are read from PlayerPrefs
 * into fields by loadSettings, pushed to UI widgets by updateGUIWithSettings, and written back as
 * "true"/"false" strings by saveSettings, which every toggle handler calls after changing state.
 * setAutoPlayer stores the player's car in Global.autoPlayer, and cambiaTelecamera relies on that
 * car and its audio sources to swap camera presets. The toggle handlers find scene objects by
 * name, so they only work once the HUD objects they look up exist.
 */
using Boo.Lang;
using GooglePlayGames.BasicApi.Multiplayer;
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;

#pragma warning disable 109, 1591

[Serializable()]
public partial class SettingsManager : MonoBehaviour
{
    /// <summary>
    /// Identifier string, starting empty.
    /// </summary>
    public string myID = string.Empty;

    /// <summary>
    /// True when scene audio should be unmuted; updateAudioSources applies it to every AudioSource.
    /// </summary>
    public bool audioEnabled;

    /// <summary>
    /// The steering-wheel, joystick and accelerometer flags are kept mutually exclusive: enabling
    /// one through its toggle handler clears the other two.
    /// </summary>
    public bool sterzoEnabled;

    public bool joystickEnabled;

    public bool accelerometroEnabled;

    public bool IAPlayerEnabled;

    /// <summary>
    /// Only has effect while the accelerometer is on: attivaCambioManualeSeSelezionato gives manual
    /// shifting only when the accelerometer is enabled and this is false.
    /// </summary>
    public bool cambioAutomatico;

    public float defaultShadowDistance;

    public Light sole;

    public GameObject cameraMirror;

    public GameObject cambioUp;

    public GameObject cambioDown;

    public bool settingsAperto;

    public GameObject GuiPosizioneFinaleQualifiche;

    public GameObject toggleCambioAutomaticoObject;

    public GameObject toggleRuotaCameraObject;

    public bool ruotaCamera;

    public GameObject cameraMain;

    public GameObject rainObject;

    public int telecameraSceltaN;

    /// <summary>
    /// Camera preset read by index: [0] follow distance, [1] follow height, [2] field of view.
    /// </summary>
    public float[] telecameraScelta;

    /// <summary>
    /// A value of -1 means the engine volume has not been captured yet; cambiaTelecamera records
    /// the car's real volume the first time it runs.
    /// </summary>
    public float volumeStandard = -1f;

    /// <summary>
    /// Same -1 convention for the "SuonoMarcia" gear-sound volume.
    /// </summary>
    public float volumeStandardMarcia = -1f;

    /// <summary>
    /// Helmet object, looked up lazily by cambiaTelecamera and hidden in first-person view.
    /// </summary>
    public GameObject casco;

    public Vector3 telecameraPosition;

    public Vector3 telecameraEulerRotation;

    public bool finestraModaleAperta;

    /// <summary>
    /// Runs initialize inside a try block, so a failure is logged with its stack trace instead of
    /// propagating out of Awake.
    /// </summary>
    public virtual void Awake()
    {
        try
        {
            this.initialize();
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError("FormulaAngel-Error " + ex.TargetSite + " : " + ex.Message + " in SettingsManager.Awake " + ex.StackTrace, this);
        }
    }

    /// <summary>
    /// Turns a spawned car into the local player's car: name, tag, colour, indicator, camera
    /// targets, grid slot and rain effect. It ends by storing the car in Global.autoPlayer, which
    /// the camera and audio code read later.
    /// </summary>
    public virtual void setAutoPlayer(GameObject autoX, bool isSinglePlayer, int x, Participant p, GameObject rainObject, bool isForQualifiche)
    {
        if (isSinglePlayer)
        {
            autoX.name = "Auto" + x;
        }
        else
        {
            // In multiplayer the local car is named plainly "Auto" and flagged as
            // remote-controlled.
            autoX.name = "Auto";
            ((Auto)autoX.GetComponent(typeof(Auto))).remoteControlled = true;
            if (p.Player != null && !string.IsNullOrEmpty(p.Player.DisplayName))
            {
                ((TextMesh)autoX.transform.Find("Nome").GetComponent(typeof(TextMesh))).text = p.Player.DisplayName;
            }
            else
            {
                ((TextMesh)autoX.transform.Find("Nome").GetComponent(typeof(TextMesh))).text = p.DisplayName;
            }
        }
        // When it is not raining, the wet tyre texture is replaced with the dry one loaded from
        // Resources.
        if (!Global.piove)
        {
            Utility.changeMaterialTextureByName(autoX.transform.Find("modello3d"), "ruote_bagnato", Resources.Load("Textures/ruote_asciutto") as Texture);
        }
        // The "Player" tag is what attivaCambioManualeSeSelezionato, toggleIAPlayer and
        // cambiaTelecamera use to find this car.
        autoX.tag = "Player";
        // Colour index comes from the saved "indiceColoriAuto" preference and defaults to 0.
        ColoriAuto.setAutoMaterialColorByIndex(autoX, PlayerPrefs.GetInt("indiceColoriAuto", 0));
        autoX.transform.Find("Indicatore").gameObject.SetActive(true);
        ((SpriteRenderer)autoX.transform.Find("Indicatore").GetComponent(typeof(SpriteRenderer))).color = Color.white;
        ((IAAuto)autoX.GetComponent(typeof(IAAuto))).enabled = false;
        ((SmoothFollow)GameObject.Find("CameraMap").GetComponent(typeof(SmoothFollow))).target = autoX.transform.Find("PosizioneCameraMap");
        // The main camera follows the car through whichever follow script is enabled,
        // SmoothFollowMine first, then SmoothFollow; if neither is enabled the camera is parented
        // to the car so it moves rigidly with it.
        if (((SmoothFollowMine)this.cameraMain.GetComponent(typeof(SmoothFollowMine))).enabled)
        {
            ((SmoothFollowMine)this.cameraMain.GetComponent(typeof(SmoothFollowMine))).target = autoX.transform.Find("PosizioneCamera");
        }
        else
        {
            if (((SmoothFollow)this.cameraMain.GetComponent(typeof(SmoothFollow))).enabled)
            {
                ((SmoothFollow)this.cameraMain.GetComponent(typeof(SmoothFollow))).target = autoX.transform.Find("PosizioneCamera");
            }
            else
            {
                this.cameraMain.transform.parent = autoX.transform;
            }
        }
        if (this.cameraMirror)
        {
            ((SmoothFollow)this.cameraMirror.GetComponent(typeof(SmoothFollow))).target = autoX.transform.Find("PosizioneCameraMirror");
        }
        ((Auto)autoX.GetComponent(typeof(Auto))).smoothCamera = (SmoothFollow)this.cameraMain.GetComponent(typeof(SmoothFollow));
        ((TextMesh)autoX.transform.Find("Nome").GetComponent(typeof(TextMesh))).text = string.Empty;
        // The condition groups as (not qualifying and more than one car) or multiplayer.
        // Multiplayer and multi-car races use slot "Posizione"+x; a single-car race uses
        // "Posizione20"; qualifying uses "StartQualifiche". For example, single player, not
        // qualifying, nAutoSinglePlayer 1 picks Posizione20.
        if (!isForQualifiche && Global.nAutoSinglePlayer > 1 || !(isSinglePlayer))
        {
            this.moveAutoToVettorePosizione(autoX, GameObject.Find("Posizione" + x));
        }
        else
        {
            if (!isForQualifiche && Global.nAutoSinglePlayer == 1)
            {
                this.moveAutoToVettorePosizione(autoX, GameObject.Find("Posizione20"));
            }
            else
            {
                this.moveAutoToVettorePosizione(autoX, GameObject.Find("StartQualifiche"));
            }
        }
        // The rain object is re-parented to the car and offset slightly up and forward so the
        // effect travels with it.
        if (rainObject)
        {
            rainObject.transform.SetParent(autoX.transform);
            rainObject.transform.localPosition = new Vector3(0, 0.2f, 0.3f);
        }
        ((CarGuiDisplay)autoX.GetComponent(typeof(CarGuiDisplay))).enabled = true;
        Global.autoPlayer = autoX;
    }

    /// <summary>
    /// Prepares a non-player car. In single player it gets an enabled IAAuto driver and the label
    /// stringaAuto plus its number. In multiplayer it is named after the participant ID, its IAAuto
    /// is destroyed and IAAutoMulti is added in its place.
    /// </summary>
    public virtual void setAutoOther(GameObject autoX, bool isSinglePlayer, int x, Participant p, GameObject rainObject, string stringaAuto)
    {
        if (isSinglePlayer)
        {
            autoX.name = "Auto" + x;
            ((TextMesh)autoX.transform.Find("Nome").GetComponent(typeof(TextMesh))).text = stringaAuto + " " + x;
            ((IAAuto)autoX.GetComponent(typeof(IAAuto))).enabled = true;
        }
        else
        {
            autoX.name = "Auto" + p.ParticipantId;
            UnityEngine.Object.Destroy(autoX.GetComponent(typeof(IAAuto)));
            // Prefers the player's display name and falls back to the participant's display name
            // when the player is null or the name is empty.
            if (p.Player != null && !string.IsNullOrEmpty(p.Player.DisplayName))
            {
                ((TextMesh)autoX.transform.Find("Nome").GetComponent(typeof(TextMesh))).text = p.Player.DisplayName;
            }
            else
            {
                ((TextMesh)autoX.transform.Find("Nome").GetComponent(typeof(TextMesh))).text = p.DisplayName;
            }
            autoX.AddComponent(typeof(IAAutoMulti));
        }
        if (!Global.piove)
        {
            Utility.changeMaterialTextureByName(autoX.transform.Find("modello3d"), "ruote_bagnato", Resources.Load("Textures/ruote_asciutto") as Texture);
        }
        ((Auto)autoX.GetComponent(typeof(Auto))).setCambioAutomatico(true);
        // Input, HUD and cockpit are removed because only the local player's car uses them; the
        // car is also forced to automatic gears.
        UnityEngine.Object.Destroy(autoX.GetComponent(typeof(InputManager)));
        UnityEngine.Object.Destroy(autoX.GetComponent(typeof(CarGuiDisplay)));
        UnityEngine.Object.Destroy(autoX.transform.Find("CockpitAuto").gameObject);
        autoX.transform.Find("Indicatore").gameObject.SetActive(true);
        // Other cars always take slot "Posizione"+x and get a random body colour.
        this.moveAutoToVettorePosizione(autoX, GameObject.Find("Posizione" + x));
        ColoriAuto.setRandomAutoMaterialColor(autoX);
    }

    /// <summary>
    /// Places the car on the marker with the marker's heading but no roll. The marker's own
    /// rotation is rewritten with z set to 0 before being copied, so the marker is also levelled as
    /// a side effect.
    /// </summary>
    public virtual void moveAutoToVettorePosizione(GameObject auto, GameObject posizione)
    {
        auto.transform.position = posizione.transform.position;
        int inclinazioneZ = 0;
        Quaternion rotazione = posizione.transform.rotation;
        Vector3 angoli = rotazione.eulerAngles;
        angoli.z = inclinazioneZ;
        rotazione.eulerAngles = angoli;
        posizione.transform.rotation = rotazione;
        auto.transform.rotation = posizione.transform.rotation;
    }

    /// <summary>
    /// Returns a fresh enumerator over WaitForSeconds values, suitable for StartCoroutine; each
    /// call creates a new enumerator bound to this manager.
    /// </summary>
    public virtual System.Collections.IEnumerator fineQualifiche() => new SettingsManager.FineQualificheGenerator(this).GetEnumerator();

    /// <summary>
    /// Mutes every AudioSource in the scene without changing audioEnabled, so a later
    /// updateAudioSources can restore the saved choice.
    /// </summary>
    public virtual void muteOnOpenSettings()
    {
        AudioSource[] array = (AudioSource[])UnityEngine.Object.FindObjectsOfType(typeof(AudioSource));
        for (int i = 0; i < array.Length; i++)
        {
            array[i].mute = true;
        }
    }

    /// <summary>
    /// Reads the audio choice from the "ToggleAudio" widget. It only sets the flag; nothing is
    /// muted or saved until updateAudioSources runs.
    /// </summary>
    public virtual void toggleAudio() => this.toggleAudio(((ToggleSiNo)GameObject.Find("ToggleAudio").GetComponent(typeof(ToggleSiNo))).getValue());

    public virtual void toggleAudio(bool isEnabled) => this.audioEnabled = isEnabled;

    public virtual bool checkAudioSources()
    {
        // The result is overwritten on each pass, so it reflects only the last source found; with
        // no sources it returns false.
        bool result = false;
        AudioSource[] array = (AudioSource[])UnityEngine.Object.FindObjectsOfType(typeof(AudioSource));
        for (int i = 0; i < array.Length; i++)
        {
            result = !array[i].mute;
        }
        return result;
    }

    public virtual void updateAudioSources()
    {
        AudioSource[] array = (AudioSource[])UnityEngine.Object.FindObjectsOfType(typeof(AudioSource));
        for (int i = 0; i < array.Length; i++)
        {
            array[i].mute = !this.audioEnabled;
        }
        this.saveSettings();
    }

    /// <summary>
    /// Makes only the canvas groups named "SettingsIngameWindow" block raycasts, so clicks cannot
    /// reach the other panels while settings are open.
    /// </summary>
    public virtual void bloccaAltriPanel()
    {
        CanvasGroup[] array = (CanvasGroup[])UnityEngine.Object.FindObjectsOfType(typeof(CanvasGroup));
        for (int i = 0; i < array.Length; i++)
        {
            array[i].blocksRaycasts = (array[i].gameObject.name == "SettingsIngameWindow");
        }
    }

    public virtual void toggleSterzo() => this.toggleSterzo(((UnityEngine.UI.Toggle)GameObject.Find("ToggleSterzo").GetComponent(typeof(UnityEngine.UI.Toggle))).isOn);

    /// <summary>
    /// Disabling only clears the flag and saves; enabling also switches off the accelerometer and
    /// joystick, updates the gear controls, moves the brake button and shows the steering wheel.
    /// </summary>
    public virtual void toggleSterzo(bool isEnabled)
    {
        this.sterzoEnabled = isEnabled;
        if (isEnabled)
        {
            this.accelerometroEnabled = !isEnabled;
            this.attivaCambioManualeSeSelezionato();
            // Inside this branch sterzoEnabled is true, so the brake always goes to (14.22, -1.9,
            // 0).
            GameObject.Find("freno").transform.localPosition = ((!this.sterzoEnabled) ? new Vector3(-14.50003f, -7.300027f, 0f) : new Vector3(14.21994f, -1.9f, 0f));
            ((InputAccelerometro)GameObject.Find("InputAccelerometro").GetComponent(typeof(InputAccelerometro))).enabled = !this.sterzoEnabled;
            GameObject.Find("ComandiAuto").transform.Find("Sterzo").gameObject.SetActive(this.sterzoEnabled);
            this.joystickEnabled = false;
            GameObject.Find("Joystick").transform.Find("Single Joystick").gameObject.SetActive(this.joystickEnabled);
        }
        this.saveSettings();
    }

    public virtual void toggleJoystick() => this.toggleJoystick(((UnityEngine.UI.Toggle)GameObject.Find("ToggleJoystick").GetComponent(typeof(UnityEngine.UI.Toggle))).isOn);

    /// <summary>
    /// Mirrors toggleSterzo: enabling the joystick turns off the accelerometer and steering wheel
    /// and places the brake at (14.22, -1.9, 0).
    /// </summary>
    public virtual void toggleJoystick(bool isEnabled)
    {
        this.joystickEnabled = isEnabled;
        if (isEnabled)
        {
            this.accelerometroEnabled = !isEnabled;
            this.attivaCambioManualeSeSelezionato();
            GameObject.Find("freno").transform.localPosition = ((!this.joystickEnabled) ? new Vector3(-14.50003f, -7.300027f, 0f) : new Vector3(14.21994f, -1.9f, 0f));
            ((InputAccelerometro)GameObject.Find("InputAccelerometro").GetComponent(typeof(InputAccelerometro))).enabled = !this.joystickEnabled;
            GameObject.Find("Joystick").transform.Find("Single Joystick").gameObject.SetActive(this.joystickEnabled);
            this.sterzoEnabled = false;
            GameObject.Find("ComandiAuto").transform.Find("Sterzo").gameObject.SetActive(false);
        }
        this.saveSettings();
    }

    public virtual void toggleAccelerometro() => this.toggleAccelerometro(((UnityEngine.UI.Toggle)GameObject.Find("ToggleAccelerometro").GetComponent(typeof(UnityEngine.UI.Toggle))).isOn);

    /// <summary>
    /// Enabling the accelerometer turns off joystick and steering wheel. The rest runs even when
    /// disabling: camera tilt follows ruotaCamera only while the accelerometer is on, and the
    /// camera-tilt toggle is shown only then. toggleCambioAutomatico and toggleRuotaCamera call
    /// this to re-apply the layout.
    /// </summary>
    public virtual void toggleAccelerometro(bool isEnabled)
    {
        this.accelerometroEnabled = isEnabled;
        if (isEnabled)
        {
            this.attivaCambioManualeSeSelezionato();
            // The condition reduces to accelerometer on and automatic gears: then the brake goes
            // to (-14.5, -7.3, 0), otherwise to (14.22, -1.9, 0). For example, accelerometer on
            // with manual gears gives the second position.
            GameObject.Find("freno").transform.localPosition = ((!(!this.accelerometroEnabled || (this.accelerometroEnabled && !this.cambioAutomatico))) ? new Vector3(-14.50003f, -7.300027f, 0f) : new Vector3(14.21994f, -1.9f, 0f));
            ((InputAccelerometro)GameObject.Find("InputAccelerometro").GetComponent(typeof(InputAccelerometro))).enabled = this.accelerometroEnabled;
            this.joystickEnabled = false;
            GameObject.Find("Joystick").transform.Find("Single Joystick").gameObject.SetActive(false);
            this.sterzoEnabled = false;
            GameObject.Find("ComandiAuto").transform.Find("Sterzo").gameObject.SetActive(false);
        }
        if (((SmoothFollowMine)this.cameraMain.GetComponent(typeof(SmoothFollowMine))).enabled)
        {
            ((SmoothFollowMine)this.cameraMain.GetComponent(typeof(SmoothFollowMine))).rotateOnInclination = this.ruotaCamera;
        }
        if (((RotateCameraAccordingToAccelerometer)this.cameraMain.GetComponent(typeof(RotateCameraAccordingToAccelerometer))).enabled)
        {
            ((RotateCameraAccordingToAccelerometer)this.cameraMain.GetComponent(typeof(RotateCameraAccordingToAccelerometer))).rotateOnInclination = ((!isEnabled) ? isEnabled : this.ruotaCamera);
        }
        this.toggleRuotaCameraObject.SetActive(isEnabled);
        this.saveSettings();
    }

    /// <summary>
    /// Stores the choice, then re-runs the parameterless toggleAccelerometro, which re-reads the
    /// accelerometer UI toggle and so updates gear buttons, brake position and saved settings.
    /// </summary>
    public virtual void toggleCambioAutomatico(bool isEnabled)
    {
        this.cambioAutomatico = isEnabled;
        this.toggleAccelerometro();
    }

    public virtual void toggleRuotaCamera(bool isEnabled)
    {
        this.ruotaCamera = isEnabled;
        this.toggleAccelerometro();
    }

    /// <summary>
    /// The automatic-gear toggle is shown and made interactive only while the "ToggleAccelerometro"
    /// UI toggle is on. Manual shifting is on only when the accelerometer is enabled and
    /// cambioAutomatico is false; the up/down shift buttons follow it. It needs a "Player"-tagged
    /// car with an Auto component.
    /// </summary>
    public virtual void attivaCambioManualeSeSelezionato()
    {
        ((ToggleSiNo)this.toggleCambioAutomaticoObject.GetComponent(typeof(ToggleSiNo))).setInteractable(((UnityEngine.UI.Toggle)GameObject.Find("ToggleAccelerometro").GetComponent(typeof(UnityEngine.UI.Toggle))).isOn);
        this.toggleCambioAutomaticoObject.SetActive(((UnityEngine.UI.Toggle)GameObject.Find("ToggleAccelerometro").GetComponent(typeof(UnityEngine.UI.Toggle))).isOn);
        bool cambioManuale = this.accelerometroEnabled;
        if (cambioManuale)
        {
            cambioManuale = !this.cambioAutomatico;
        }
        ((Auto)GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(Auto))).setCambioAutomatico(!cambioManuale);
        this.cambioUp.SetActive(cambioManuale);
        this.cambioDown.SetActive(cambioManuale);
    }

    public virtual void toggleIAPlayer() => this.toggleIAPlayer(((ToggleSiNo)GameObject.Find("ToggleIAPlayer").GetComponent(typeof(ToggleSiNo))).getValue());

    /// <summary>
    /// Applies the AI-driver flag to the player car's IAAuto if a "Player"-tagged object exists;
    /// the flag is saved either way.
    /// </summary>
    public virtual void toggleIAPlayer(bool isEnabled)
    {
        this.IAPlayerEnabled = isEnabled;
        if (GameObject.FindGameObjectWithTag("Player"))
        {
            ((IAAuto)GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(IAAuto))).enabled = isEnabled;
        }
        this.saveSettings();
    }

    /// <summary>
    /// Reads each flag as the string "true". Defaults when no key is stored: audio, accelerometer,
    /// automatic gears and camera tilt on; steering wheel, joystick and AI player off.
    /// </summary>
    public virtual void loadSettings()
    {
        this.audioEnabled = (PlayerPrefs.GetString("Audio", "true") == "true");
        this.sterzoEnabled = (PlayerPrefs.GetString("Sterzo", "false") == "true");
        this.joystickEnabled = (PlayerPrefs.GetString("Joystick", "false") == "true");
        this.accelerometroEnabled = (PlayerPrefs.GetString("Accelerometro", "true") == "true");
        this.IAPlayerEnabled = (PlayerPrefs.GetString("IAPlayer", "false") == "true");
        this.cambioAutomatico = (PlayerPrefs.GetString("cambioAutomatico", "true") == "true");
        this.ruotaCamera = (PlayerPrefs.GetString("ruotaCamera", "true") == "true");
    }

    /// <summary>
    /// Pushes current field values into the widgets. Only "ToggleIAPlayer" is checked for existence
    /// first. The sensitivity slider is set from Global.modificatoreAccelerometro.
    /// </summary>
    public virtual void updateGUIWithSettings()
    {
        ((ToggleSiNo)GameObject.Find("ToggleAudio").GetComponent(typeof(ToggleSiNo))).setValue(this.audioEnabled);
        ((UnityEngine.UI.Toggle)GameObject.Find("ToggleSterzo").GetComponent(typeof(UnityEngine.UI.Toggle))).isOn = this.sterzoEnabled;
        ((UnityEngine.UI.Toggle)GameObject.Find("ToggleJoystick").GetComponent(typeof(UnityEngine.UI.Toggle))).isOn = this.joystickEnabled;
        ((UnityEngine.UI.Toggle)GameObject.Find("ToggleAccelerometro").GetComponent(typeof(UnityEngine.UI.Toggle))).isOn = this.accelerometroEnabled;
        if (GameObject.Find("ToggleIAPlayer"))
        {
            ((ToggleSiNo)GameObject.Find("ToggleIAPlayer").GetComponent(typeof(ToggleSiNo))).setValue(this.IAPlayerEnabled);
        }
        ((ToggleSiNo)this.toggleCambioAutomaticoObject.GetComponent(typeof(ToggleSiNo))).setValue(this.cambioAutomatico);
        ((UnityEngine.UI.Slider)GameObject.Find("SliderSensibilitaAccelerometro").GetComponent(typeof(UnityEngine.UI.Slider))).value = Global.modificatoreAccelerometro;
        ((ToggleSiNo)this.toggleRuotaCameraObject.GetComponent(typeof(ToggleSiNo))).setValue(this.ruotaCamera);
    }

    /// <summary>
    /// Writes all seven flags under the keys loadSettings reads and flushes them to disk with
    /// PlayerPrefs.Save. Camera choice and accelerometer sensitivity are stored by their own
    /// methods.
    /// </summary>
    public virtual void saveSettings()
    {
        PlayerPrefs.SetString("Audio", (!this.audioEnabled) ? "false" : "true");
        PlayerPrefs.SetString("Sterzo", (!this.sterzoEnabled) ? "false" : "true");
        PlayerPrefs.SetString("Joystick", (!this.joystickEnabled) ? "false" : "true");
        PlayerPrefs.SetString("Accelerometro", (!this.accelerometroEnabled) ? "false" : "true");
        PlayerPrefs.SetString("IAPlayer", (!this.IAPlayerEnabled) ? "false" : "true");
        PlayerPrefs.SetString("cambioAutomatico", (!this.cambioAutomatico) ? "false" : "true");
        PlayerPrefs.SetString("ruotaCamera", (!this.ruotaCamera) ? "false" : "true");
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Shows a localized confirmation dialog that calls mainMenu on confirm; null is passed as the
    /// third argument.
    /// </summary>
    public virtual void domandaMainMenu() => ModalDialog.visualizzaDialog(LinguaManager.recuperaTesto("[vaiAMainMenu]"), new ConfirmCallback(this.mainMenu), null);

    public virtual void domandaRestart() => ModalDialog.visualizzaDialog(LinguaManager.recuperaTesto("[riavviaCorsa]"), new ConfirmCallback(this.restart), null);

    /// <summary>
    /// Leaves any multiplayer room first and clears the flag, sets postGara, and restores
    /// Time.timeScale to 1 so the menu scene does not start with time scaled.
    /// </summary>
    public virtual void mainMenu()
    {
        if (Global.multiplayerEnabled)
        {
            MultiplayerServices.getInstance().leaveRoom();
            Global.multiplayerEnabled = false;
        }
        Global.postGara = true;
        Time.timeScale = 1f;
        Application.LoadLevel("MainMenu");
    }

    /// <summary>
    /// Random.Range with int bounds excludes the maximum, so the index is 0 to 8, each picking one
    /// of nine colours.
    /// </summary>
    public virtual Color randomColor()
    {
        Color colore = new Color();
        int indice = UnityEngine.Random.Range(0, 9);
        if (indice == 0)
        {
            colore = Color.black;
        }
        else if (indice == 1)
        {
            colore = Color.blue;
        }
        else if (indice == 2)
        {
            colore = Color.cyan;
        }
        else if (indice == 3)
        {
            colore = Color.gray;
        }
        else if (indice == 4)
        {
            colore = Color.green;
        }
        else if (indice == 5)
        {
            colore = Color.magenta;
        }
        else if (indice == 6)
        {
            colore = Color.red;
        }
        else if (indice == 7)
        {
            colore = Color.white;
        }
        else if (indice == 8)
        {
            colore = Color.yellow;
        }
        else
        {
            colore = Color.white;
        }
        return colore;
    }

    /// <summary>
    /// Sets both the standard material colour and the shader property "_MainColor" on the body mesh
    /// under "modello3d/f1/Scocca".
    /// </summary>
    public virtual void changeAutoColor(GameObject auto, Color colore)
    {
        auto.transform.Find("modello3d/f1").Find("Scocca").renderer.material.color = colore;
        auto.transform.Find("modello3d/f1").Find("Scocca").renderer.material.SetColor("_MainColor", colore);
    }

    /// <summary>
    /// Switches the main camera to a preset. Passing -1 advances to the next view; any other value
    /// selects it directly. Index 1 is the car camera, 2 first person, and any other value the
    /// default view, after which the index resets to 0. For example, from 2, Tab gives 3, which
    /// falls to default and becomes 0, so views cycle 0, 1, 2, 0.
    /// </summary>
    public virtual void cambiaTelecamera(int telecameraSceltaNInput)
    {
        // Captures the original volumes once; the negated comparison also catches NaN, not just
        // the -1 sentinel or 0.
        if (this.volumeStandard == 0f || !(this.volumeStandard >= 0f))
        {
            this.volumeStandard = Global.autoPlayer.audio.volume;
        }
        if (this.volumeStandardMarcia == 0f || !(this.volumeStandardMarcia >= 0f))
        {
            this.volumeStandardMarcia = Global.autoPlayer.transform.Find("SuonoMarcia").audio.volume;
        }
        if (!this.casco)
        {
            this.casco = GameObject.FindGameObjectWithTag("Player").transform.Find("modello3d/f1/Casco").gameObject;
        }
        if (telecameraSceltaNInput != -1)
        {
            this.telecameraSceltaN = telecameraSceltaNInput;
        }
        else
        {
            this.telecameraSceltaN++;
        }
        GameObject telecamera = this.cameraMain;
        if (this.telecameraSceltaN == 1)
        {
            this.telecameraScelta = Global.cameraCar;
            this.telecameraPosition = Global.cameraCarPosition;
            this.telecameraEulerRotation = Global.cameraCarEulerRotation;
        }
        else
        {
            if (this.telecameraSceltaN == 2)
            {
                this.telecameraScelta = Global.cameraPrimaPersona;
                this.telecameraPosition = Global.cameraPrimaPersonaPosition;
                this.telecameraEulerRotation = Global.cameraPrimaPersonaEulerRotation;
            }
            else
            {
                this.telecameraScelta = Global.cameraDefault;
                this.telecameraPosition = Global.cameraDefaultPosition;
                this.telecameraEulerRotation = Global.cameraDefaultEulerRotation;
                this.telecameraSceltaN = 0;
            }
        }
        // Follow-script cameras take distance, height and field of view from the preset; a camera
        // parented to the car instead gets the preset's local position and rotation, and that
        // position is published in Global.telecameraPosition.
        if (((SmoothFollowMine)telecamera.GetComponent(typeof(SmoothFollowMine))).enabled)
        {
            ((SmoothFollowMine)telecamera.GetComponent(typeof(SmoothFollowMine))).distance = this.telecameraScelta[0];
            ((SmoothFollowMine)telecamera.GetComponent(typeof(SmoothFollowMine))).height = this.telecameraScelta[1];
            telecamera.camera.fieldOfView = this.telecameraScelta[2];
        }
        else
        {
            if (((SmoothFollow)telecamera.GetComponent(typeof(SmoothFollow))).enabled)
            {
                ((SmoothFollow)telecamera.GetComponent(typeof(SmoothFollow))).distance = this.telecameraScelta[0];
                ((SmoothFollow)telecamera.GetComponent(typeof(SmoothFollow))).height = this.telecameraScelta[1];
                telecamera.camera.fieldOfView = this.telecameraScelta[2];
            }
            else
            {
                Quaternion rotazione = telecamera.transform.localRotation;
                rotazione.eulerAngles = this.telecameraEulerRotation;
                telecamera.transform.localRotation = rotazione;
                telecamera.transform.localPosition = this.telecameraPosition;
                telecamera.camera.fieldOfView = this.telecameraScelta[2];
                Global.telecameraPosition = this.telecameraPosition;
            }
        }
        // Outside the default view the engine is played at half and the gear sound at a third of
        // the captured volume, e.g. 0.8 becomes 0.4 and 0.27.
        Global.autoPlayer.audio.volume = ((this.telecameraSceltaN == 0) ? this.volumeStandard : (this.volumeStandard / 2f));
        Global.autoPlayer.transform.Find("SuonoMarcia").audio.volume = ((this.telecameraSceltaN == 0) ? this.volumeStandardMarcia : (this.volumeStandardMarcia / 3f));
        // The helmet is hidden only in the first-person view (index 2); the chosen index is saved
        // as "telecameraScelta".
        this.casco.SetActive(this.telecameraSceltaN != 2);
        PlayerPrefs.SetInt("telecameraScelta", this.telecameraSceltaN);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Copies the slider value into the global sensitivity and stores it under
    /// "modificatoreAccelerometro", without calling PlayerPrefs.Save.
    /// </summary>
    public virtual void updateSensibilitaAccelerometro()
    {
        Global.modificatoreAccelerometro = ((UnityEngine.UI.Slider)GameObject.Find("SliderSensibilitaAccelerometro").GetComponent(typeof(UnityEngine.UI.Slider))).value;
        PlayerPrefs.SetFloat("modificatoreAccelerometro", Global.modificatoreAccelerometro);
    }

    /// <summary>
    /// Escape is ignored in multiplayer or while a modal dialog is open. Otherwise it opens
    /// settings, or, if they are already open, asks whether to return to the main menu. Tab cycles
    /// camera views.
    /// </summary>
    public virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && (!Global.multiplayerEnabled && !ModalDialog.aperta))
        {
            if (this.settingsAperto)
            {
                this.domandaMainMenu();
            }
            else
            {
                this.openSettings();
            }
        }
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            this.cambiaTelecamera(-1);
        }
    }

    [Serializable()]
    internal sealed partial class FineQualificheGenerator : GenericGenerator<WaitForSeconds>
    {
        /// <summary>
        /// Manager whose state the produced enumerators act on.
        /// </summary>
        internal SettingsManager Owner;

        public FineQualificheGenerator(SettingsManager self_) => this.Owner = self_;

        /// <summary>
        /// Each enumeration gets its own enumerator bound to the same owner.
        /// </summary>
        public override System.Collections.Generic.IEnumerator<WaitForSeconds> GetEnumerator() => new SettingsManager.FineQualificheGenerator.FineQualificheEnumerator(this.Owner);

        [Serializable()]
        internal sealed partial class FineQualificheEnumerator : GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
        {
            /// <summary>
            /// Manager this enumerator acts on, passed in by the generator.
            /// </summary>
            internal SettingsManager Owner;

            public FineQualificheEnumerator(SettingsManager self_)
            {
                this.Owner = self_;
            }
        }
    }
}
