/*
 * Converts the generator expansion save data to and from MessagePack as a one-element array whose
 * only entry is the GeneratorExpansionData array, which the resolver's formatter for that array
 * type writes and reads element by element. Because reading goes by index and skips unknown
 * indexes, data with extra elements after index 0 still loads.
 */
#pragma warning disable 219
#pragma warning disable 168

namespace MessagePack.Formatters.com.RalleVel.DeathTycoon
{
    using MessagePack;


    /// <summary>
    /// Wraps the per-generator expansion array as a single-element array.
    /// </summary>
    public sealed class ExpandGeneratorsSaveDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::com.RalleVel.DeathTycoon.ExpandGeneratorsSaveData>
    {
        
        public int Serialize(ref byte[] bytes, int offset, global::com.RalleVel.DeathTycoon.ExpandGeneratorsSaveData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }
            
            var startOffset = offset;
            // One element: the header is one byte and is followed directly by the nested array.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // The nested array carries its own header and length, so its size here depends on the
            // number of generators.
            offset += formatterResolver.GetFormatterWithVerify<global::com.RalleVel.DeathTycoon.GeneratorExpansionData[]>().Serialize(ref bytes, offset, value.GeneratorExpansionData, formatterResolver);
            return offset - startOffset;
        }

        public global::com.RalleVel.DeathTycoon.ExpandGeneratorsSaveData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // Nil here means the whole save data was null, not just its array.
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            // Stays null if the stored outer array is empty.
            global::com.RalleVel.DeathTycoon.GeneratorExpansionData[] __GeneratorExpansionData__ = default(global::com.RalleVel.DeathTycoon.GeneratorExpansionData[]);
            
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __GeneratorExpansionData__ = formatterResolver.GetFormatterWithVerify<global::com.RalleVel.DeathTycoon.GeneratorExpansionData[]>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        // Reads nothing from indexes past 0; only the offset moves past them.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }

            readSize = offset - startOffset;
            
            var result = new global::com.RalleVel.DeathTycoon.ExpandGeneratorsSaveData();
            result.GeneratorExpansionData = __GeneratorExpansionData__;
            return result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 219
