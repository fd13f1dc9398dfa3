/*
 * MessagePack formatter for the economy save data, which keeps its currency values in one double
 * array, CurrenciesValues, at index 0 of a one-element array. The encoding of that array and its
 * elements is handed to the resolver's double[] formatter. This class writes the outer header,
 * reads the outer array back, and skips any element past index 0.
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
using com.RalleVel.GameFramework.Economy;

namespace MessagePack.Formatters.com.RalleVel.GameFramework.Economy
{
    public sealed class EconomySaveDataFormatter : IMessagePackFormatter<global::com.RalleVel.GameFramework.Economy.EconomySaveData>
    {

        public global::com.RalleVel.GameFramework.Economy.EconomySaveData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            
            // Null unless index 0 is present, so an empty outer array yields null CurrenciesValues
            // rather than an empty array.
            var __CurrenciesValues__ = default(System.Double[]);
            
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __CurrenciesValues__ = formatterResolver.GetFormatterWithVerify<double[]>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        // Later elements are stepped over by their size, so data carrying extra
                        // members still reads.
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }
            
            readSize = offset - startOffset;
            var ____result = new global::com.RalleVel.GameFramework.Economy.EconomySaveData();
            ____result.CurrenciesValues = __CurrenciesValues__;
            
            return ____result;
        }

        public int Serialize(ref byte[] bytes, int offset, global::com.RalleVel.GameFramework.Economy.EconomySaveData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            
            offset += MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // The returned count is one header byte plus whatever the double[] formatter wrote.
            offset += formatterResolver.GetFormatterWithVerify<double[]>().Serialize(ref bytes, offset, value.CurrenciesValues, formatterResolver);
            
            return offset - startOffset;
        }
    }
}
