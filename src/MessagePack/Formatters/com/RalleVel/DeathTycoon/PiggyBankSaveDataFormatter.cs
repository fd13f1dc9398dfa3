/*
 * Stores the piggy bank's balance and level as a two-slot MessagePack array, balance first, and
 * reads it back by slot position. Deserialize collects slot values into locals, steps over any
 * slot after the second, and only then creates the object and assigns both properties.
 */
#pragma warning disable 219
#pragma warning disable 168

namespace MessagePack.Formatters.com.RalleVel.DeathTycoon
{
    using MessagePack;


    /// <summary>
    /// Writes the piggy bank as a two-element array: CurrencyValue, CurrentLevelIndex.
    /// </summary>
    public sealed class PiggyBankSaveDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::com.RalleVel.DeathTycoon.PiggyBankSaveData>
    {
        
        /// <summary>
        /// Returns the bytes written. The balance always takes nine bytes as a float64 and the
        /// level takes its smallest integer form, so a balance of 250.5 at level 3 gives 1 + 9 + 1
        /// = 11 bytes.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::com.RalleVel.DeathTycoon.PiggyBankSaveData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                // Null becomes the one-byte nil marker.
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }
            
            var startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 2);
            offset += global::MessagePack.MessagePackBinary.WriteDouble(ref bytes, offset, value.CurrencyValue);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.CurrentLevelIndex);
            return offset - startOffset;
        }

        public global::com.RalleVel.DeathTycoon.PiggyBankSaveData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // Nil takes exactly one byte.
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            double __CurrencyValue__ = default(double);
            int __CurrentLevelIndex__ = default(int);
            
            // A header count of 1 reads only the balance and leaves the level at 0, and a count of
            // 0 leaves both at 0.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __CurrencyValue__ = global::MessagePack.MessagePackBinary.ReadDouble(bytes, offset, out readSize);
                        break;
                    case 1:
                        __CurrentLevelIndex__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    default:
                        // Slots past the level are skipped whole, so offset reaches the next slot.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }

            // Total bytes read for the record, header included.
            readSize = offset - startOffset;
            
            var result = new global::com.RalleVel.DeathTycoon.PiggyBankSaveData();
            result.CurrencyValue = __CurrencyValue__;
            result.CurrentLevelIndex = __CurrentLevelIndex__;
            return result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 219
