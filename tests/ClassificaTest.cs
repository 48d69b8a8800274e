/*
 * Checks the qualifying table that the ranking object builds from the track's lap time. It covers
 * the simulated times, the position a lap time or a split earns against them, and a split's name.
 * One qualifying scene is started and every figure is read back from that ranking and the track
 * data.
 */
using UnityEngine;
using Xunit;

public class ClassificaTest
{
    [Fact]
    public void TempiSimulatiDiQualificaEPosizioni()
    {
        Aiuto.Avvia("qualifiche");
        var classifica = Aiuto.Trova<ClassificaManager>("Classifica");
        var tempi = classifica.listaTempiPerQualifiche;
        float giro = Global.pistaInfo.getTempoByType(Pista.TipoTempo.GIRO, Global.difficoltaSceltaConEnum);
        Assert.Equal(10, tempi.Length);
        Assert.InRange(tempi[0], giro - 0.5f, giro + 0.5f);
        // The first nine simulated times each trail the one before by 0.1 to 0.5, and the tenth is
        // left at zero.
        for (int i = 1; i < 9; i++) Assert.InRange(tempi[i] - tempi[i - 1], 0.1f, 0.5f);
        Assert.Equal(0, tempi[9]);
        // the lap position counts the simulated times not slower than the lap
        Assert.Equal(1, classifica.getPosizioneFineQualifiche(tempi[0] - 0.01f));
        // A lap 0.01 slower than the third time ranks fourth, and one 10 slower than the ninth
        // still ranks tenth.
        Assert.Equal(4, classifica.getPosizioneFineQualifiche(tempi[2] + 0.01f));
        Assert.Equal(10, classifica.getPosizioneFineQualifiche(tempi[8] + 10));
        // a split is ranked against the track's split time plus each car's gap
        float t1 = Global.pistaInfo.getTempoByType(Pista.TipoTempo.prima, Global.difficoltaSceltaConEnum);
        float gap = classifica.listaDifferenzeTempiPerQualifiche[4];
        // Position 5 reads gap index 4, so positions count from one and gaps from zero.
        Assert.Equal(t1 + gap, classifica.getTempoIntertempoByPosizionePerQualifiche(5, Pista.TipoTempo.T1));
        Assert.Equal(6, classifica.getPosizioneIntertempoPerQualifiche(t1 + gap + 0.01f, Pista.TipoTempo.T1));
        Assert.Equal("T2", Pista.getTipoTempoDescrByEnum(Pista.TipoTempo.T2));
    }
}
