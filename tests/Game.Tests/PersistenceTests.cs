/*
 * Reads a MessagePack array shorter than its type through the generated objectives formatter, and
 * checks that the missing field keeps its default.
 */
using com.RalleVel.DeathTycoon;
using MessagePack;
using MessagePack.Resolvers;
using Xunit;

namespace Game.Tests
{
    public class PersistenceTests
    {
        [Fact]
        public void GeneratedFormatterKeepsDefaultsOnShortRecords()
        {
            // The array [3] holds only key 0. CurrentRewardIndex reads 3, and
            // CurrentObjectiveIndex has no value, so it must stay -1.
            byte[] bytes = MessagePackSerializer.Serialize(new[] { 3 });
            var formatter = GeneratedResolver.Instance.GetFormatter<GeneratorObjectivesData>();

            GeneratorObjectivesData data = formatter.Deserialize(bytes, 0, StandardResolver.Instance, out int _);

            Assert.Equal(3, data.CurrentRewardIndex);
            Assert.Equal(-1, data.CurrentObjectiveIndex);
        }
    }
}
