/*
 * Converts a controller's objective progress to a two-slot MessagePack array and back by position.
 * The reward index comes first and the objective index second, the reverse of the expansion
 * record's order. Deserialize fills locals from whatever slots the header reports, skips slots
 * past the second, and builds the object only after that, so both methods must keep the same slot
 * order.
 */
#pragma warning disable 219
#pragma warning disable 168

namespace MessagePack.Formatters.com.RalleVel.DeathTycoon
{
    using MessagePack;


    /// <summary>
    /// Writes one controller's objective progress as a two-element array: CurrentRewardIndex,
    /// CurrentObjectiveIndex.
    /// </summary>
    public sealed class GeneratorObjectivesDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::com.RalleVel.DeathTycoon.GeneratorObjectivesData>
    {
        
        /// <summary>
        /// Returns the bytes written. Both values use the smallest integer encoding, so an index of
        /// -1 takes one byte as a negative fixint.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::com.RalleVel.DeathTycoon.GeneratorObjectivesData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                // Null is written as the single nil byte.
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }
            
            var startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 2);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.CurrentRewardIndex);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.CurrentObjectiveIndex);
            return offset - startOffset;
        }

        /// <summary>
        /// Reads fields by array position; fields missing from a shorter record keep the class's own
        /// defaults.
        /// </summary>
        public global::com.RalleVel.DeathTycoon.GeneratorObjectivesData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // The nil marker is one byte long.
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            int __CurrentRewardIndex__ = default(int);
            // Seeded with the field default of GeneratorObjectivesData, not default(int).
            int __CurrentObjectiveIndex__ = -1;
            
            // Worked case: a one-slot array [3] gives reward index 3 and objective index -1, and
            // an empty array gives 0 and -1.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __CurrentRewardIndex__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 1:
                        // ReadInt32 accepts the one-byte negative form, so a -1 written by
                        // Serialize reads back as -1.
                        __CurrentObjectiveIndex__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    default:
                        // Extra slots are skipped as whole values, which keeps offset on the next
                        // slot boundary.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }

            // Total bytes consumed, header included.
            readSize = offset - startOffset;
            
            var result = new global::com.RalleVel.DeathTycoon.GeneratorObjectivesData();
            result.CurrentRewardIndex = __CurrentRewardIndex__;
            result.CurrentObjectiveIndex = __CurrentObjectiveIndex__;
            return result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 219
