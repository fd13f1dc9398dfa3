/*
 * Converts the daily missions save data to and from a three-element MessagePack array, where
 * position alone marks each field. The missions array goes through whatever formatter the resolver
 * supplies for MissionData[], while the flag and the end timestamp are written directly.
 * Deserialize reads the fields into locals and builds the object only after the whole array is
 * consumed.
 */
#pragma warning disable 219
#pragma warning disable 168

namespace MessagePack.Formatters.com.RalleVel.DeathTycoon
{
    using MessagePack;


    /// <summary>
    /// Writes the daily missions as a three-element array: CurrentMissions, RewardClaimed,
    /// CurrentMissionsEndTimestamp.
    /// </summary>
    public sealed class DailyMissionsSaveDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::com.RalleVel.DeathTycoon.DailyMissionsSaveData>
    {
        
        public int Serialize(ref byte[] bytes, int offset, global::com.RalleVel.DeathTycoon.DailyMissionsSaveData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }
            
            var startOffset = offset;
            // Three matches the three writes below; changing one without the other breaks reading.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 3);
            // Each MissionData is written by the resolver's formatter for that array type;
            // GetFormatterWithVerify throws when the resolver has none.
            offset += formatterResolver.GetFormatterWithVerify<global::com.RalleVel.DeathTycoon.MissionData[]>().Serialize(ref bytes, offset, value.CurrentMissions, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.RewardClaimed);
            // The timestamp is stored as a double, taking nine bytes in MessagePack.
            offset += global::MessagePack.MessagePackBinary.WriteDouble(ref bytes, offset, value.CurrentMissionsEndTimestamp);
            return offset - startOffset;
        }

        public global::com.RalleVel.DeathTycoon.DailyMissionsSaveData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            // Fields missing from a shorter array keep these defaults: no missions (null), reward
            // not claimed, timestamp 0.
            global::com.RalleVel.DeathTycoon.MissionData[] __CurrentMissions__ = default(global::com.RalleVel.DeathTycoon.MissionData[]);
            bool __RewardClaimed__ = default(bool);
            double __CurrentMissionsEndTimestamp__ = default(double);
            
            // With length 2, for example, only the missions and the flag are read and the
            // timestamp stays 0.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __CurrentMissions__ = formatterResolver.GetFormatterWithVerify<global::com.RalleVel.DeathTycoon.MissionData[]>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 1:
                        __RewardClaimed__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        break;
                    case 2:
                        __CurrentMissionsEndTimestamp__ = global::MessagePack.MessagePackBinary.ReadDouble(bytes, offset, out readSize);
                        break;
                    default:
                        // Entries beyond index 2 are stepped over so the offset stays on the next
                        // value.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                offset += readSize;
            }

            // The total covers the header and all elements, telling the caller how far to advance.
            readSize = offset - startOffset;
            
            var result = new global::com.RalleVel.DeathTycoon.DailyMissionsSaveData();
            result.CurrentMissions = __CurrentMissions__;
            result.RewardClaimed = __RewardClaimed__;
            result.CurrentMissionsEndTimestamp = __CurrentMissionsEndTimestamp__;
            return result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 219
