/*
 * Maps one tap event record to a two-slot MessagePack array and back by slot position, with the
 * key string first and the integer record second. The key goes through the resolver's string
 * formatter, while the record is written and read directly. Deserialize gathers both values into
 * locals, skips any further slots, then builds the object.
 */
#pragma warning disable 219
#pragma warning disable 168

namespace MessagePack.Formatters.com.RalleVel.DeathTycoon
{
    using MessagePack;


    /// <summary>
    /// Writes one tap event record as a two-element array: Key, Record.
    /// </summary>
    public sealed class TapEventDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::com.RalleVel.DeathTycoon.TapEventData>
    {
        
        /// <summary>
        /// Returns the bytes written. The string formatter's size includes the key's own length
        /// prefix, so offset lands right after the key before the integer is written.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::com.RalleVel.DeathTycoon.TapEventData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                // Null becomes the single nil byte.
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }
            
            var startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 2);
            offset += formatterResolver.GetFormatterWithVerify<string>().Serialize(ref bytes, offset, value.Key, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.Record);
            return offset - startOffset;
        }

        public global::com.RalleVel.DeathTycoon.TapEventData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // Nil consumes one byte.
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            string __Key__ = default(string);
            int __Record__ = default(int);
            
            // A missing key slot leaves Key null and a missing record slot leaves Record 0, so an
            // empty array gives a null Key and a Record of 0.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // The string formatter puts the key's full encoded length in readSize, so
                        // the next slot starts at the right offset.
                        __Key__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 1:
                        __Record__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    default:
                        // Extra slots are skipped as whole values.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }

            // Total bytes for the record, header included.
            readSize = offset - startOffset;
            
            var result = new global::com.RalleVel.DeathTycoon.TapEventData();
            result.Key = __Key__;
            result.Record = __Record__;
            return result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 219
