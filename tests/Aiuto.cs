using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine is one per process, as in a game: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the race scene of the example as the program does, with its data in a folder of its own.
/// </summary>
static class Aiuto
{
    public static SettingsManager Avvia(string modo, int nAuto = 0, Action prima = null)
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "gara-test-" + Guid.NewGuid());
        Application.platform = RuntimePlatform.LinuxPlayer;
        Global.arcade = false;
        Global.bypassaSemaforo = false;
        Global.difficoltaScelta = 1;
        Global.modificatoreAccelerometro = 1;
        var settings = Scena.Costruisci(modo);
        if (nAuto > 0) Global.nAutoSinglePlayer = nAuto;
        prima?.Invoke();
        Loop.RunFrames(1);
        return settings;
    }

    public static Auto Player => Global.autoPlayer.GetComponent<Auto>();
    public static Auto Auto(int n) => GameObject.Find("Auto" + n).GetComponent<Auto>();
    public static T Trova<T>(string nome) where T : Component => GameObject.Find(nome).GetComponent<T>();
    public static string Testo(string nome) => Trova<UnityEngine.UI.Text>(nome).text;

    public static void Posiziona(Auto auto, float x, float z, float direzione)
    {
        auto.transform.position = new Vector3(x, 0, z);
        auto.transform.rotation = Quaternion.Euler(0, direzione, 0);
        auto.rigidbody.velocity = Vector3.zero;
    }

    // Runs frames until the condition holds, at most the given simulated seconds.
    public static bool Finche(Func<bool> condizione, float secondi)
    {
        for (int i = 0; i < secondi / Time.fixedDeltaTime; i++)
        {
            if (condizione()) return true;
            Loop.RunFrames(1);
        }
        return condizione();
    }
}
