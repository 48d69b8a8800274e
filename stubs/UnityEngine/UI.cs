// Stand-in for the engine's UI components (UnityEngine.UI is not served by any registry): the
// values that the game reads and writes.
namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        public float value;
    }

    public class Toggle : MonoBehaviour
    {
        public bool isOn;
    }

    public class Text : MonoBehaviour
    {
        public string text = string.Empty;
        public Color color = Color.black;
    }
}
