/*
 * Writes MissionData as a four-element MessagePack array in the order ModelKey, CompleteValue,
 * Progress, Cycled, and reads it back by position. Null is written as nil and read back as null.
 * Fields missing from a shorter array keep their defaults, and elements past the fourth are
 * skipped. Both methods return the byte count used, so an enclosing array formatter can move to
 * the next mission.
 */
#pragma warning disable 219
#pragma warning disable 168

namespace MessagePack.Formatters.com.RalleVel.DeathTycoon
{
    using System;
    using MessagePack;


    public sealed class MissionDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::com.RalleVel.DeathTycoon.MissionData>
    {
        
        public int Serialize(ref byte[] bytes, int offset, global::com.RalleVel.DeathTycoon.MissionData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }
            
            var startOffset = offset;
            // The count 4 must match the four writes below. The reader depends on this exact field
            // order.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 4);
            offset += formatterResolver.GetFormatterWithVerify<string>().Serialize(ref bytes, offset, value.ModelKey, formatterResolver);
            // Both doubles are written as 9-byte float64 values, whatever their magnitude.
            offset += global::MessagePack.MessagePackBinary.WriteDouble(ref bytes, offset, value.CompleteValue);
            offset += global::MessagePack.MessagePackBinary.WriteDouble(ref bytes, offset, value.Progress);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.Cycled);
            return offset - startOffset;
        }

        public global::com.RalleVel.DeathTycoon.MissionData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            string __ModelKey__ = default(string);
            double __CompleteValue__ = default(double);
            double __Progress__ = default(double);
            bool __Cycled__ = default(bool);
            
            // The loop index is the field position, so reordering the cases or the writes changes
            // which field each value lands in.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __ModelKey__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 1:
                        // Also reads the unsigned integers that older saves hold.
                        __CompleteValue__ = global::MessagePack.MessagePackBinary.ReadDouble(bytes, offset, out readSize);
                        break;
                    case 2:
                        __Progress__ = global::MessagePack.MessagePackBinary.ReadDouble(bytes, offset, out readSize);
                        break;
                    case 3:
                        __Cycled__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        break;
                    default:
                        // Skips an element past the fourth as one whole block.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }

            // For example, a 1-byte header, a 3-byte key, two 9-byte doubles and a bool give 23.
            readSize = offset - startOffset;
            
            // For example, a 2-element array leaves Progress 0 and Cycled false.
            var result = new global::com.RalleVel.DeathTycoon.MissionData();
            result.ModelKey = __ModelKey__;
            result.CompleteValue = __CompleteValue__;
            result.Progress = __Progress__;
            result.Cycled = __Cycled__;
            return result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 219
