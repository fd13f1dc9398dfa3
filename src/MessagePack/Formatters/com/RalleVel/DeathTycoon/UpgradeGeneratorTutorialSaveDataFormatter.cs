/*
 * Turns upgrade generator tutorial save data into MessagePack bytes and back. Serialize writes nil
 * for a null object, and otherwise a one-element array holding IsComplete. Deserialize reads that
 * layout into a new object. Both report how many bytes they used from offset, so a caller can step
 * on to the next value in the buffer.
 */
#pragma warning disable 219
#pragma warning disable 168

namespace MessagePack.Formatters.com.RalleVel.DeathTycoon
{
    using MessagePack;


    /// <summary>
    /// Writes the upgrade generator tutorial state as a one-element array: IsComplete.
    /// </summary>
    public sealed class UpgradeGeneratorTutorialSaveDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::com.RalleVel.DeathTycoon.UpgradeGeneratorTutorialSaveData>
    {
        
        public int Serialize(ref byte[] bytes, int offset, global::com.RalleVel.DeathTycoon.UpgradeGeneratorTutorialSaveData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }
            
            var startOffset = offset;
            // The header goes first so a reader knows how many elements follow; a one-element
            // array header takes a single byte.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsComplete);
            // Bytes written: for example, one header byte plus one boolean byte gives 2.
            return offset - startOffset;
        }

        public global::com.RalleVel.DeathTycoon.UpgradeGeneratorTutorialSaveData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // A nil marker is a single byte.
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            bool __IsComplete__ = default(bool);
            
            // Fields past index 0 are skipped, and an empty array leaves IsComplete false.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __IsComplete__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }

            // Covers the header and every element: for example, 2 for an array holding true.
            readSize = offset - startOffset;
            
            var result = new global::com.RalleVel.DeathTycoon.UpgradeGeneratorTutorialSaveData();
            result.IsComplete = __IsComplete__;
            return result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 219
