// Stand-in for the Unity engine's object model (UnityEngine is not served by any registry):
// objects, game objects, components, transforms, behaviours and coroutines. Destroy acts at the end
// of the frame, after which the object equals null; Instantiate clones a hierarchy and points the
// clone's references into the original hierarchy at the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int prossimoId;
        internal readonly int id = ++prossimoId;
        internal bool distrutto, daDistruggere;
        string nome = string.Empty;

        public virtual string name { get => nome; set => nome = value; }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.distrutto;

        public static bool operator ==(Object a, Object b)
        {
            bool aNullo = ReferenceEquals(a, null) || a.distrutto, bNullo = ReferenceEquals(b, null) || b.distrutto;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return aNullo && bNullo;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object ob ? this == ob : o == null && !this;
        public override int GetHashCode() => id;

        public static void Destroy(Object o)
        {
            // A Transform is scheduled for destruction like any other component here, unlike
            // Unity, which refuses to destroy a Transform and logs an error.
            if (ReferenceEquals(o, null) || o.distrutto || o.daDistruggere) return;
            o.daDistruggere = true;
            if (o is GameObject g) foreach (var c in g.transform.Discendenti()) c.gameObject.daDistruggere = true;
            Loop.daDistruggere.Add(o);
        }

        public static Object Instantiate(Object originale)
        {
            // Only game objects and components can be cloned in this stub: any other Object fails
            // the cast to Component, and null gives a NullReferenceException, unlike Unity, which
            // also clones other objects such as textures and throws ArgumentException on null.
            var go = originale as GameObject ?? ((Component)originale).gameObject;
            var mappa = new Dictionary<Object, Object>();
            var clone = go.Clona(null, mappa);
            foreach (var coppia in mappa) if (coppia.Key is Component c && !(c is Transform)) Riferimenti.Copia(c, (Component)coppia.Value, mappa);
            clone.name = go.name + "(Clone)";
            clone.Registra();
            if (Loop.avviato) Loop.Sveglia(clone);
            return originale is GameObject ? clone : mappa[originale];
        }

        public static Object[] FindObjectsOfType(Type tipo)
        {
            var trovati = Loop.oggetti.Where(g => g.activeInHierarchy).SelectMany(g => g.componenti).Where(c => tipo.IsInstanceOfType(c) && !c.distrutto).ToArray();
            var array = Array.CreateInstance(tipo, trovati.Length);
            Array.Copy(trovati, array, trovati.Length);
            return (Object[])array;
        }
    }

    // Copies a component's fields into its clone, pointing references into the cloned hierarchy.
    static class Riferimenti
    {
        public static void Copia(Component da, Component a, Dictionary<Object, Object> mappa)
        {
            // Every instance field is copied, private and non-serialized ones too, unlike Unity,
            // whose Instantiate copies only serialized fields.
            for (var t = da.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t == typeof(MonoBehaviour) || (t == typeof(Behaviour) && f.Name != "abilitato")) continue;
                    object v = f.GetValue(da);
                    if (v is Object o && mappa.TryGetValue(o, out var nuovo)) v = nuovo;
                    else if (v is Array arr && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
                    {
                        var copia = (Array)arr.Clone();
                        for (int i = 0; i < copia.Length; i++)
                            if (copia.GetValue(i) is Object e && mappa.TryGetValue(e, out var n)) copia.SetValue(n, i);
                        v = copia;
                    }
                    f.SetValue(a, v);
                }
            a.Clonato();
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal Type[] tipi;
        public RequireComponent(Type a) { tipi = new[] { a }; }
        public RequireComponent(Type a, Type b) { tipi = new[] { a, b }; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menu) { }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> componenti = new List<Component>();
        internal bool inScena;
        bool attivo = true;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        // A Transform type among the components (RectTransform) becomes the object's transform.
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var tipoTransform = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            transform = (Transform)Aggiungi(tipoTransform);
            Registra();
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        GameObject(string name, Transform t) { this.name = name; transform = t; t.gameObject = this; componenti.Add(t); }

        internal void Registra()
        {
            foreach (var t in transform.Discendenti().Prepend(transform))
                if (!t.gameObject.inScena) { t.gameObject.inScena = true; Loop.oggetti.Add(t.gameObject); }
        }

        public bool activeSelf => attivo;
        public bool activeInHierarchy => attivo && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool valore)
        {
            if (valore == attivo) return;
            var prima = transform.Discendenti().Prepend(transform).SelectMany(t => t.gameObject.componenti).OfType<Behaviour>().Where(b => b.Vivo).ToList();
            attivo = valore;
            foreach (var b in prima.Where(b => !b.Vivo)) Loop.Invia(b, "OnDisable");
            // Activation sends only OnDisable and OnEnable, and OnEnable only to behaviours
            // already marked sveglio; no Awake is sent here, unlike Unity, which runs Awake on a
            // behaviour's first activation.
            foreach (var b in transform.Discendenti().Prepend(transform).SelectMany(t => t.gameObject.componenti).OfType<Behaviour>())
                if (b.Vivo && !prima.Contains(b) && b.sveglio) Loop.Invia(b, "OnEnable");
        }

        Component Aggiungi(Type tipo)
        {
            var c = (Component)Activator.CreateInstance(tipo, true);
            c.gameObject = this;
            componenti.Add(c);
            return c;
        }

        public Component AddComponent(Type tipo)
        {
            foreach (RequireComponent r in tipo.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in r.tipi) if (GetComponent(t) == null) AddComponent(t);
            var c = Aggiungi(tipo);
            if (Loop.avviato && inScena && c is Behaviour b && activeInHierarchy) Loop.SvegliaBehaviour(b);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component GetComponent(Type tipo) => componenti.FirstOrDefault(c => tipo.IsInstanceOfType(c) && !c.distrutto);
        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
        public Component GetComponent(string tipo) => componenti.FirstOrDefault(c => c.GetType().Name == tipo && !c.distrutto);
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component =>
            transform.Discendenti().Prepend(transform).Where(t => includeInactive || t.gameObject.activeInHierarchy).SelectMany(t => t.gameObject.componenti).OfType<T>().Where(c => !c.distrutto).ToArray();

        public GameObject gameObject => this;
        public AudioSource audio => GetComponent<AudioSource>();
        public Camera camera => GetComponent<Camera>();
        public Renderer renderer => GetComponent<Renderer>();

        /// <summary>
        /// A name containing '/' is matched literally here, unlike Unity, which walks it as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string nome) => Loop.oggetti.FirstOrDefault(g => g.name == nome && !g.distrutto && g.activeInHierarchy);
        /// <summary>
        /// An undefined tag simply gives null in this stub, unlike Unity, which throws for a tag
        /// not defined in the Tag Manager.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Loop.oggetti.FirstOrDefault(g => g.tag == tag && !g.distrutto && g.activeInHierarchy);

        internal GameObject Clona(Transform genitore, Dictionary<Object, Object> mappa)
        {
            var t = (Transform)Activator.CreateInstance(transform.GetType(), true);
            var clone = new GameObject(name, t) { tag = tag, layer = layer, attivo = attivo };
            mappa[this] = clone;
            mappa[transform] = t;
            t.localPosition = transform.localPosition; t.localRotation = transform.localRotation; t.localScale = transform.localScale;
            if (genitore != null) { t.genitore = genitore; genitore.figli.Add(t); }
            foreach (var c in componenti.Where(c => c != transform && !c.distrutto)) mappa[c] = clone.Aggiungi(c.GetType());
            foreach (var figlio in transform.figli.ToList()) figlio.gameObject.Clona(t, mappa);
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public Component GetComponent(Type tipo) => gameObject.GetComponent(tipo);
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public Component GetComponent(string tipo) => gameObject.GetComponent(tipo);
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Collider collider => GetComponent<Collider>();
        public Renderer renderer => GetComponent<Renderer>();
        public AudioSource audio => GetComponent<AudioSource>();
        public Camera camera => GetComponent<Camera>();
        internal virtual void Clonato() { }
    }

    public class Transform : Component
    {
        internal Transform genitore;
        internal readonly List<Transform> figli = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal IEnumerable<Transform> Discendenti() => figli.SelectMany(f => f.Discendenti().Prepend(f));

        public Transform parent { get => genitore; set => SetParent(value); }

        public void SetParent(Transform p)
        {
            Vector3 pos = position; Quaternion rot = rotation;
            genitore?.figli.Remove(this);
            genitore = p;
            p?.figli.Add(this);
            // Only world position and rotation are kept across the reparenting; localScale is left
            // as it was, unlike Unity, which also adjusts it to keep the world scale.
            position = pos; rotation = rot;
        }

        internal Vector3 lossyScale => genitore == null ? localScale : Vector3.Scale(genitore.lossyScale, localScale);

        public Vector3 position
        {
            get => genitore == null ? localPosition : genitore.TransformPoint(localPosition);
            set => localPosition = genitore == null ? value : genitore.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => genitore == null ? localRotation : genitore.rotation * localRotation;
            set => localRotation = genitore == null ? value : Quaternion.Inverse(genitore.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, l = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
        }

        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);
        public void Translate(float x, float y, float z) => position = position + rotation * new Vector3(x, y, z);
        public void LookAt(Transform target, Vector3 worldUp) => rotation = Quaternion.LookRotation(target.position - position, worldUp);

        public void RotateAround(Vector3 punto, Vector3 asse, float angolo)
        {
            var q = Quaternion.AngleAxis(angolo, asse);
            position = punto + q * (position - punto);
            rotation = q * rotation;
        }

        public int childCount => figli.Count;
        public Transform GetChild(int i) => figli[i];

        // A path "a/b" walks the children by name, inactive ones too.
        public Transform Find(string percorso)
        {
            Transform t = this;
            foreach (var parte in percorso.Split('/'))
            {
                t = t.figli.FirstOrDefault(f => f.gameObject.name == parte && !f.distrutto);
                if (t == null) return null;
            }
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class Behaviour : Component
    {
        bool abilitato = true;
        internal bool sveglio, avviato;
        internal bool Vivo => abilitato && !distrutto && !daDistruggere && gameObject.inScena && gameObject.activeInHierarchy;

        public bool enabled
        {
            get => abilitato;
            set
            {
                if (value == abilitato) return;
                bool prima = Vivo;
                abilitato = value;
                if (sveglio && prima && !Vivo) Loop.Invia(this, "OnDisable");
                if (sveglio && !prima && Vivo) Loop.Invia(this, "OnEnable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal Dictionary<string, Action<object>> messaggi;

        /// <summary>
        /// There is no check on activity, so a coroutine starts even on an inactive game object,
        /// unlike Unity, which refuses and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { proprietario = this, routine = routine };
            Loop.coroutine.Add(c);
            c.Avanza();
            return c;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float secondi;
        public WaitForSeconds(float seconds) { secondi = seconds; }
    }

    // A running coroutine: yield null waits a frame, WaitForSeconds waits game time.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour proprietario;
        internal IEnumerator routine;
        internal float riprendiA;
        internal int fotogramma;
        internal bool finita;

        internal void Avanza()
        {
            try { finita = !routine.MoveNext(); }
            catch (Exception e) { finita = true; Debug.LogException(e); }
            fotogramma = Time.frameCount;
            riprendiA = routine.Current is WaitForSeconds w ? Time.time + w.secondi : -1;
        }
    }
}
