/*
 * Writes CurrencyPackData as a two-element MessagePack array of Key then EndTimestamp, and reads
 * it back by position. Null is written as nil and read back as null. Missing trailing fields keep
 * their defaults, and extra elements are skipped.
 */
#pragma warning disable 219
#pragma warning disable 168

namespace MessagePack.Formatters.com.RalleVel.DeathTycoon
{
    using MessagePack;


    public sealed class CurrencyPackDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::com.RalleVel.DeathTycoon.CurrencyPackData>
    {
        
        public int Serialize(ref byte[] bytes, int offset, global::com.RalleVel.DeathTycoon.CurrencyPackData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }
            
            var startOffset = offset;
            // The count 2 must match the two writes below.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 2);
            offset += formatterResolver.GetFormatterWithVerify<string>().Serialize(ref bytes, offset, value.Key, formatterResolver);
            // Written as a MessagePack float64, which is always 9 bytes: one marker byte and eight
            // data bytes.
            offset += global::MessagePack.MessagePackBinary.WriteDouble(ref bytes, offset, value.EndTimestamp);
            return offset - startOffset;
        }

        public global::com.RalleVel.DeathTycoon.CurrencyPackData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            // The element count read here decides how many fields the loop fills.
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            string __Key__ = default(string);
            double __EndTimestamp__ = default(double);
            
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __Key__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 1:
                        __EndTimestamp__ = global::MessagePack.MessagePackBinary.ReadDouble(bytes, offset, out readSize);
                        break;
                    default:
                        // Skips any element past the second, so an array with more fields still
                        // loads.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }

            // Total bytes consumed. For example, a 1-byte header, a 4-byte three-character key and
            // a 9-byte double give 14.
            readSize = offset - startOffset;
            
            // A one-element array leaves EndTimestamp at 0.
            var result = new global::com.RalleVel.DeathTycoon.CurrencyPackData();
            result.Key = __Key__;
            result.EndTimestamp = __EndTimestamp__;
            return result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 219
