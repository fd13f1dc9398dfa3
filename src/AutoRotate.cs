/*
 * Spins the transform about its local axes through the shared UpdateManager: the object registers
 * on enable, unregisters on disable or destroy, and each OnUpdate turns it a step.
 */
using DG.Tweening;
using MEC;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

namespace com.RalleVel
{
    public class AutoRotate : BetterBehaviour, IUpdatable
    {

        [SerializeField] private Vector3 _angularSpeed;

        private UpdateNodeInfo _updateNode;
        public UpdateNodeInfo UpdateNode { get { return _updateNode; } set { _updateNode = value; } }

        private void OnEnable()
        {
            Singleton<UpdateManager>.Instance.Add(this);
        }

        private void OnDisable()
        {
            if (Singleton<UpdateManager>.HasInstance) Singleton<UpdateManager>.Instance.Remove(this);
        }

        private void OnDestroy()
        {
            if (Singleton<UpdateManager>.HasInstance) Singleton<UpdateManager>.Instance.Remove(this);
        }

        public void OnUpdate()
        {
            // Scaled by frame time, so _angularSpeed is degrees per second; (0, 90, 0) gives a
            // quarter turn each second.
            Transform.Rotate(_angularSpeed * Time.deltaTime, Space.Self);
        }
    }
}
