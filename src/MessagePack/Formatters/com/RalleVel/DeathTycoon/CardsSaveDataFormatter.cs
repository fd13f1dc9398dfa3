/*
 * Writes CardsSaveData as a one-element MessagePack array that holds the Cards list, and reads it
 * back by position. The list itself is handled by the formatter that the resolver returns for
 * List<CardData>. GeneratedResolver supplies a ListFormatter for this, and it formats each
 * CardData through the same resolver. Null is written as nil and read back as null.
 */
#pragma warning disable 219
#pragma warning disable 168

namespace MessagePack.Formatters.com.RalleVel.DeathTycoon
{
    using MessagePack;


    public sealed class CardsSaveDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::com.RalleVel.DeathTycoon.CardsSaveData>
    {
        
        public int Serialize(ref byte[] bytes, int offset, global::com.RalleVel.DeathTycoon.CardsSaveData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }
            
            var startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // GetFormatterWithVerify throws if the resolver has no formatter for this list type,
            // so List<CardData> must stay registered.
            offset += formatterResolver.GetFormatterWithVerify<System.Collections.Generic.List<global::com.RalleVel.DeathTycoon.CardData>>().Serialize(ref bytes, offset, value.Cards, formatterResolver);
            return offset - startOffset;
        }

        public global::com.RalleVel.DeathTycoon.CardsSaveData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            // An empty array skips the loop and leaves Cards null.
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            System.Collections.Generic.List<global::com.RalleVel.DeathTycoon.CardData> __Cards__ = default(System.Collections.Generic.List<global::com.RalleVel.DeathTycoon.CardData>);
            
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __Cards__ = formatterResolver.GetFormatterWithVerify<System.Collections.Generic.List<global::com.RalleVel.DeathTycoon.CardData>>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        // Elements after the first are skipped, so an array with more fields still
                        // loads.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }

            // Bytes consumed: the header plus the whole list, plus any skipped elements.
            readSize = offset - startOffset;
            
            var result = new global::com.RalleVel.DeathTycoon.CardsSaveData();
            result.Cards = __Cards__;
            return result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 219
