/*
 * Writes CardData as a five-element MessagePack array in the fixed order Key, Level, Quantity,
 * Viewed, LevelUpgradeNotified, and reads it back by position. A null value is written as nil and
 * read back as null. Deserialize accepts arrays of any length: fields past the end keep their
 * defaults, and extra elements are skipped. Both methods report how many bytes they used, so a
 * caller such as a list formatter can step to the next element.
 */
#pragma warning disable 219
#pragma warning disable 168

namespace MessagePack.Formatters.com.RalleVel.DeathTycoon
{
    using MessagePack;


    public sealed class CardDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::com.RalleVel.DeathTycoon.CardData>
    {
        
        public int Serialize(ref byte[] bytes, int offset, global::com.RalleVel.DeathTycoon.CardData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                // Writes a single nil byte. Deserialize detects it and returns null with readSize
                // 1.
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }
            
            var startOffset = offset;
            // The count 5 must match the number of writes that follow. The fixed-array form holds
            // counts up to 15 in the header byte.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 5);
            offset += formatterResolver.GetFormatterWithVerify<string>().Serialize(ref bytes, offset, value.Key, formatterResolver);
            // Level is a byte, so only levels from 0 to 255 can be stored.
            offset += global::MessagePack.MessagePackBinary.WriteByte(ref bytes, offset, value.Level);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.Quantity);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.Viewed);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.LevelUpgradeNotified);
            return offset - startOffset;
        }

        public global::com.RalleVel.DeathTycoon.CardData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            // The element count from the header drives the loop below. Position alone decides
            // which field each element fills.
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            string __Key__ = default(string);
            byte __Level__ = default(byte);
            int __Quantity__ = default(int);
            bool __Viewed__ = default(bool);
            int __LevelUpgradeNotified__ = default(int);
            
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __Key__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 1:
                        __Level__ = global::MessagePack.MessagePackBinary.ReadByte(bytes, offset, out readSize);
                        break;
                    case 2:
                        __Quantity__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 3:
                        __Viewed__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        break;
                    case 4:
                        __LevelUpgradeNotified__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    // Elements beyond the five known ones are skipped whole, so an array with more
                    // fields still loads.
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }

            // Replaces the header's readSize with the total bytes consumed, from the header
            // through the last element.
            readSize = offset - startOffset;
            
            // Fields missing from a short array keep their defaults. For example, a 3-element
            // array leaves Viewed false and LevelUpgradeNotified 0.
            var result = new global::com.RalleVel.DeathTycoon.CardData();
            result.Key = __Key__;
            result.Level = __Level__;
            result.Quantity = __Quantity__;
            result.Viewed = __Viewed__;
            result.LevelUpgradeNotified = __LevelUpgradeNotified__;
            return result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 219
