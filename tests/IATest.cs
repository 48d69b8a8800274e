/*
 * Checks the opponent AI: braking before the first corner, steering on the side its sensors leave
 * free, and the slipstream. Coppia starts a two-car race, puts the AI car at x 125 and the player
 * ahead on the same heading. Each test can therefore set the gap and the side offset.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class IATest
{
    // Two cars on the finish straight, before the first gate: the opponent behind the player.
    static (Auto ia, Auto davanti) Coppia(float xDavanti, float zDavanti)
    {
        Aiuto.Avvia("gara", 2, () => Global.bypassaSemaforo = true);
        var ia = Aiuto.Auto(1);
        Aiuto.Posiziona(ia, 125, 0, 90);
        Aiuto.Posiziona(Aiuto.Player, xDavanti, zDavanti, 90);
        return (ia, Aiuto.Player);
    }

    [Fact]
    public void FrenaPrimaDellaCurva()
    {
        Aiuto.Avvia("gara", 2, () => Global.bypassaSemaforo = true);
        var ia = Aiuto.Auto(1);
        bool frenata = false;
        // The flag records any braking frame before x 300 while z is above -5. The wait ends once
        // the car is below z -20, and it must then be between x 280 and 320.
        Assert.True(Aiuto.Finche(() => { frenata |= ia.engine.frena && ia.transform.position.x < 300 && ia.transform.position.z > -5; return ia.transform.position.z < -20; }, 20));
        Assert.True(frenata);
        Assert.InRange(ia.transform.position.x, 280, 320);
    }

    [Fact]
    public void SorpassaDalLatoLasciatoLiberoDaiSensori()
    {
        var (ia, _) = Coppia(131, 1.2f);
        Loop.RunSeconds(0.3f);
        // With the player at z 1.2, PDX is set and steering is positive. At z -1.2, PSX is set and
        // steering is negative.
        Assert.False(ia.PSX);
        Assert.True(ia.PDX);
        Assert.True(ia.sterzata > 0);

        (ia, _) = Coppia(131, -1.2f);
        Loop.RunSeconds(0.3f);
        Assert.True(ia.PSX);
        Assert.False(ia.PDX);
        Assert.True(ia.sterzata < 0);
    }

    [Fact]
    public void SciaDietroUnaAutoVicina()
    {
        var (ia, davanti) = Coppia(137, 0);
        Loop.RunSeconds(0.3f);
        // Six units behind the player, the AI car is in the slipstream and the player is not.
        Assert.True(ia.engine.inScia);
        Assert.False(davanti.engine.inScia);
        // above half top speed the slipstream lifts the gear's top speed (260 in sixth) by 5%
        ia.GetComponent<IAAuto>().enabled = false;
        ia.engine.accelera = true;
        ia.engine.marcia = 6;
        ia.engine.velocita = ia.engine.velocitaPrec = 265;
        ia.engine.inSciaN = 0;
        ia.engine.FixedUpdate();
        Assert.Equal(265, ia.engine.velocita);
        ia.engine.inSciaN = 1;
        ia.engine.FixedUpdate();
        Assert.True(ia.engine.velocita > 265);
    }
}
