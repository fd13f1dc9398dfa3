/*
 * Exposes the badge flags as a bit array built once from the saved integer words in Data, then
 * cached so later reads and edits share one instance.
 */
using System;
using System.Collections;
using com.RalleVel.GameFramework.Persistence;

namespace com.RalleVel.GameFramework.Badges
{
    public class BadgesPersistenceManager: PersistenceManager<BadgesModule, BadgesSaveData>
    {
        private BitArray _flags;

        public BadgesPersistenceManager()
        {
        }

        public BitArray Flags
        {
            get
            {
                if (_flags == null)
                {
                    // With no saved words, starts with 32 cleared bits; otherwise each saved int
                    // supplies 32 bits.
                    if (Data.Flags == null)
                        _flags = new BitArray(32);
                    else
                        _flags = new BitArray(Data.Flags);
                }

                return _flags;
            }
            set { _flags = value; }
        }
    }
}
