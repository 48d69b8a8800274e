// Stand-in for the TouchScript touch library (not served by any registry), and the touch screen as
// a device with several fingers, each named by a number: a finger pressed on a point sends OnPress
// to the object hit there, moving that finger sends OnTouchMoved to that object, lifting it sends
// OnRelease to it. The hit test takes an active collider on the UI layer whose bounds hold the
// point in x and y.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TouchScript.Gestures;
using TouchScript.Hit;

namespace TouchScript
{
    public interface ITouch
    {
        Vector2 Position { get; }
    }

    public class TouchManager
    {
        public static TouchManager Instance { get; } = new TouchManager();
        readonly Dictionary<int, GameObject> premuti = new Dictionary<int, GameObject>();

        class Tocco : ITouch, ITouchHit
        {
            public Vector2 Position { get; set; }
            public Transform Transform { get; set; }
        }

        public bool GetHitTarget(Vector2 punto, out ITouchHit hit)
        {
            var c = Object.FindObjectsOfType(typeof(Collider)).Cast<Collider>()
                .FirstOrDefault(x => x.enabled && x.gameObject.layer == LayerMask.NameToLayer("UI") && x.bounds.min.x <= punto.x && punto.x <= x.bounds.max.x && x.bounds.min.y <= punto.y && punto.y <= x.bounds.max.y);
            hit = c ? new Tocco { Position = punto, Transform = c.transform } : null;
            return hit != null;
        }

        // The device: a finger goes down on a point, slides to another, and is lifted; each finger
        // keeps the object it went down on.
        public void Press(int dito, Vector2 punto)
        {
            premuti[dito] = GetHitTarget(punto, out var hit) ? hit.Transform.gameObject : null;
            Invia(dito, "OnPress", new Gesture());
        }

        public void Move(int dito, Vector2 punto) => Invia(dito, "OnTouchMoved", new Tocco { Position = punto });

        public void Release(int dito)
        {
            Invia(dito, "OnRelease", new Gesture());
            premuti.Remove(dito);
        }

        void Invia(int dito, string messaggio, object argomento)
        {
            if (!premuti.TryGetValue(dito, out var premuto) || !premuto) return;
            foreach (var b in premuto.GetComponentsInChildren<MonoBehaviour>(false).Where(b => b.gameObject == premuto && b.enabled))
                b.GetType().GetMethod(messaggio)?.Invoke(b, new[] { argomento });
        }
    }
}

namespace TouchScript.Gestures
{
    public class Gesture { }
}

namespace TouchScript.Hit
{
    public interface ITouchHit
    {
        Transform Transform { get; }
    }
}
