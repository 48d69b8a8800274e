/*
 * Drives the player's engine with simulated keys and direct writes of speed and gear, then checks
 * gear, speed, steering and surface effects after set frames or seconds. Each test starts the
 * prove scene and either waits on a condition with Aiuto.Finche or advances time with Loop before
 * asserting.
 */
using UnityEngine;
using Xunit;

public class MotoreTest
{
    [Fact]
    public void AcceleraConCambioAutomaticoPoiFrenaEFaRetromarcia()
    {
        Aiuto.Avvia("prove");
        var engine = Aiuto.Player.engine;
        Input.PressKey(KeyCode.A);
        // Holding A must bring the car to second gear within the given limit.
        Assert.True(Aiuto.Finche(() => engine.marcia == 2, 3));
        // first gear's top speed is 23% of 330, in whole units
        Assert.InRange(engine.velocita, 0.99f * 75, 75);
        Input.ReleaseKey(KeyCode.A);
        Input.PressKey(KeyCode.S);
        // Braking with S must bring the speed to exactly zero; only after further pauses does the
        // gear become -1 and the speed and x velocity turn negative.
        Assert.True(Aiuto.Finche(() => engine.velocita == 0, 2));
        Loop.RunSeconds(0.3f);
        Assert.True(engine.marcia >= 1);
        Loop.RunSeconds(0.3f);
        Assert.Equal(-1, engine.marcia);
        Loop.RunSeconds(0.5f);
        Assert.True(engine.velocita < 0);
        Assert.True(Aiuto.Player.rigidbody.velocity.x < 0);
    }

    [Fact]
    public void TastiMarceESterzataSecondoLaVelocita()
    {
        Aiuto.Avvia("prove");
        var auto = Aiuto.Player;
        // With automatic gears off, one W press raises the gear once and Q lowers it once.
        auto.setCambioAutomatico(false);
        Input.PressKey(KeyCode.W);
        Loop.RunFrames(1);
        Input.ReleaseKey(KeyCode.W);
        Loop.RunFrames(1);
        Assert.Equal(2, auto.engine.marcia);
        Input.PressKey(KeyCode.Q);
        Loop.RunFrames(1);
        Assert.Equal(1, auto.engine.marcia);

        Input.PressKey(KeyCode.LeftArrow);
        Loop.RunFrames(1);
        // Left alone gives -90, both arrows together cancel to 0, and right alone gives 90.
        Assert.Equal(-90, auto.sterzata);
        Input.PressKey(KeyCode.RightArrow);
        Loop.RunFrames(1);
        Assert.Equal(0, auto.sterzata);
        Input.ReleaseKey(KeyCode.LeftArrow);
        Loop.RunFrames(1);
        Assert.Equal(90, auto.sterzata);

        // steering authority: 10% of top speed gives the whole input, 90% a quarter of it
        for (int i = 0; i < 7; i++)
        {
            auto.engine.velocita = 33;
            Loop.RunFrames(1);
        }
        Assert.InRange(auto.sterzataModificata, 89.9f, 90.1f);
        auto.engine.velocita = 297;
        auto.engine.marcia = 8;
        Loop.RunFrames(1);
        Assert.InRange(auto.sterzataModificata, 0.2f * 90, 0.3f * 90);
    }

    [Fact]
    public void AttritoSterratoEBox()
    {
        Aiuto.Avvia("prove");
        var auto = Aiuto.Player;
        // coasting: drag proportional to speed
        auto.engine.velocita = 100;
        auto.engine.marcia = 4;
        Loop.RunSeconds(1);
        Assert.InRange(auto.engine.velocita, 78, 84);

        // on dirt (the infield) the car is held near a third of its top speed
        Aiuto.Posiziona(auto, 30, -75, 90);
        auto.engine.velocita = 200;
        auto.engine.marcia = 5;
        Input.PressKey(KeyCode.A);
        Loop.RunSeconds(2);
        Assert.Equal(4, auto.engine.sterratoFL + auto.engine.sterratoFR + auto.engine.sterratoRL + auto.engine.sterratoRR);
        Assert.InRange(auto.engine.velocita, 105, 115);

        // back on the track the counters drop and the car is fast again
        Aiuto.Posiziona(auto, 10, -140, 90);
        Loop.RunSeconds(3);
        Assert.Equal(0, Utility.limitaA01(auto.engine.sterratoFL) + Utility.limitaA01(auto.engine.sterratoRR));
        Assert.True(auto.engine.velocita > 150);

        // the pit box limits the speed to 100
        Aiuto.Posiziona(auto, 15, 20, 90);
        auto.engine.velocita = 200;
        Loop.RunSeconds(1.5f);
        Assert.True(auto.engine.inBox);
        Assert.InRange(auto.engine.velocita, 90, 110);
        Aiuto.Posiziona(auto, 200, -75, 90);
        Loop.RunFrames(2);
        Assert.False(auto.engine.inBox);
        Input.ReleaseKey(KeyCode.A);
    }
}
