// Stand-in for the Unity engine's player loop (UnityEngine is not served by any registry). One call
// runs frames: Awake and OnEnable of new active objects, Start before a behaviour's first update,
// FixedUpdate and the physics pass, Update, coroutines, LateUpdate, then pending destruction.
// Messages are found by name, private ones too, as the engine does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Loop
    {
        internal static List<GameObject> oggetti = new List<GameObject>();
        internal static List<Object> daDistruggere = new List<Object>();
        internal static List<Coroutine> coroutine = new List<Coroutine>();
        internal static bool avviato;

        // Empties the scene and the clock, as a new start of the program.
        public static void Reset()
        {
            oggetti.Clear(); daDistruggere.Clear(); coroutine.Clear(); Physics.contatti.Clear();
            avviato = false;
            Time.Reset();
            Input.Reset();
        }

        // Takes an object out of the scene: it becomes an asset, such as a prefab, that only Instantiate brings in.
        public static void MakePrefab(GameObject g)
        {
            foreach (var t in g.transform.Discendenti().Prepend(g.transform)) { t.gameObject.inScena = false; oggetti.Remove(t.gameObject); }
        }

        public static void RunSeconds(float secondi) => RunFrames(Mathf.RoundToInt(secondi / Time.fixedDeltaTime));

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) Fotogramma();
        }

        static IEnumerable<MonoBehaviour> Vivi() => oggetti.ToList().SelectMany(g => g.componenti.ToList()).OfType<MonoBehaviour>().Where(b => b.Vivo && b.sveglio);

        static void Fotogramma()
        {
            avviato = true;
            Input.InizioFotogramma();
            foreach (var g in oggetti.ToList()) if (g.activeInHierarchy && !g.daDistruggere) Sveglia(g);
            foreach (var b in Vivi().Where(b => !b.avviato).ToList()) { b.avviato = true; Invia(b, "Start"); }
            if (Time.timeScale > 0)
            {
                Time.inFixed = true;
                foreach (var b in Vivi()) Invia(b, "FixedUpdate");
                Time.inFixed = false;
                Physics.Passo();
            }
            foreach (var b in Vivi()) Invia(b, "Update");
            foreach (var c in coroutine.ToList())
            {
                if (c.finita || !c.proprietario || !c.proprietario.gameObject.activeInHierarchy) { coroutine.Remove(c); continue; }
                if (c.fotogramma < Time.frameCount && (c.riprendiA < 0 || Time.time >= c.riprendiA)) c.Avanza();
            }
            foreach (var b in Vivi()) Invia(b, "LateUpdate");
            foreach (var o in daDistruggere.ToList()) Distruggi(o);
            daDistruggere.Clear();
            Time.Avanza();
        }

        static void Distruggi(Object o)
        {
            if (o is GameObject g)
            {
                foreach (var t in g.transform.Discendenti().Prepend(g.transform).ToList())
                {
                    foreach (var c in t.gameObject.componenti) c.distrutto = true;
                    t.gameObject.distrutto = true;
                    oggetti.Remove(t.gameObject);
                }
                g.transform.parent?.figli.Remove(g.transform);
            }
            else if (o is Component c) { c.distrutto = true; c.gameObject.componenti.Remove(c); }
            else o.distrutto = true;
        }

        // Awake, then OnEnable, of the behaviours of an active object and its children not yet awake.
        internal static void Sveglia(GameObject g)
        {
            foreach (var t in g.transform.Discendenti().Prepend(g.transform).ToList())
                if (t.gameObject.activeInHierarchy)
                    foreach (var b in t.gameObject.componenti.OfType<Behaviour>().ToList()) if (!b.sveglio) SvegliaBehaviour(b);
        }

        internal static void SvegliaBehaviour(Behaviour b)
        {
            b.sveglio = true;
            Invia(b, "Awake");
            if (b.Vivo) Invia(b, "OnEnable");
        }

        internal static void Invia(Component c, string messaggio, object argomento = null)
        {
            if (!(c is MonoBehaviour b)) return;
            b.messaggi ??= new Dictionary<string, Action<object>>();
            if (!b.messaggi.TryGetValue(messaggio, out var azione))
            {
                MethodInfo m = null;
                for (var t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == messaggio && x.GetParameters().Length <= 1);
                if (m == null) azione = null;
                else if (m.GetParameters().Length == 0) { var a = (Action)Delegate.CreateDelegate(typeof(Action), b, m); azione = _ => a(); }
                else azione = arg => m.Invoke(b, new[] { arg });
                b.messaggi[messaggio] = azione;
            }
            if (azione == null) return;
            try { azione(argomento); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // Sends a message to every behaviour of an object, as the engine's SendMessage.
        internal static void InviaA(GameObject g, string messaggio, object argomento)
        {
            if (!g) return;
            foreach (var c in g.componenti.ToList()) if (c is Behaviour b && b.Vivo) Invia(c, messaggio, argomento);
        }
    }
}
