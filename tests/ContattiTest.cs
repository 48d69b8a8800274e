/*
 * Checks how cars in a race scene behave on contact and on the track. It covers a rear-end hit, a
 * stopped car put back on the track, rain effects, model detail by distance from the camera, and
 * following a sloped surface. Each test builds the scene through Aiuto.Avvia, usually with the
 * start lights bypassed. It then places cars directly and advances the simulation by frames or
 * simulated seconds.
 */
using UnityEngine;
using Xunit;

public class ContattiTest
{
    [Fact]
    public void UrtoDavantiRallentaSpintaDaDietroAccelera()
    {
        Aiuto.Avvia("gara", 2, () => Global.bypassaSemaforo = true);
        var dietro = Aiuto.Auto(1);
        // With its AI off, the rear car's speed changes only through the contact.
        dietro.GetComponent<IAAuto>().enabled = false;
        // The cars are 4.6 apart on one line, both heading 90, so the test expects them to touch
        // in the next frame.
        Aiuto.Posiziona(dietro, 125.4f, 0, 90);
        Aiuto.Posiziona(Aiuto.Player, 130, 0, 90);
        dietro.engine.velocita = 100;
        Aiuto.Player.engine.velocita = 20;
        int vibrazioni = Handheld.vibrazioni;
        Loop.RunFrames(1);
        // In that frame the rear car drops from 100 to about 80 and the player gains about 1 from
        // 20. One vibration is added.
        Assert.InRange(dietro.engine.velocita, 79, 80);
        Assert.InRange(Aiuto.Player.engine.velocita, 20.9f, 21);
        Assert.Equal(vibrazioni + 1, Handheld.vibrazioni);
    }

    [Fact]
    public void AutoFermaPerCinqueSecondiTornaInPista()
    {
        Aiuto.Avvia("gara", 2, () => Global.bypassaSemaforo = true);
        var player = Aiuto.Player;
        Input.PressKey(KeyCode.A);
        // Holding A takes the player past x 127 within five seconds, and the lap counter then
        // reads 1.
        Assert.True(Aiuto.Finche(() => player.transform.position.x > 127, 5));
        Assert.Equal(1, player.giro);
        Input.ReleaseKey(KeyCode.A);
        Input.PressKey(KeyCode.S);
        Assert.True(Aiuto.Finche(() => player.engine.velocita == 0, 3));
        Input.ReleaseKey(KeyCode.S);
        Loop.RunSeconds(1);
        Vector3 ferma = player.transform.position;
        Assert.InRange(ferma.x, 127, 139);
        // The stopped car stays put for four more seconds and is moved only when checked 1.2
        // seconds later.
        Loop.RunSeconds(4);
        Assert.Equal(ferma, player.transform.position);
        Loop.RunSeconds(1.2f);
        // It is set 5 units from the previous track point toward the current one, and it is
        // flagged as just repositioned.
        Assert.Equal(player.lastPIA.position + (player.actualPIA.position - player.lastPIA.position).normalized * 5, player.transform.position);
        Assert.NotEqual(ferma, player.transform.position);
        Assert.True(player.appenaRiposizionata);
    }

    [Fact]
    public void PioggiaGommeBagnateESpruzziSopraUnDecimoDellaVelocitaMassima()
    {
        Aiuto.Avvia("gara", 2, () => { Global.bypassaSemaforo = true; Global.piove = true; });
        var player = Aiuto.Player;
        // With rain the wheel material has no texture, a rain light is active, and the rain object
        // rides on the player.
        Assert.Null(player.transform.Find("modello3d/f1/Ruote").renderer.material.mainTexture);
        Assert.True(player.LucePioggia.activeSelf);
        Assert.Same(player.transform, GameObject.Find("Pioggia").transform.parent);
        player.engine.velocita = 30;
        Loop.RunFrames(1);
        // Spray is off at speed 30 and on at 40.
        Assert.False(player.NebbiaAcqua.enableEmission);
        player.engine.velocita = 40;
        Loop.RunFrames(1);
        Assert.True(player.NebbiaAcqua.enableEmission);

        // A second Aiuto.Avvia without the rain callback rebuilds the scene. The test expects no
        // rain light and no rain object.
        Aiuto.Avvia("gara", 2);
        // The engine's own null comparison and object-to-bool conversion decide these two checks.
        Assert.True(Aiuto.Player.LucePioggia == null);
        Assert.False(GameObject.Find("Pioggia"));
    }

    [Fact]
    public void ModelliSecondoLaDistanzaDallaTelecamera()
    {
        Aiuto.Avvia("gara", 2);
        // One more frame lets the model choice run before the player, next to the camera, is
        // expected to show the full f1 model.
        Loop.RunFrames(1);
        var player = Aiuto.Player;
        Assert.True(player.f1.activeSelf);
        Assert.False(player.f1_LP.activeSelf || player.f1_VLP.activeSelf || player.f1_VVLP.activeSelf);
        var altra = Aiuto.Auto(1);
        var camera = GameObject.Find("CameraMain").transform.position;
        // At 40 ahead of the camera only f1_VLP shows and the name label is visible. At 250 no
        // model and no label show.
        altra.transform.position = camera + new Vector3(0, 0, 40);
        Loop.RunFrames(1);
        Assert.True(altra.f1_VLP.activeSelf);
        Assert.False(altra.f1.activeSelf || altra.f1_LP.activeSelf || altra.f1_VVLP.activeSelf);
        Assert.True(altra.transform.Find("Nome").gameObject.activeSelf);
        altra.transform.position = GameObject.Find("CameraMain").transform.position + new Vector3(0, 0, 250);
        Loop.RunFrames(1);
        Assert.False(altra.f1.activeSelf || altra.f1_LP.activeSelf || altra.f1_VLP.activeSelf || altra.f1_VVLP.activeSelf);
        Assert.False(altra.transform.Find("Nome").gameObject.activeSelf);
    }

    [Fact]
    public void SuUnaPista3dLAutoSegueIlTerreno()
    {
        Aiuto.Avvia("prove", 0, () => Global.pistaInfo.is3d = true);
        var player = Aiuto.Player;
        var rampa = new GameObject("Rampa");
        // A box on the Pista layer, 40 by 1 by 20 and tilted 10 degrees about z, is placed under
        // the player of a 3D track.
        rampa.layer = LayerMask.NameToLayer("Pista");
        rampa.AddComponent<BoxCollider>().size = new Vector3(40, 1, 20);
        rampa.transform.position = player.transform.position;
        rampa.transform.rotation = Quaternion.Euler(0, 0, 10);
        Loop.RunSeconds(1);
        // After a second the car sits about 0.5 above the ramp's origin, its up vector matches the
        // ramp's, and its heading stays near 90.
        Assert.InRange(player.transform.position.y, 0.45f, 0.55f);
        Assert.InRange(Vector3.Dot(player.transform.up, rampa.transform.up), 0.999f, 1.001f);
        Assert.InRange(player.transform.eulerAngles.y, 89.9f, 90.1f);
    }
}
