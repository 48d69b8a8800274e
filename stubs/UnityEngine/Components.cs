// Stand-in for the Unity engine's built-in components and physics (UnityEngine is not served by any
// registry). Plain, but real where the game computes with it: rigidbodies move by their velocity,
// colliders are boxes whose world bounds raise trigger and collision messages, and Physics.Raycast
// hits collider bounds on the layers of a mask. A renderer's mesh is the unit cube.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool freezeRotation, useGravity = true, isKinematic;

        /// <summary>
        /// Unlike Unity, this stub has no mass, and it scales Impulse by the fixed time step just
        /// like Force and Acceleration. In Unity, Impulse changes velocity at once by force over
        /// mass, and Force divides by mass too.
        /// </summary>
        public void AddForce(Vector3 forza, ForceMode modo)
        {
            if (modo == ForceMode.VelocityChange) velocity += forza;
            else velocity += forza * Time.fixedDeltaTime;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        internal Rigidbody Corpo() { for (var t = transform; t != null; t = t.parent) { var r = t.GetComponent<Rigidbody>(); if (r) return r; } return null; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        public override Bounds bounds => Scatola.Limiti(transform, center, size);
    }

    static class Scatola
    {
        // World bounds of a box given in the transform's local space.
        public static Bounds Limiti(Transform t, Vector3 centro, Vector3 dimensione)
        {
            var angoli = new Vector3[8];
            for (int i = 0; i < 8; i++)
                angoli[i] = t.TransformPoint(centro + Vector3.Scale(dimensione * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
            return Bounds.Of(angoli);
        }
    }

    public class Material
    {
        readonly Dictionary<string, Color> colori = new Dictionary<string, Color>();
        public string name = string.Empty;
        public Texture mainTexture;
        public Material() { }
        public Material(Material sorgente) { name = sorgente.name; mainTexture = sorgente.mainTexture; colori = new Dictionary<string, Color>(sorgente.colori); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string proprieta, Color c) => colori[proprieta] = c;
        public Color GetColor(string proprieta) => colori.TryGetValue(proprieta, out var c) ? c : Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] materials = { new Material() };
        public Material material { get => materials[0]; set => materials[0] = value; }
        public Bounds bounds => Scatola.Limiti(transform, Vector3.zero, Vector3.one);

        // Each clone gets materials of its own, as the engine instances them on first use.
        internal override void Clonato() => materials = materials.Select(m => new Material(m)).ToArray();
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
    }

    public class AudioSource : Behaviour
    {
        public bool mute, isPlaying;
        public float volume = 1, pitch = 1;
        public void Play() => isPlaying = true;
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true, isPlaying;
        public int emissioni;
        public void Play() { isPlaying = true; emissioni++; }
    }

    public class Animator : Behaviour
    {
        public string stato;
        public float tempoNormalizzato;
        public void Play(string nome, int layer, float tempo) { stato = nome; tempoNormalizzato = tempo; }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
    }

    public class Light : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public bool blocksRaycasts = true;
    }

    public class Collision
    {
        public Vector3 relativeVelocity { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider ? collider.transform : null;
    }

    public static class LayerMask
    {
        static readonly string[] nomi = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Pista", "Terra" };
        public static int NameToLayer(string nome) => Array.IndexOf(nomi, nome);
    }

    public static class Physics
    {
        internal static Dictionary<(int, int), (Collider, Collider)> contatti = new Dictionary<(int, int), (Collider, Collider)>();

        static IEnumerable<Collider> Attivi() => Loop.oggetti.Where(g => g.activeInHierarchy && !g.daDistruggere).SelectMany(g => g.componenti).OfType<Collider>().Where(c => c.enabled && !c.distrutto);

        public static bool Raycast(Vector3 origine, Vector3 direzione, out RaycastHit hit, float distanzaMax, int layerMask)
        {
            hit = new RaycastHit { distance = float.PositiveInfinity };
            direzione = direzione.normalized;
            foreach (var c in Attivi().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                // A box collider is hit in its own space, so a turned box gives a slanted surface.
                Vector3 o = origine, d = direzione;
                var box = c as BoxCollider;
                Bounds b = box ? new Bounds(box.center, box.size) : c.bounds;
                if (box)
                {
                    Vector3 s = box.transform.lossyScale;
                    Quaternion inv = Quaternion.Inverse(box.transform.rotation);
                    o = inv * (origine - box.transform.position); o = new Vector3(o.x / s.x, o.y / s.y, o.z / s.z);
                    d = inv * direzione; d = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
                }
                // A ray that starts inside a box hits it here at distance 0 with a zero normal,
                // while Unity's Raycast reports no collider that holds the ray's origin.
                float tMin = 0, tMax = distanzaMax;
                int asse = -1;
                bool manca = false;
                for (int i = 0; i < 3 && !manca; i++)
                {
                    if (Math.Abs(d[i]) < 1e-8f) { manca = o[i] < b.min[i] || o[i] > b.max[i]; continue; }
                    float t1 = (b.min[i] - o[i]) / d[i], t2 = (b.max[i] - o[i]) / d[i];
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > tMin) { tMin = t1; asse = i; }
                    tMax = Math.Min(tMax, t2);
                    manca = tMin > tMax;
                }
                if (manca || tMin >= hit.distance) continue;
                var normale = Vector3.zero;
                if (asse >= 0) normale[asse] = -Math.Sign(d[asse]);
                if (box && asse >= 0) { Vector3 s = box.transform.lossyScale; normale = (box.transform.rotation * new Vector3(normale.x / s.x, normale.y / s.y, normale.z / s.z)).normalized; }
                hit = new RaycastHit { point = origine + direzione * tMin, normal = normale, distance = tMin, collider = c };
            }
            return hit.collider;
        }

        // The physics pass after FixedUpdate: moves the rigidbodies, then sends OnTriggerEnter and
        // OnTriggerExit when a collider starts or stops overlapping a trigger, and OnCollisionEnter
        // when two solid colliders start overlapping, to each collider's object and its rigidbody's.
        internal static void Passo()
        {
            foreach (var r in Loop.oggetti.Where(g => g.activeInHierarchy).SelectMany(g => g.componenti).OfType<Rigidbody>().ToList())
            {
                if (r.isKinematic) continue;
                if (r.useGravity) r.velocity += Vector3.down * 9.81f * Time.fixedDeltaTime;
                r.transform.position += r.velocity * Time.fixedDeltaTime;
            }
            var lista = Attivi().Select(c => (c, b: c.bounds, r: c.Corpo())).OrderBy(x => x.b.min.x).ToList();
            var nuovi = new Dictionary<(int, int), (Collider, Collider)>();
            for (int i = 0; i < lista.Count; i++)
                for (int j = i + 1; j < lista.Count && lista[j].b.min.x <= lista[i].b.max.x; j++)
                {
                    var (a, ba, ra) = lista[i]; var (c, bc, rc) = lista[j];
                    // Overlapping solid colliders only get OnCollisionEnter here. Unlike Unity's
                    // solver, nothing pushes them apart or changes their velocity, and no Stay or
                    // CollisionExit messages are sent.
                    if ((ra == null && rc == null) || ra == rc || !ba.Intersects(bc)) continue;
                    var chiave = a.id < c.id ? (a.id, c.id) : (c.id, a.id);
                    nuovi[chiave] = (a, c);
                    if (!contatti.ContainsKey(chiave)) Contatto(a, ra, c, rc, a.isTrigger || c.isTrigger ? "OnTriggerEnter" : "OnCollisionEnter");
                }
            foreach (var vecchio in contatti.Where(k => !nuovi.ContainsKey(k.Key)).ToList())
            {
                var (a, c) = vecchio.Value;
                if (a && c && (a.isTrigger || c.isTrigger)) Contatto(a, a.Corpo(), c, c.Corpo(), "OnTriggerExit");
            }
            contatti = nuovi;
        }

        static void Contatto(Collider a, Rigidbody ra, Collider c, Rigidbody rc, string messaggio)
        {
            if (messaggio == "OnCollisionEnter")
            {
                Vector3 va = ra ? ra.velocity : Vector3.zero, vc = rc ? rc.velocity : Vector3.zero;
                Loop.InviaA(ra ? ra.gameObject : a.gameObject, messaggio, new Collision { relativeVelocity = vc - va, collider = c });
                Loop.InviaA(rc ? rc.gameObject : c.gameObject, messaggio, new Collision { relativeVelocity = va - vc, collider = a });
                return;
            }
            Loop.InviaA(a.gameObject, messaggio, c);
            if (ra && ra.gameObject != a.gameObject) Loop.InviaA(ra.gameObject, messaggio, c);
            Loop.InviaA(c.gameObject, messaggio, a);
            if (rc && rc.gameObject != c.gameObject) Loop.InviaA(rc.gameObject, messaggio, a);
        }
    }
}
