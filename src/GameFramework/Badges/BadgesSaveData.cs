/*
 * MessagePack-serializable save record that snapshots the badge flags as packed 32-bit integers
 * whenever Fill is called.
 */
using System;
using MessagePack;
using com.RalleVel.GameFramework.Persistence;
using UnityEngine;

namespace com.RalleVel.GameFramework.Badges
{
    [MessagePackObject(false)]
    public class BadgesSaveData: ISaveData<BadgesModule>
    {
        [SerializeField]
        private int[] _flags;

        public BadgesSaveData()
        {
        }

        [Key(0)]
        public int[] Flags
        {
            get { return _flags; }
            set { _flags = value; }
        }

        public void Fill(BadgesModule context)
        {
            // Rounds up to whole 32-bit words: 40 flags give CeilToInt(1.25) = 2 ints, and CopyTo
            // packs the bits into them.
            _flags = new int[Mathf.CeilToInt(context.Persistence.Flags.Count / 32f)];
            context.Persistence.Flags.CopyTo(_flags, 0);
        }
    }
}
