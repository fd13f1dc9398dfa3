/*
 * Converts the running deal save data to and from a two-element MessagePack array. The deal key
 * goes through the resolver's string formatter, the end timestamp is written directly as a double,
 * and Deserialize maps the array positions back to the same two properties.
 */
#pragma warning disable 219
#pragma warning disable 168

namespace MessagePack.Formatters.com.RalleVel.DeathTycoon
{
    using MessagePack;


    /// <summary>
    /// Writes the running deal as a two-element array: CurrentDealKey, CurrendDealEndTimestamp.
    /// </summary>
    public sealed class DealSaveDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::com.RalleVel.DeathTycoon.DealSaveData>
    {
        
        /// <summary>
        /// Returns how many bytes were written from offset, so callers can chain it with other
        /// writes into the same buffer.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::com.RalleVel.DeathTycoon.DealSaveData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }
            
            var startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 2);
            // Element 0 is the key; swapping this write with the timestamp's would read each back
            // into the wrong field.
            offset += formatterResolver.GetFormatterWithVerify<string>().Serialize(ref bytes, offset, value.CurrentDealKey, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteDouble(ref bytes, offset, value.CurrendDealEndTimestamp);
            return offset - startOffset;
        }

        public global::com.RalleVel.DeathTycoon.DealSaveData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // A single nil byte stands for the whole object, so readSize is 1 and null is
            // returned.
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            // An array shorter than two leaves the key null and the timestamp 0.
            string __CurrentDealKey__ = default(string);
            double __CurrendDealEndTimestamp__ = default(double);
            
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __CurrentDealKey__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 1:
                        __CurrendDealEndTimestamp__ = global::MessagePack.MessagePackBinary.ReadDouble(bytes, offset, out readSize);
                        break;
                    default:
                        // Any extra elements are skipped by their encoded size.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }

            // Replaces the last element's size with the span from the array header to the end.
            readSize = offset - startOffset;
            
            var result = new global::com.RalleVel.DeathTycoon.DealSaveData();
            result.CurrentDealKey = __CurrentDealKey__;
            result.CurrendDealEndTimestamp = __CurrendDealEndTimestamp__;
            return result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 219
