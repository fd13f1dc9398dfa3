// Stand-in for Unity's EventSystem and input modules: each frame the module processes (there is no pointer), raycasts hit nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static EventSystem _current;

        public static EventSystem current
        {
            get => _current != null ? _current : (_current = FindObjectOfType<EventSystem>());
            set => _current = value;
        }

        public BaseInputModule currentInputModule => GetComponent<BaseInputModule>();

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // No raycasters exist here, so the list is always left empty; Unity fills it from
            // every active raycaster, sorted.
            raycastResults.Clear();
        }

        protected virtual void Update()
        {
            if (current != this)
            {
                return;
            }
            var module = currentInputModule;
            if (module != null && module.enabled && module.gameObject.activeInHierarchy)
            {
                module.Process();
            }
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        public abstract void Process();
    }

    public abstract class PointerInputModule : BaseInputModule
    {
    }

    public class StandaloneInputModule : PointerInputModule
    {
        protected StandaloneInputModule()
        {
        }

        // No mouse or touch reaches the stand-in, so there are no pointer events to send.
        public override void Process()
        {
        }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The system passed in is dropped; Unity's BaseEventData keeps it to answer
        /// currentInputModule and selectedObject.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}
