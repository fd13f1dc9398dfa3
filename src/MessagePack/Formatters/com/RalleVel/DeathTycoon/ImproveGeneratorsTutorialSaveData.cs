/*
 * Three MessagePack formatters for small save types, each mapping one object to a MessagePack
 * array by index. Serialize writes nil for a null object; otherwise it writes an array header
 * followed by the members in index order, and returns the number of bytes written. Deserialize
 * reverses this: a nil yields null, and otherwise it walks the array, reads each known index into
 * a local, and skips any other element. Only after the walk does it build the object and assign
 * the locals. Because shorter and longer arrays are both accepted, data with fewer or more members
 * than expected still reads.
 */
using System.Xml.Schema;
using MessagePack;
using MessagePack.Formatters;
using UnityEngine;
using UnityEngine.Serialization;
using MessagePack;
using MessagePack.Formatters;
using com.RalleVel.GameFramework.Generators.Improves;

namespace MessagePack.Formatters.com.RalleVel.DeathTycoon
{
    /// <summary>
    /// Maps ImproveGeneratorsTutorialSaveData to a one-element array that holds IsComplete.
    /// </summary>
    public sealed class ImproveGeneratorsTutorialSaveDataFormatter : IMessagePackFormatter<global::com.RalleVel.DeathTycoon.ImproveGeneratorsTutorialSaveData>
    {

        public global::com.RalleVel.DeathTycoon.ImproveGeneratorsTutorialSaveData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // A nil marker is a single byte, so readSize is 1 and the caller advances past it.
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            // Here readSize is the length of the header; after the loop it is overwritten with the
            // total consumed.
            var length = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            
            // Starts false, so an empty array yields an object with IsComplete false.
            var __IsComplete__ = default(bool);
            
            for (int i = 0; i < length; i++)
            {
                // Index 0 is IsComplete. Any further element is skipped whole with ReadNextBlock,
                // which returns that element's size, so offset stays aligned with the next
                // element.
                switch (i)
                {
                    case 0:
                        __IsComplete__ = MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        break;
                    default:
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }
            
            // Total bytes consumed from startOffset, header included, so the caller can continue
            // after this object.
            readSize = offset - startOffset;
            // The object is built only after every element is read: its parameterless constructor
            // runs first, and then IsComplete is overwritten.
            var ____result = new global::com.RalleVel.DeathTycoon.ImproveGeneratorsTutorialSaveData();
            ____result.IsComplete = __IsComplete__;
            
            return ____result;
        }

        public int Serialize(ref byte[] bytes, int offset, global::com.RalleVel.DeathTycoon.ImproveGeneratorsTutorialSaveData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // A null value is written as nil, one byte, and that count is returned.
            if (value == null)
            {
                return MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            
            // The count is fixed at 1, inside the 0 to 15 range a fixarray header holds, so the
            // header takes one byte. For IsComplete true the output is 0x91 then 0xC3, and the
            // method returns 2.
            offset += MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            offset += MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsComplete);
            
            
            return offset - startOffset;
        }
    }
}


namespace MessagePack.Formatters.com.RalleVel.DeathTycoon
{
    /// <summary>
    /// Uses the same layout as the formatter above, for TapEventsTutorialSaveData: a one-element
    /// array whose only member is IsComplete.
    /// </summary>
    public sealed class TapEventsTutorialSaveDataFormatter : IMessagePackFormatter<global::com.RalleVel.DeathTycoon.TapEventsTutorialSaveData>
    {

        public global::com.RalleVel.DeathTycoon.TapEventsTutorialSaveData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            
            var __IsComplete__ = default(bool);
            
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __IsComplete__ = MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        break;
                    default:
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }
            
            readSize = offset - startOffset;
            var ____result = new global::com.RalleVel.DeathTycoon.TapEventsTutorialSaveData();
            ____result.IsComplete = __IsComplete__;
            
            return ____result;
        }

        public int Serialize(ref byte[] bytes, int offset, global::com.RalleVel.DeathTycoon.TapEventsTutorialSaveData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            
            offset += MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            offset += MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsComplete);
            
            
            return offset - startOffset;
        }
    }
}


namespace MessagePack.Formatters.com.RalleVel.DeathTycoon
{
    /// <summary>
    /// Maps EventDailyRewardSaveData to a one-element array holding NextRewardTimestamp as a
    /// double.
    /// </summary>
    public sealed class EventDailyRewardSaveDataFormatter : IMessagePackFormatter<global::com.RalleVel.DeathTycoon.EventDailyRewardSaveData>
    {

        public global::com.RalleVel.DeathTycoon.EventDailyRewardSaveData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            
            // Stays 0 when the array is empty, so such input gives a timestamp of 0.
            var __NextRewardTimestamp__ = default(double);
            
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __NextRewardTimestamp__ = MessagePackBinary.ReadDouble(bytes, offset, out readSize);
                        break;
                    default:
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }
            
            readSize = offset - startOffset;
            var ____result = new global::com.RalleVel.DeathTycoon.EventDailyRewardSaveData();
            ____result.NextRewardTimestamp = __NextRewardTimestamp__;
            
            return ____result;
        }

        public int Serialize(ref byte[] bytes, int offset, global::com.RalleVel.DeathTycoon.EventDailyRewardSaveData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            
            offset += MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // A double is written as a 0xCB marker plus eight bytes, so with the one-byte header a
            // non-null value takes 10 bytes in all.
            offset += MessagePackBinary.WriteDouble(ref bytes, offset, value.NextRewardTimestamp);
            
            
            return offset - startOffset;
        }
    }
}
