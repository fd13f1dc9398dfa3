/*
 * MessagePack formatter for PrestigeSaveData as a three-element array: PrestigeCount as an int at
 * index 0, CurrentPrestigeCurrency as a double at index 1 and LastPrestigeCurrency as a double at
 * index 2. Deserialize matches elements by index and skips any beyond 2. Serialize writes them in
 * index order after a fixed header of three.
 */
using System.Xml.Schema;
using MessagePack;
using MessagePack.Formatters;
using UnityEngine;
using UnityEngine.Serialization;
using MessagePack;
using MessagePack.Formatters;
using com.RalleVel.GameFramework.Prestige;

namespace MessagePack.Formatters.com.RalleVel.GameFramework.Prestige
{
    public sealed class PrestigeSaveDataFormatter : IMessagePackFormatter<global::com.RalleVel.GameFramework.Prestige.PrestigeSaveData>
    {

        public global::com.RalleVel.GameFramework.Prestige.PrestigeSaveData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            
            // All three start at 0, so a shorter array, say of length 2, restores the count and
            // the current currency and leaves LastPrestigeCurrency at 0.
            var __PrestigeCount__ = default(int);
            var __CurrentPrestigeCurrency__ = default(double);
            var __LastPrestigeCurrency__ = default(double);
            
            for (int i = 0; i < length; i++)
            {
                // Cases are matched by value, so listing index 2 before 1 has no effect: element 1
                // still fills CurrentPrestigeCurrency and element 2 fills LastPrestigeCurrency.
                switch (i)
                {
                    case 0:
                        __PrestigeCount__ = MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 2:
                        __LastPrestigeCurrency__ = MessagePackBinary.ReadDouble(bytes, offset, out readSize);
                        break;
                    case 1:
                        __CurrentPrestigeCurrency__ = MessagePackBinary.ReadDouble(bytes, offset, out readSize);
                        break;
                    default:
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }
            
            readSize = offset - startOffset;
            var ____result = new global::com.RalleVel.GameFramework.Prestige.PrestigeSaveData();
            ____result.PrestigeCount = __PrestigeCount__;
            // The assignment order differs from the wire order, but each property gets the value
            // read from its own index.
            ____result.LastPrestigeCurrency = __LastPrestigeCurrency__;
            ____result.CurrentPrestigeCurrency = __CurrentPrestigeCurrency__;
            
            return ____result;
        }

        public int Serialize(ref byte[] bytes, int offset, global::com.RalleVel.GameFramework.Prestige.PrestigeSaveData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            
            // Count 3 must match the three writes below. The doubles take nine bytes each, so the
            // total is one header byte, plus the int's bytes, plus 18.
            offset += MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 3);
            offset += MessagePackBinary.WriteInt32(ref bytes, offset, value.PrestigeCount);
            offset += MessagePackBinary.WriteDouble(ref bytes, offset, value.CurrentPrestigeCurrency);
            offset += MessagePackBinary.WriteDouble(ref bytes, offset, value.LastPrestigeCurrency);
            
            return offset - startOffset;
        }
    }
}
