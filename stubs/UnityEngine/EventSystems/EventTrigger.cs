// Stand-in for Unity's EventTrigger: entries whose callbacks run when the matching pointer event is sent.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1,
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4
    }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        private List<Entry> _triggers = new List<Entry>();

        public List<Entry> triggers
        {
            get => _triggers;
            set => _triggers = value;
        }

        /// <summary>
        /// Only clicks reach the entries here. Unity's EventTrigger also forwards enter, exit,
        /// down, up and other events, so entries of those types never run in this stub.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in _triggers.ToArray())
            {
                if (entry.eventID == id)
                {
                    entry.callback.Invoke(eventData);
                }
            }
        }
    }
}
