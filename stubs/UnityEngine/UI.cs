// Stand-in for the UnityEngine.UI namespace: the game imports it but uses none of its types,
// so it only holds a base class for uGUI graphics.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }
}
