/*
 * Adds a MessagePack-serialized meta section under key 6 to the idle-game save data. The section
 * is created lazily on first access and refreshed from live state by FillData.
 */
using MessagePack;
using UnityEngine;
using com.RalleVel.GameFramework.Demo;

namespace com.RalleVel.GameFramework.Demo
{
    [MessagePackObject]
    public class DemoData : IdleGameSaveData_v1
    {
        private MetaSaveData _meta;

        [Key(6)]
        public MetaSaveData Meta
        {
            get
            {
                if(_meta == null)
                {
                    _meta = new MetaSaveData();
                }
                return _meta;
            }
            set => _meta = value;
        }

        public override void FillData()
        {
            base.FillData();
            Meta.FillData();
        }
        public override void Clear()
        {
            base.Clear();
            // Nulling the field instead of clearing it makes the next Meta access build a fresh
            // instance with default values.
            _meta = null;
        }
    }
}
