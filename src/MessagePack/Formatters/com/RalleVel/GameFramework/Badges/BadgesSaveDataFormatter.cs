/*
 * MessagePack formatter for BadgesSaveData, whose only member, Flags, sits at index 0 of a
 * one-element array. The int array itself is handed to whatever formatter the supplied resolver
 * returns for int[], so the element encoding is decided there. This class only writes the outer
 * header, reads the outer array back and keeps the offsets in step.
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
using com.RalleVel.GameFramework.Badges;

namespace MessagePack.Formatters.com.RalleVel.GameFramework.Badges
{
    public sealed class BadgesSaveDataFormatter : IMessagePackFormatter<global::com.RalleVel.GameFramework.Badges.BadgesSaveData>
    {

        public global::com.RalleVel.GameFramework.Badges.BadgesSaveData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            
            // Remains null when the incoming array has no elements, so in that case Flags is
            // assigned null.
            var __Flags__ = default(System.Int32[]);
            
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // The nested formatter reports its own byte count through readSize, which
                        // the loop adds to offset like any other element.
                        __Flags__ = formatterResolver.GetFormatterWithVerify<int[]>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }
            
            readSize = offset - startOffset;
            var ____result = new global::com.RalleVel.GameFramework.Badges.BadgesSaveData();
            ____result.Flags = __Flags__;
            
            return ____result;
        }

        public int Serialize(ref byte[] bytes, int offset, global::com.RalleVel.GameFramework.Badges.BadgesSaveData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            
            offset += MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // The return value is the header byte plus the bytes the int[] formatter reports, so
            // it covers the whole object.
            offset += formatterResolver.GetFormatterWithVerify<int[]>().Serialize(ref bytes, offset, value.Flags, formatterResolver);
            
            return offset - startOffset;
        }
    }
}
