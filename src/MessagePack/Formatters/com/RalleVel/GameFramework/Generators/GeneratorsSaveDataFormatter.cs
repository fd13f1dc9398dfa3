/*
 * MessagePack formatter for GeneratorsSaveData, a two-element array holding SaveTimestamp as a
 * double at index 0 and the generator list at index 1. The list is an array of GameFramework
 * GeneratorData, and its encoding, each element's included, comes from the resolver's formatter
 * for that array type. The per-generator layout is therefore decided outside this class. Elements
 * are matched by position: missing ones leave defaults, and extra ones are skipped.
 */
using System.Collections.Generic;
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
    public sealed class GeneratorsSaveDataFormatter : IMessagePackFormatter<global::com.RalleVel.GameFramework.Generators.GeneratorsSaveData>
    {

        public global::com.RalleVel.GameFramework.Generators.GeneratorsSaveData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            
            var __SaveTimestamp__ = default(double);
            // Null when index 1 is absent, so a one-element array restores the timestamp and
            // leaves List null.
            var __List__ = default(GeneratorData[]);
            
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __SaveTimestamp__ = MessagePackBinary.ReadDouble(bytes, offset, out readSize);
                        break;
                    case 1:
                        // The readSize from the nested call spans the whole list, every generator
                        // included, so offset lands on the next outer element.
                        __List__ = formatterResolver.GetFormatterWithVerify<global::com.RalleVel.GameFramework.Generators.GeneratorData[]>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }
            
            readSize = offset - startOffset;
            var ____result = new global::com.RalleVel.GameFramework.Generators.GeneratorsSaveData();
            ____result.SaveTimestamp = __SaveTimestamp__;
            ____result.List = __List__;
            
            return ____result;
        }

        public int Serialize(ref byte[] bytes, int offset, global::com.RalleVel.GameFramework.Generators.GeneratorsSaveData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            
            // For a non-null value the output is one header byte, nine bytes of double, then the
            // list bytes reported by the nested formatter.
            offset += MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 2);
            offset += MessagePackBinary.WriteDouble(ref bytes, offset, value.SaveTimestamp);
            offset += formatterResolver.GetFormatterWithVerify<global::com.RalleVel.GameFramework.Generators.GeneratorData[]>().Serialize(ref bytes, offset, value.List, formatterResolver);
            
            return offset - startOffset;
        }
    }
}
