// Stand-in for the Unity engine's platform services (UnityEngine is not served by any registry): a
// simulated clock, the input devices (set by the example or a test, as the device would), the
// screen, the application, the console log, PlayerPrefs kept in a file under persistentDataPath,
// Resources loaded from the Resources folder beside the program, PNG textures through BigGustave,
// and the handheld's vibration (a device: it counts calls).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1;
        internal static bool inFixed;
        public static float deltaTime => inFixed ? fixedDeltaTime : fixedDeltaTime * timeScale;
        public static float smoothDeltaTime => deltaTime;

        /// <summary>
        /// Each frame lasts exactly fixedDeltaTime, so realtimeSinceStartup is simulated time that
        /// ignores timeScale, not the wall clock Unity reports, and smoothDeltaTime is not smoothed
        /// either.
        /// </summary>
        internal static void Avanza() { time += fixedDeltaTime * timeScale; realtimeSinceStartup += fixedDeltaTime; frameCount++; }
        internal static void Reset() { time = 0; realtimeSinceStartup = 0; frameCount = 0; timeScale = 1; }
    }

    public enum KeyCode
    {
        None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Escape, Tab, Space, Return, LeftArrow, RightArrow, UpArrow, DownArrow
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> premuti = new HashSet<KeyCode>(), giu = new HashSet<KeyCode>(), su = new HashSet<KeyCode>();
        static readonly List<(KeyCode, bool)> inAttesa = new List<(KeyCode, bool)>();

        // The device: the tilt of the handheld.
        public static Vector3 acceleration { get; set; }

        // The device: a key goes down or up, seen from the next frame on.
        public static void PressKey(KeyCode k) => inAttesa.Add((k, true));
        public static void ReleaseKey(KeyCode k) => inAttesa.Add((k, false));

        internal static void InizioFotogramma()
        {
            giu.Clear(); su.Clear();
            foreach (var (k, premuto) in inAttesa)
                if (premuto && premuti.Add(k)) giu.Add(k);
                else if (!premuto && premuti.Remove(k)) su.Add(k);
            inAttesa.Clear();
        }

        internal static void Reset() { premuti.Clear(); giu.Clear(); su.Clear(); inAttesa.Clear(); acceleration = Vector3.zero; }

        /// <summary>
        /// Unknown key names give None and so false, unlike Unity, which throws ArgumentException;
        /// names here are enum names such as "UpArrow", not Unity's "up".
        /// </summary>
        static KeyCode Codice(string nome) => Enum.TryParse(nome, true, out KeyCode k) ? k : KeyCode.None;
        public static bool GetKey(KeyCode k) => premuti.Contains(k);
        public static bool GetKeyDown(KeyCode k) => giu.Contains(k);
        public static bool GetKeyUp(KeyCode k) => su.Contains(k);
        public static bool GetKey(string nome) => GetKey(Codice(nome));
        public static bool GetKeyDown(string nome) => GetKeyDown(Codice(nome));
        public static bool GetKeyUp(string nome) => GetKeyUp(Codice(nome));
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
    }

    public enum RuntimePlatform { LinuxPlayer, Android, WP8Player }

    public static class Application
    {
        static string cartella = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Gara");
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static string loadedLevelName { get; private set; } = "Gara";

        // Where PlayerPrefs and saved files live; changing it reads PlayerPrefs anew from there.
        public static string persistentDataPath
        {
            get => cartella;
            set { cartella = value; PlayerPrefs.valori = null; }
        }

        /// <summary>
        /// The level is only recorded as loadedLevelName; nothing is loaded or unloaded, unlike
        /// Unity.
        /// </summary>
        public static void LoadLevel(string livello) => loadedLevelName = livello;
    }

    public static class Debug
    {
        public static void Log(object messaggio) => Console.WriteLine(messaggio);
        public static void LogError(object messaggio) => Console.Error.WriteLine(messaggio);
        public static void LogError(object messaggio, Object contesto) => LogError(messaggio);
        public static void LogException(Exception e) => LogError(e);
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> valori;
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Valori()
        {
            if (valori != null) return valori;
            valori = new Dictionary<string, string>();
            if (System.IO.File.Exists(File))
                foreach (var riga in System.IO.File.ReadAllLines(File))
                {
                    int i = riga.IndexOf('=');
                    if (i > 0) valori[Uri.UnescapeDataString(riga.Substring(0, i))] = Uri.UnescapeDataString(riga.Substring(i + 1));
                }
            return valori;
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllLines(File, Valori().Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value)));
        }

        public static string GetString(string chiave, string predefinito) => Valori().TryGetValue(chiave, out var v) ? v : predefinito;
        public static void SetString(string chiave, string v) => Valori()[chiave] = v;
        /// <summary>
        /// A stored value that is not integer text throws FormatException here, unlike Unity, which
        /// returns the default for a key saved as another type.
        /// </summary>
        public static int GetInt(string chiave, int predefinito) => Valori().TryGetValue(chiave, out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : predefinito;
        public static void SetInt(string chiave, int v) => Valori()[chiave] = v.ToString(CultureInfo.InvariantCulture);
        public static float GetFloat(string chiave, float predefinito) => Valori().TryGetValue(chiave, out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : predefinito;
        public static void SetFloat(string chiave, float v) => Valori()[chiave] = v.ToString("R", CultureInfo.InvariantCulture);
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        byte[] pixel;

        public Texture2D(int width, int height) { this.width = width; this.height = height; pixel = new byte[width * height * 4]; }

        public bool LoadImage(byte[] dati)
        {
            var png = BigGustave.Png.Open(dati);
            width = png.Width; height = png.Height; pixel = new byte[width * height * 4];
            // Rows keep PNG order, so y = 0 is the top row here, unlike Unity, whose texture row y
            // = 0 is the bottom one.
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var p = png.GetPixel(x, y);
                    int i = (y * width + x) * 4;
                    pixel[i] = p.R; pixel[i + 1] = p.G; pixel[i + 2] = p.B; pixel[i + 3] = p.A;
                }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            var b = BigGustave.PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = (y * width + x) * 4;
                    b.SetPixel(new BigGustave.Pixel(pixel[i], pixel[i + 1], pixel[i + 2], pixel[i + 3], false), x, y);
                }
            using var m = new MemoryStream();
            b.Save(m);
            return m.ToArray();
        }

        public void SetPixel(int x, int y, Color c)
        {
            int i = (y * width + x) * 4;
            pixel[i] = (byte)(c.r * 255); pixel[i + 1] = (byte)(c.g * 255); pixel[i + 2] = (byte)(c.b * 255); pixel[i + 3] = (byte)(c.a * 255);
        }

        public Color GetPixel(int x, int y)
        {
            int i = (y * width + x) * 4;
            return new Color(pixel[i] / 255f, pixel[i + 1] / 255f, pixel[i + 2] / 255f, pixel[i + 3] / 255f);
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        // PNG files load as Texture2D, text files as TextAsset, from Resources/ beside the program.
        public static Object Load(string percorso)
        {
            string baseFile = Path.Combine(AppContext.BaseDirectory, "Resources", percorso);
            if (File.Exists(baseFile + ".png")) { var t = new Texture2D(1, 1); t.LoadImage(File.ReadAllBytes(baseFile + ".png")); t.name = Path.GetFileName(percorso); return t; }
            if (File.Exists(baseFile + ".txt")) return new TextAsset { text = File.ReadAllText(baseFile + ".txt"), name = Path.GetFileName(percorso) };
            return null;
        }
    }

    public static class Handheld
    {
        public static int vibrazioni;
        public static void Vibrate() => vibrazioni++;
    }
}
