using System.IO;
using UnityEngine;
using Xunit;

public class ImpostazioniTest
{
    [Fact]
    public void ImpostazioniSalvateSopravvivonoAUnNuovoAvvio()
    {
        var settings = Aiuto.Avvia("prove");
        Assert.True(settings.audioEnabled && settings.accelerometroEnabled && settings.cambioAutomatico && settings.ruotaCamera);
        Assert.False(settings.sterzoEnabled || settings.joystickEnabled || settings.IAPlayerEnabled);
        settings.audioEnabled = false;
        settings.joystickEnabled = true;
        settings.cambioAutomatico = false;
        settings.saveSettings();
        // a new start of the program reads PlayerPrefs from its file again
        Application.persistentDataPath = Application.persistentDataPath;
        settings.audioEnabled = settings.cambioAutomatico = true;
        settings.joystickEnabled = false;
        settings.loadSettings();
        Assert.False(settings.audioEnabled);
        Assert.True(settings.joystickEnabled);
        Assert.False(settings.cambioAutomatico);
        Assert.True(settings.accelerometroEnabled);
    }

    [Fact]
    public void LivreaPersonalizzataSalvataRilettaEAzzerata()
    {
        Aiuto.Avvia("prove");
        var texture = new Texture2D(4, 2);
        texture.SetPixel(3, 1, Color.red);
        ColoriAuto.ResetTexture(2);
        Assert.False(ColoriAuto.isCustomized(2));
        ColoriAuto.SaveTexture(texture, 2);
        Assert.True(ColoriAuto.isCustomized(2));
        Assert.False(ColoriAuto.isCustomized(3));
        var risorsa = Resources.Load("CarTextures/TextureAuto_RedBull") as Texture2D;
        var letta = ColoriAuto.RetrieveTexture(risorsa, 2);
        Assert.NotSame(risorsa, letta);
        Assert.Equal(4, letta.width);
        Assert.Equal(Color.red, letta.GetPixel(3, 1));
        // a car painted with that set wears the saved texture
        ColoriAuto.setAutoMaterialColorByIndex(Global.autoPlayer, 2);
        var scocca = (Texture2D)Aiuto.Player.transform.Find("modello3d/f1/Scocca").renderer.material.mainTexture;
        Assert.Equal(Color.red, scocca.GetPixel(3, 1));
        ColoriAuto.ResetTexture(2);
        Assert.False(ColoriAuto.isCustomized(2));
        Assert.Same(risorsa, ColoriAuto.RetrieveTexture(risorsa, 2));
        Assert.Equal("Custom", ColoriAuto.getTextureNameByIndex(7));
    }
}
