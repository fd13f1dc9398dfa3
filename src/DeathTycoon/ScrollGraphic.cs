/*
 * Scrolls the texture of the required Graphic's material at a constant velocity every update. The
 * updates are driven by UpdateManager, not Unity's Update: the component registers in Awake and
 * unregisters when destroyed.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon {
    [RequireComponent(typeof(Graphic))]
    public class ScrollGraphic : BetterBehaviour, IUpdatable
    {
        [SerializeField] private Vector2 _velocity;

        private Material _material;

        public UpdateNodeInfo UpdateNode { get => _updateNode; set => _updateNode = value; }
        private UpdateNodeInfo _updateNode;

        private void OnDestroy()
        {
            if (Singleton<UpdateManager>.HasInstance)
            {
                Singleton<UpdateManager>.Instance.Remove(this);
            }
        }
        private void Awake()
        {
            _material = GetComponent<Graphic>().material;
            _material.mainTextureOffset = Vector2.zero;

            Singleton<UpdateManager>.Instance.Add(this);
        }
        public void OnUpdate()
        {
            var offset = _material.mainTextureOffset;
            offset += _velocity * Time.deltaTime;
            // Each axis wraps only in the direction it moves, and the loop handles jumps of more
            // than one unit. Example: velocity x 0.5 with offset 0.9 after 0.4 s gives 1.1, which
            // wraps to 0.1. An axis with zero velocity is never wrapped.
            if (_velocity.x > 0)
            {
                while (offset.x >= 1)
                {
                    offset.x -= 1;
                }
            }
            else if (_velocity.x < 0)
            {
                while (offset.x <= -1)
                {
                    offset.x += 1;
                }
            }

            if (_velocity.y > 0)
            {
                while (offset.y >= 1)
                {
                    offset.y -= 1;
                }
            }
            else if (_velocity.y < 0)
            {
                while (offset.y <= -1)
                {
                    offset.y += 1;
                }
            }
            _material.mainTextureOffset = offset;
        }
    }
}
