/*
 * Stores a temporary boost's end timestamp as a one-slot MessagePack array and reads it back by
 * position. Serialize writes a one-byte header and a float64. Deserialize reads slot 0 into a
 * local, skips later slots, and then sets the property on a new object.
 */
#pragma warning disable 219
#pragma warning disable 168

namespace MessagePack.Formatters.com.RalleVel.DeathTycoon
{
    using MessagePack;


    /// <summary>
    /// Writes the active boost as a single-element array: ActiveBoostEndTimestamp (0 when none).
    /// </summary>
    public sealed class TemporaryBoostSaveDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::com.RalleVel.DeathTycoon.TemporaryBoostSaveData>
    {
        
        /// <summary>
        /// Returns the bytes written, always 10 for a non-null record: one header byte and nine
        /// bytes for the double.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::com.RalleVel.DeathTycoon.TemporaryBoostSaveData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                // Null is written as the one-byte nil.
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }
            
            var startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            offset += global::MessagePack.MessagePackBinary.WriteDouble(ref bytes, offset, value.ActiveBoostEndTimestamp);
            return offset - startOffset;
        }

        public global::com.RalleVel.DeathTycoon.TemporaryBoostSaveData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // Nil consumes a single byte.
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            double __ActiveBoostEndTimestamp__ = default(double);
            
            // An empty array leaves the timestamp at 0.0.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __ActiveBoostEndTimestamp__ = global::MessagePack.MessagePackBinary.ReadDouble(bytes, offset, out readSize);
                        break;
                    default:
                        // Further slots are stepped over as whole values.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }

            // Total bytes consumed, which is 10 for the layout Serialize writes.
            readSize = offset - startOffset;
            
            // The object is created only after the loop, so a read that throws leaves no partly
            // filled record behind.
            var result = new global::com.RalleVel.DeathTycoon.TemporaryBoostSaveData();
            result.ActiveBoostEndTimestamp = __ActiveBoostEndTimestamp__;
            return result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 219
