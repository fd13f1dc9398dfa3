/*
 * Extends Unity's standalone input module so a subscribed handler can decide each frame whether
 * event processing runs; without a subscriber, processing runs as usual.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;

namespace com.RalleVel
{
    public class BetterInputModule : StandaloneInputModule
    {
        public delegate bool OnProcessEventHandler(ref bool active);

        public BetterInputModule() : base()
        {
        }

        public event OnProcessEventHandler OnProcess;


        public override void Process()
        {
            if (OnProcess != null)
            {
                bool active = true;
                // Only the handler's return value decides whether base processing runs this frame.
                bool processEvents = OnProcess(ref active);

                if (processEvents)
                    base.Process();
            }
            else
            {
                base.Process();
            }
        }
    }
}
