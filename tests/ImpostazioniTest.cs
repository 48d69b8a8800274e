/*
 * Exercises the settings manager, car liveries and the in-race settings window through whole-scene
 * tests. Each test starts a scene with Aiuto.Avvia or Scena.Costruisci, drives it with simulated
 * keys, widget values and frame steps, and then checks both live objects and the values written to
 * PlayerPrefs. Persistence checks save, reassign Application.persistentDataPath to itself as a new
 * start, and then reload and compare. Several tests overwrite fields in memory before loading, so
 * only the stored values can make the asserts pass.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ImpostazioniTest
{
    [Fact]
    public void ImpostazioniSalvateSopravvivonoAUnNuovoAvvio()
    {
        // A fresh start must have audio, tilt, automatic gears and camera rotation on, and wheel,
        // joystick and player AI off; the reload later is judged against these defaults.
        var settings = Aiuto.Avvia("prove");
        Assert.True(settings.audioEnabled && settings.accelerometroEnabled && settings.cambioAutomatico && settings.ruotaCamera);
        Assert.False(settings.sterzoEnabled || settings.joystickEnabled || settings.IAPlayerEnabled);
        // Three fields are moved away from their defaults, so a saved value can be told apart from
        // a default one.
        settings.audioEnabled = false;
        settings.joystickEnabled = true;
        settings.cambioAutomatico = false;
        settings.saveSettings();
        // a new start of the program reads PlayerPrefs from its file again
        Application.persistentDataPath = Application.persistentDataPath;
        // Memory is set to the opposite values before loading, so the asserts below pass only if
        // loadSettings overwrites them from storage.
        settings.audioEnabled = settings.cambioAutomatico = true;
        settings.joystickEnabled = false;
        settings.loadSettings();
        Assert.False(settings.audioEnabled);
        Assert.True(settings.joystickEnabled);
        Assert.False(settings.cambioAutomatico);
        // The untouched tilt flag must keep its default after the reload.
        Assert.True(settings.accelerometroEnabled);
    }

    [Fact]
    public void LivreaPersonalizzataSalvataRilettaEAzzerata()
    {
        Aiuto.Avvia("prove");
        var texture = new Texture2D(4, 2);
        texture.SetPixel(3, 1, Color.red);
        // Slot 2 is reset first, so the check does not depend on a livery left over from an
        // earlier run.
        ColoriAuto.ResetTexture(2);
        Assert.False(ColoriAuto.isCustomized(2));
        ColoriAuto.SaveTexture(texture, 2);
        Assert.True(ColoriAuto.isCustomized(2));
        // Customisation is tracked per slot: saving slot 2 leaves slot 3 unmarked.
        Assert.False(ColoriAuto.isCustomized(3));
        var risorsa = Resources.Load("CarTextures/TextureAuto_RedBull") as Texture2D;
        var letta = ColoriAuto.RetrieveTexture(risorsa, 2);
        // With a texture saved, the resource passed in is not returned; a separate 4-wide texture
        // with the red pixel at (3,1) comes back instead.
        Assert.NotSame(risorsa, letta);
        Assert.Equal(4, letta.width);
        Assert.Equal(Color.red, letta.GetPixel(3, 1));
        // a car painted with that set wears the saved texture
        ColoriAuto.setAutoMaterialColorByIndex(Global.autoPlayer, 2);
        // The body's main texture is read back to confirm that the saved pixel reached the
        // player's model.
        var scocca = (Texture2D)Aiuto.Player.transform.Find("modello3d/f1/Scocca").renderer.material.mainTexture;
        Assert.Equal(Color.red, scocca.GetPixel(3, 1));
        ColoriAuto.ResetTexture(2);
        Assert.False(ColoriAuto.isCustomized(2));
        // After the reset, the same resource object that was passed in is handed back.
        Assert.Same(risorsa, ColoriAuto.RetrieveTexture(risorsa, 2));
        // Index 7 is expected to carry the name Custom.
        Assert.Equal("Custom", ColoriAuto.getTextureNameByIndex(7));
    }

    [Fact]
    public void AudioCambioManualeEGuidaIA()
    {
        var settings = Aiuto.Avvia("prove");
        settings.openSettings();
        Aiuto.Trova<ToggleSiNo>("ToggleAudio").setValue(false);
        // Setting the widget alone is not enough: toggleAudio applies and stores the choice, and
        // updateAudioSources then leaves every AudioSource in the scene muted.
        settings.toggleAudio();
        settings.updateAudioSources();
        Assert.All(Object.FindObjectsOfType(typeof(AudioSource)), a => Assert.True(((AudioSource)a).mute));
        // The choice is stored as a string, so the fallback "true" would show up if nothing had
        // been written.
        Assert.Equal("false", PlayerPrefs.GetString("Audio", "true"));

        // manual gears only with tilt steering: the gear buttons appear and the car stops shifting
        Assert.False(settings.cambioUp.activeSelf);
        // Tilt is on by default, so turning automatic gears off here shows both gear buttons and
        // stops the engine from shifting by itself.
        settings.toggleCambioAutomatico(false);
        Assert.True(settings.cambioUp.activeSelf && settings.cambioDown.activeSelf);
        Assert.False(Aiuto.Player.engine.cambioAutomatico);
        // The brake control is expected at this exact local position once the gear buttons are
        // shown.
        Assert.Equal(new Vector3(14.21994f, -1.9f, 0f), GameObject.Find("freno").transform.localPosition);
        Aiuto.Trova<UnityEngine.UI.Toggle>("ToggleSterzo").isOn = true;
        // Choosing the wheel turns tilt off and disables the InputAccelerometro component, and
        // with tilt gone the gears go back to automatic.
        settings.toggleSterzo();
        Assert.True(GameObject.Find("STERZO_DX"));
        Assert.False(settings.accelerometroEnabled);
        Assert.False(Aiuto.Trova<InputAccelerometro>("InputAccelerometro").enabled);
        // without tilt the gears are automatic again, from the wheel and from the joystick
        Assert.False(settings.cambioUp.activeSelf);
        Assert.True(Aiuto.Player.engine.cambioAutomatico);
        // Turning tilt back on shows the gear buttons again; choosing the joystick then hides them
        // and the engine shifts by itself.
        settings.toggleAccelerometro(true);
        Assert.True(settings.cambioUp.activeSelf);
        settings.toggleJoystick(true);
        Assert.False(settings.cambioUp.activeSelf);
        Assert.True(Aiuto.Player.engine.cambioAutomatico);

        Aiuto.Trova<ToggleSiNo>("ToggleIAPlayer").setValue(true);
        // As with audio, the widget is set first and toggleIAPlayer applies it, enabling the
        // player's IAAuto and storing "true".
        settings.toggleIAPlayer();
        Assert.True(Aiuto.Player.GetComponent<IAAuto>().enabled);
        Assert.Equal("true", PlayerPrefs.GetString("IAPlayer", "false"));
    }

    [Fact]
    public void EscapeApreLeImpostazioniPoiChiedeIlMenuERiavvio()
    {
        var settings = Aiuto.Avvia("prove");
        // The key is held for exactly one frame, so the handler sees a single press.
        Input.PressKey(KeyCode.Escape);
        Loop.RunFrames(1);
        Input.ReleaseKey(KeyCode.Escape);
        // An open window pauses time and mutes the player's sound; only the settings window takes
        // clicks, while the controls panel ignores them.
        Assert.True(settings.settingsAperto);
        Assert.True(GameObject.Find("SettingsIngameWindow"));
        Assert.Equal(0, Time.timeScale);
        Assert.True(Aiuto.Player.GetComponent<AudioSource>().mute);
        Assert.True(Aiuto.Trova<CanvasGroup>("SettingsIngameWindow").blocksRaycasts);
        Assert.False(Aiuto.Trova<CanvasGroup>("PanelComandi").blocksRaycasts);

        // A second Escape while the window is open asks about the main menu instead of closing the
        // window.
        Input.PressKey(KeyCode.Escape);
        Loop.RunFrames(1);
        Input.ReleaseKey(KeyCode.Escape);
        Assert.True(ModalDialog.aperta);
        Assert.Equal("Tornare al menu principale?", ModalDialog.istanza.testo.text);
        // Answering no closes the dialog and stays in the race scene.
        ModalDialog.istanza.premiNo();
        Assert.False(ModalDialog.aperta);
        Assert.Equal("Gara", Application.loadedLevelName);

        // audio off and a new sensitivity in the window, then its close button: the race goes on
        Aiuto.Trova<ToggleSiNo>("ToggleAudio").setValue(false);
        settings.toggleAudio();
        Aiuto.Trova<UnityEngine.UI.Slider>("SliderSensibilitaAccelerometro").value = 0.4f;
        settings.updateSensibilitaAccelerometro();
        // Closing hands clicks back to the controls panel and keeps the audio choice, and the car
        // still responds: one second of A must move it more than one unit.
        settings.closeSettings();
        Assert.False(settings.settingsAperto);
        Assert.False(GameObject.Find("SettingsIngameWindow"));
        Assert.True(Aiuto.Trova<CanvasGroup>("PanelComandi").blocksRaycasts);
        Assert.All(Object.FindObjectsOfType(typeof(AudioSource)), a => Assert.True(((AudioSource)a).mute));
        var partenza = Aiuto.Player.transform.position;
        Input.PressKey(KeyCode.A);
        Loop.RunSeconds(1);
        Input.ReleaseKey(KeyCode.A);
        Assert.True(Vector3.Distance(partenza, Aiuto.Player.transform.position) > 1);

        // Answering yes to the restart question reloads the race with time back at full speed.
        settings.domandaRestart();
        Assert.Equal("Ricominciare la corsa?", ModalDialog.istanza.testo.text);
        ModalDialog.istanza.premiSi();
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("Gara", Application.loadedLevelName);

        // Leaving for the main menu must also set Global.postGara.
        settings.domandaMainMenu();
        ModalDialog.istanza.premiSi();
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.True(Global.postGara);

        // a new start on the same data reads both choices
        Global.modificatoreAccelerometro = 1;
        Application.persistentDataPath = Application.persistentDataPath;
        settings = Scena.Costruisci("prove");
        Loop.RunFrames(1);
        Assert.False(settings.audioEnabled);
        Assert.True(Aiuto.Player.GetComponent<AudioSource>().mute);
        Assert.Equal(0.4f, Global.modificatoreAccelerometro);
    }

    [Fact]
    public void TabCambiaVistaConVolumiCascoESalvataggio()
    {
        var settings = Aiuto.Avvia("prove");
        var camera = Aiuto.Trova<SmoothFollowMine>("CameraMain");
        var motore = Global.autoPlayer.GetComponent<AudioSource>();
        var marcia = Global.autoPlayer.transform.Find("SuonoMarcia").GetComponent<AudioSource>();
        var casco = Global.autoPlayer.transform.Find("modello3d/f1/Casco").gameObject;
        // Before any Tab press, the camera distance must match the first entry of the default
        // view's array.
        Assert.Equal(Global.cameraDefault[0], camera.distance);
        // Three Tab presses cycle through views 1, 2 and back to 0; each view must apply the
        // height and field of view from its own Global array.
        foreach (var (vista, valori) in new[] { (1, Global.cameraCar), (2, Global.cameraPrimaPersona), (0, Global.cameraDefault) })
        {
            Input.PressKey(KeyCode.Tab);
            Loop.RunFrames(1);
            Input.ReleaseKey(KeyCode.Tab);
            Assert.Equal(vista, settings.telecameraSceltaN);
            Assert.Equal(valori[1], camera.height);
            Assert.Equal(valori[2], camera.camera.fieldOfView);
            // Outside the default view the engine plays at half volume and the gear sound at a
            // third, compared to 4 decimals.
            Assert.Equal(vista == 0 ? 1 : 0.5f, motore.volume);
            Assert.Equal(vista == 0 ? 1 : 1 / 3f, marcia.volume, 4);
            // The helmet is hidden only in view 2, and each choice is written to PlayerPrefs at
            // once.
            Assert.Equal(vista != 2, casco.activeSelf);
            Assert.Equal(vista, PlayerPrefs.GetInt("telecameraScelta", -1));
        }
        // Choosing view 2 directly must survive a rebuild of the scene on the same data.
        settings.cambiaTelecamera(2);
        Application.persistentDataPath = Application.persistentDataPath;
        Scena.Costruisci("prove");
        Loop.RunFrames(1);
        Assert.Equal(2, GameObject.Find("Settings").GetComponent<SettingsManager>().telecameraSceltaN);
    }

    [Fact]
    public void LivreeStratoDelleAutoAvversarieEVerde()
    {
        // The race starts with 4 cars and indiceColoriAuto preset to 3, and the player's Williams
        // livery is read from its f1_LP model.
        Aiuto.Avvia("gara", 4, () => PlayerPrefs.SetInt("indiceColoriAuto", 3));
        Assert.Equal("TextureAuto_Williams", Aiuto.Player.transform.Find("modello3d/f1_LP/Scocca").renderer.material.mainTexture.name);
        for (int i = 1; i <= 3; i++)
        {
            string livrea = Aiuto.Auto(i).transform.Find("modello3d/f1/Scocca/Ali").renderer.material.mainTexture.name;
            // An opponent's livery name, with its prefix removed, must be one of the names in
            // arrayNomiSetColori.
            Assert.Contains(livrea.Substring("TextureAuto_".Length), ColoriAuto.arrayNomiSetColori);
            // Opponents' helmets sit on the Ignore Raycast layer, while the player's stays on
            // layer 0.
            Assert.Equal(LayerMask.NameToLayer("Ignore Raycast"), Aiuto.Auto(i).transform.Find("modello3d/f1/Casco").gameObject.layer);
        }
        Assert.Equal(0, Aiuto.Player.transform.Find("modello3d/f1/Casco").gameObject.layer);
        Assert.Equal(Color.green, GameObject.Find("Prato").renderer.material.color);
    }
}
