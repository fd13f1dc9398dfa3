/*
 * Turns a game state record into a MessagePack array and back, matching fields by slot position
 * rather than by name. Serialize writes a five-slot header and then each value in slot order.
 * Deserialize walks the count from the array header, stores slot i in a local, skips slots past 4,
 * and builds the object only after the loop. The two methods share no state and agree only on slot
 * order, so reordering slots makes saves written earlier load into the wrong fields.
 */
#pragma warning disable 219
#pragma warning disable 168

namespace MessagePack.Formatters.com.RalleVel.DeathTycoon
{
    using MessagePack;


    /// <summary>
    /// Writes the game state as a five-element array: SaveTimestamp, IsFirstSession,
    /// TotalRewardedAdsCompleted, TotalSoftCurrencyEarned, CurrentFirstTimeFlowStep. The step is
    /// written as its Int32 value.
    /// </summary>
    public sealed class GameStateSaveDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::com.RalleVel.DeathTycoon.GameStateSaveData>
    {
        
        /// <summary>
        /// Returns the number of bytes written from offset. The ref lets the library's writers swap
        /// in a larger buffer when this one runs out of room, so callers must use the array left in
        /// bytes afterwards.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::com.RalleVel.DeathTycoon.GameStateSaveData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }
            
            var startOffset = offset;
            // A fixarray header is one byte and can count at most 15 elements, so the 5 here must
            // match the five writes below.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 5);
            // A double always takes nine bytes, while an Int32 takes the smallest form that fits.
            // For example, 3 ads and step 2 give 1 + 9 + 1 + 1 + 9 + 1 = 22 bytes.
            offset += global::MessagePack.MessagePackBinary.WriteDouble(ref bytes, offset, value.SaveTimestamp);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsFirstSession);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.TotalRewardedAdsCompleted);
            offset += global::MessagePack.MessagePackBinary.WriteDouble(ref bytes, offset, value.TotalSoftCurrencyEarned);
            // The step goes out as a plain integer, so renumbering EFirstTimeFlowStep members
            // changes what stored saves mean.
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (int)value.CurrentFirstTimeFlowStep);
            return offset - startOffset;
        }

        /// <summary>
        /// Reads fields by array position; fields missing from a shorter record keep the class's own
        /// defaults.
        /// </summary>
        public global::com.RalleVel.DeathTycoon.GameStateSaveData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            double __SaveTimestamp__ = default(double);
            // Seeded with the field default of GameStateSaveData, not default(bool).
            bool __IsFirstSession__ = true;
            int __TotalRewardedAdsCompleted__ = default(int);
            double __TotalSoftCurrencyEarned__ = default(double);
            global::com.RalleVel.DeathTycoon.FtueStateController.EFirstTimeFlowStep __CurrentFirstTimeFlowStep__ = default(global::com.RalleVel.DeathTycoon.FtueStateController.EFirstTimeFlowStep);
            
            // A shorter array leaves later locals at their seeds. With length 3, the timestamp,
            // flag and ad count are read, currency stays 0.0 and the step stays the enum's zero
            // value.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __SaveTimestamp__ = global::MessagePack.MessagePackBinary.ReadDouble(bytes, offset, out readSize);
                        break;
                    case 1:
                        __IsFirstSession__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        break;
                    case 2:
                        __TotalRewardedAdsCompleted__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 3:
                        __TotalSoftCurrencyEarned__ = global::MessagePack.MessagePackBinary.ReadDouble(bytes, offset, out readSize);
                        break;
                    case 4:
                        __CurrentFirstTimeFlowStep__ = (global::com.RalleVel.DeathTycoon.FtueStateController.EFirstTimeFlowStep)global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    default:
                        // Slots past index 4 are skipped as whole values, nested content included,
                        // so an array of length 7 loads with slots 5 and 6 ignored.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }

            // Reports the total consumed, header included, so the caller resumes right after this
            // record.
            readSize = offset - startOffset;
            
            var result = new global::com.RalleVel.DeathTycoon.GameStateSaveData();
            result.SaveTimestamp = __SaveTimestamp__;
            result.IsFirstSession = __IsFirstSession__;
            result.TotalRewardedAdsCompleted = __TotalRewardedAdsCompleted__;
            result.TotalSoftCurrencyEarned = __TotalSoftCurrencyEarned__;
            result.CurrentFirstTimeFlowStep = __CurrentFirstTimeFlowStep__;
            return result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 219
