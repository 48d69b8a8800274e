// Stand-in for the TouchScript touch library (not served by any registry), and the touch screen as
// a device: a press on a point sends OnPress to the object hit there, moving sends OnTouchMoved to
// that object, lifting sends OnRelease to it. The hit test takes an active collider on the UI layer
// whose bounds hold the point in x and y.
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
        GameObject premuto;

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

        // The device: a finger goes down on a point, slides to another, and is lifted.
        public void Press(Vector2 punto)
        {
            premuto = GetHitTarget(punto, out var hit) ? hit.Transform.gameObject : null;
            Invia("OnPress", new Gesture());
        }

        public void Move(Vector2 punto) => Invia("OnTouchMoved", new Tocco { Position = punto });

        public void Release()
        {
            Invia("OnRelease", new Gesture());
            premuto = null;
        }

        void Invia(string messaggio, object argomento)
        {
            if (!premuto) return;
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
