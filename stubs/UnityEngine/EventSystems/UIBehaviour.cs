// Stand-in for Unity's UIBehaviour, the base of the UI components.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public bool IsDestroyed() => this == null;
    }
}
