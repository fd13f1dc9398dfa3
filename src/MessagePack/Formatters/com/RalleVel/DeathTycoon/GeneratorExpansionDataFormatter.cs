/*
 * Converts a generator's expansion progress to a two-slot MessagePack array and back, with slot 0
 * holding the expansion index and slot 1 the reward index. Serialize writes the header and both
 * integers. Deserialize reads as many slots as the header reports, keeps 0 for absent slots and
 * skips extras, then sets both properties on a new object.
 */
#pragma warning disable 219
#pragma warning disable 168

namespace MessagePack.Formatters.com.RalleVel.DeathTycoon
{
    using MessagePack;


    /// <summary>
    /// Writes one generator's expansion progress as a two-element array: CurrentExpansionIndex,
    /// CurrentRewardIndex.
    /// </summary>
    public sealed class GeneratorExpansionDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::com.RalleVel.DeathTycoon.GeneratorExpansionData>
    {
        
        /// <summary>
        /// Returns the bytes written. Each index uses the smallest integer form, so values from 0
        /// to 127 cost one byte each and a record of (4, 2) totals 3 bytes.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::com.RalleVel.DeathTycoon.GeneratorExpansionData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                // Null becomes the one-byte nil marker, which Deserialize maps back to null.
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }
            
            var startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 2);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.CurrentExpansionIndex);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.CurrentRewardIndex);
            return offset - startOffset;
        }

        public global::com.RalleVel.DeathTycoon.GeneratorExpansionData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // Nil is one byte, so that is all this call consumes.
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            int __CurrentExpansionIndex__ = default(int);
            int __CurrentRewardIndex__ = default(int);
            
            // An empty array leaves both indices at 0, and a one-slot array sets only the
            // expansion index.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __CurrentExpansionIndex__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 1:
                        __CurrentRewardIndex__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    default:
                        // Trailing slots that this layout does not know are stepped over as whole
                        // values, so offset stays on a slot boundary.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }

            // Total bytes consumed, from the header through the last slot.
            readSize = offset - startOffset;
            
            var result = new global::com.RalleVel.DeathTycoon.GeneratorExpansionData();
            result.CurrentExpansionIndex = __CurrentExpansionIndex__;
            result.CurrentRewardIndex = __CurrentRewardIndex__;
            return result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 219
