/*
 * Writes CurrencyPacksSaveData as a one-element MessagePack array that holds the
 * CurrencyPacksTimers array, and reads it back by position. The inner array goes through the
 * resolver's formatter for CurrencyPackData[]. GeneratedResolver maps that type to an
 * ArrayFormatter, which uses CurrencyPackDataFormatter for each entry. Null is written as nil and
 * read back as null.
 */
#pragma warning disable 219
#pragma warning disable 168

namespace MessagePack.Formatters.com.RalleVel.DeathTycoon
{
    using MessagePack;


    public sealed class CurrencyPacksSaveDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::com.RalleVel.DeathTycoon.CurrencyPacksSaveData>
    {
        
        public int Serialize(ref byte[] bytes, int offset, global::com.RalleVel.DeathTycoon.CurrencyPacksSaveData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }
            
            var startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // GetFormatterWithVerify throws if no formatter is registered for CurrencyPackData[].
            offset += formatterResolver.GetFormatterWithVerify<global::com.RalleVel.DeathTycoon.CurrencyPackData[]>().Serialize(ref bytes, offset, value.CurrencyPacksTimers, formatterResolver);
            return offset - startOffset;
        }

        public global::com.RalleVel.DeathTycoon.CurrencyPacksSaveData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            // An empty array skips the loop and leaves CurrencyPacksTimers null.
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            global::com.RalleVel.DeathTycoon.CurrencyPackData[] __CurrencyPacksTimers__ = default(global::com.RalleVel.DeathTycoon.CurrencyPackData[]);
            
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __CurrencyPacksTimers__ = formatterResolver.GetFormatterWithVerify<global::com.RalleVel.DeathTycoon.CurrencyPackData[]>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        // Elements after the first are skipped, so an array with more fields still
                        // loads.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }

            readSize = offset - startOffset;
            
            var result = new global::com.RalleVel.DeathTycoon.CurrencyPacksSaveData();
            // Assigns the deserialized array, or null if it was nil or missing.
            result.CurrencyPacksTimers = __CurrencyPacksTimers__;
            return result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 219
