/*
 * MessagePack formatter for ImproveGeneratorsSaveData, stored as a one-element array whose index 0
 * is CurrentGlobalIndexes, an int array. This class only frames the array and skips extra
 * elements; the int[] encoding comes from the resolver passed to each call. Both methods return or
 * report the byte count, so an enclosing formatter can step past the object.
 */
using System;
using System.Xml.Schema;
using MessagePack;
using MessagePack.Formatters;
using UnityEngine;
using UnityEngine.Serialization;
using MessagePack;
using MessagePack.Formatters;
using System;
using com.RalleVel.GameFramework.Generators.Improves;

namespace MessagePack.Formatters.com.RalleVel.GameFramework.Generators.Improves
{
    public sealed class ImproveGeneratorsSaveDataFormatter : IMessagePackFormatter<global::com.RalleVel.GameFramework.Generators.Improves.ImproveGeneratorsSaveData>
    {

        public global::com.RalleVel.GameFramework.Generators.Improves.ImproveGeneratorsSaveData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            
            // Left null when the outer array is empty; nothing here replaces it with an empty
            // array.
            var __CurrentGlobalIndexes__ = default(System.Int32[]);
            
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __CurrentGlobalIndexes__ = formatterResolver.GetFormatterWithVerify<int[]>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        // Elements past index 0 are skipped by their size, so readSize reflects
                        // what was consumed and offset stays on an element boundary.
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }
            
            readSize = offset - startOffset;
            var ____result = new global::com.RalleVel.GameFramework.Generators.Improves.ImproveGeneratorsSaveData();
            ____result.CurrentGlobalIndexes = __CurrentGlobalIndexes__;
            
            return ____result;
        }

        public int Serialize(ref byte[] bytes, int offset, global::com.RalleVel.GameFramework.Generators.Improves.ImproveGeneratorsSaveData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                // Nil for a null object takes one byte, which is the count returned.
                return MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            
            // The header states one element, matching the single nested write below.
            offset += MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            offset += formatterResolver.GetFormatterWithVerify<int[]>().Serialize(ref bytes, offset, value.CurrentGlobalIndexes, formatterResolver);
            
            return offset - startOffset;
        }
    }
}
