/*
 * Drives the player's car with simulated touches, tilt and a joystick, then checks the pedals, the
 * steering angle and the camera roll. Each test starts a practice scene through Aiuto.Avvia.
 * Preferences go in its callback so they are in place before the first frame. Touch points are the
 * x and y of named scene objects.
 */
using TouchScript;
using UnityEngine;
using Xunit;

public class ComandiTest
{
    static Vector2 Punto(string nome) { var p = GameObject.Find(nome).transform.position; return new Vector2(p.x, p.y); }

    [Fact]
    public void PedaliESterzoAlTocco()
    {
        Aiuto.Avvia("prove", 0, () => PlayerPrefs.SetString("Sterzo", "true"));
        var auto = Aiuto.Player;
        var touch = TouchManager.Instance;
        touch.Press(0, Punto("acceleratore"));
        Assert.True(auto.engine.accelera);
        // sliding onto the brake switches pedal; off both releases them
        touch.Move(0, Punto("freno"));
        Assert.False(auto.engine.accelera);
        Assert.True(auto.engine.frena);
        // The point (0, 40) is expected to lie on neither pedal, so moving there lifts both.
        touch.Move(0, new Vector2(0, 40));
        Assert.False(auto.engine.accelera || auto.engine.frena);
        touch.Release(0);

        // one finger holds the throttle while the other steers right: faster and turning at once
        touch.Press(0, Punto("acceleratore"));
        touch.Press(1, Punto("STERZO_DX"));
        // Full right steering reads 90, and full left reads -90 further down.
        Assert.Equal(90, auto.sterzata);
        float rotta = auto.transform.eulerAngles.y, velocita = auto.engine.velocita;
        Loop.RunSeconds(1);
        Assert.True(auto.engine.velocita > velocita + 10);
        Assert.True(Utility.aggiustaAngolo(auto.transform.eulerAngles.y - rotta) > 5);
        // lifting the steering finger straightens the car, the throttle stays held
        touch.Release(1);
        Assert.Equal(0, auto.sterzata);
        Assert.True(auto.engine.accelera);
        touch.Release(0);
        Assert.False(auto.engine.accelera);

        // One finger slides from the right button to the left one and flips the sign of the angle.
        // Moving it off both buttons returns the angle to zero even before release.
        touch.Press(1, Punto("STERZO_DX"));
        touch.Move(1, Punto("STERZO_SX"));
        Assert.Equal(-90, auto.sterzata);
        touch.Move(1, new Vector2(0, 40));
        Assert.Equal(0, auto.sterzata);
        touch.Release(1);
        Assert.Equal(0, auto.sterzata);
    }

    [Fact]
    public void InclinazioneSoloSuAndroidConSensibilitaERotazioneTelecamera()
    {
        var settings = Aiuto.Avvia("prove");
        var auto = Aiuto.Player;
        Input.acceleration = new Vector3(0.5f, 0, 0);
        Loop.RunSeconds(1);
        // A 0.5 tilt gives no steering while the platform is the Linux one set by Aiuto.Avvia.
        Assert.Equal(0, auto.sterzata);

        Application.platform = RuntimePlatform.Android;
        Loop.RunFrames(1);
        // One frame after switching to Android, steering has covered 0.2 of the way to 45. After a
        // second it reaches 45, and it doubles to 90 when the sensitivity goes from 1 to 2.
        Assert.InRange(auto.sterzata, 0.2f * 45 - 0.01f, 0.2f * 45 + 0.01f);
        Loop.RunSeconds(1);
        Assert.InRange(auto.sterzata, 44.9f, 45);
        var camera = GameObject.Find("CameraMain").transform;
        // A roll of 315 is -45 as eulerAngles reports it, in 0 to 360, which matches the steering.
        Assert.InRange(camera.eulerAngles.z, 314.9f, 315.1f);

        settings.openSettings();
        Aiuto.Trova<UnityEngine.UI.Slider>("SliderSensibilitaAccelerometro").value = 2;
        settings.updateSensibilitaAccelerometro();
        Loop.RunFrames(1);
        Assert.InRange(auto.sterzata, 89.9f, 90);
        settings.toggleRuotaCamera(false);
        Loop.RunFrames(1);
        // With camera rotation off the roll returns to zero, and the new sensitivity is also
        // stored in PlayerPrefs.
        Assert.InRange(camera.eulerAngles.z, -0.1f, 0.1f);
        Assert.Equal(2, PlayerPrefs.GetFloat("modificatoreAccelerometro", 1));
    }

    [Fact]
    public void JoystickSostituisceLeFreccieEDimensionatoSulloSchermo()
    {
        Aiuto.Avvia("prove", 0, () => PlayerPrefs.SetString("Joystick", "true"));
        var joystick = GameObject.Find("Single Joystick");
        Assert.InRange(joystick.transform.localScale.x, 0.0959f, 0.0961f);
        Assert.InRange(joystick.transform.localScale.y, 0.1631f, 0.1633f);
        Assert.InRange(joystick.transform.position.x, 0.1066f, 0.1067f);
        // The right arrow is held, but steering follows the joystick's x. Worked through: -0.4
        // times the full 90 gives the expected -36.
        joystick.GetComponent<Joystick>().position = new Vector2(-0.4f, 0.2f);
        Input.PressKey(KeyCode.RightArrow);
        Loop.RunFrames(1);
        Assert.InRange(Aiuto.Player.sterzata, -36.01f, -35.99f);
        // The tilt input is switched off when the joystick is in use.
        Assert.False(GameObject.Find("InputAccelerometro").GetComponent<InputAccelerometro>().enabled);
    }
}
