/*
 * MessagePack formatter for the GameFramework GeneratorData, stored as a two-element array: Level
 * as an unsigned 32-bit integer at index 0 and NextGenerationTimeLeft as a 32-bit float at index
 * 1. Deserialize reads whichever of the two indices are present and skips any beyond them. It then
 * creates the object and assigns both members, so a missing element leaves its member at 0.
 */
using System.Xml.Schema;
using MessagePack;
using MessagePack.Formatters;
using UnityEngine;
using UnityEngine.Serialization;
using MessagePack;
using MessagePack.Formatters;
using com.RalleVel.GameFramework.Generators;

namespace MessagePack.Formatters.com.RalleVel.GameFramework.Generators
{
    public sealed class GeneratorDataFormatter : IMessagePackFormatter<global::com.RalleVel.GameFramework.Generators.GeneratorData>
    {

        public global::com.RalleVel.GameFramework.Generators.GeneratorData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // A nil byte means the generator was saved as null; only that one byte is consumed.
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            
            var __Level__ = default(uint);
            // Both locals start at 0, so a one-element array restores Level and leaves
            // NextGenerationTimeLeft at 0.
            var __NextGenerationTimeLeft__ = default(float);
            
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __Level__ = MessagePackBinary.ReadUInt32(bytes, offset, out readSize);
                        break;
                    case 1:
                        __NextGenerationTimeLeft__ = MessagePackBinary.ReadSingle(bytes, offset, out readSize);
                        break;
                    default:
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }
            
            readSize = offset - startOffset;
            var ____result = new global::com.RalleVel.GameFramework.Generators.GeneratorData();
            ____result.Level = __Level__;
            ____result.NextGenerationTimeLeft = __NextGenerationTimeLeft__;
            
            return ____result;
        }

        public int Serialize(ref byte[] bytes, int offset, global::com.RalleVel.GameFramework.Generators.GeneratorData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            
            // Header count 2 matches the two writes that follow. If a member is added or removed,
            // this count must change with it, or readers will misread the following bytes.
            offset += MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 2);
            offset += MessagePackBinary.WriteUInt32(ref bytes, offset, value.Level);
            // A float is written as a 0xCA marker plus four bytes.
            offset += MessagePackBinary.WriteSingle(ref bytes, offset, value.NextGenerationTimeLeft);
            
            return offset - startOffset;
        }
    }
}
