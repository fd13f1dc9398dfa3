using System;
using System.IO;
using com.RalleVel.DeathTycoon;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.Persistence;
using MessagePack;
using MessagePack.Resolvers;
using Xunit;

namespace Game.Tests
{
    public class PersistenceTests
    {
        [Fact]
        public void SaveWithVersionHeaderReadsBack()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".gd");
            var provider = new MsgPackWithVersionPersistenceProvider();
            var state = new GameStateSaveData { SaveTimestamp = 123.5, IsFirstSession = false, TotalRewardedAdsCompleted = 4,
                CurrentFirstTimeFlowStep = FtueStateController.EFirstTimeFlowStep.Load_2 };

            Assert.True(provider.SaveData(state, file));
            var read = provider.LoadData<GameStateSaveData>(file);
            Assert.Equal(1, BitConverter.ToInt32(File.ReadAllBytes(file), 0));
            Assert.Equal((123.5, false, 4, FtueStateController.EFirstTimeFlowStep.Load_2),
                (read.SaveTimestamp, read.IsFirstSession, read.TotalRewardedAdsCompleted, read.CurrentFirstTimeFlowStep));

            provider.SaveData(new EconomySaveData { CurrenciesValues = new double[] { 1, 2, 3 } }, file);
            Assert.Equal(new double[] { 1, 2, 3 }, provider.LoadData<EconomySaveData>(file).CurrenciesValues);
            Assert.True(provider.LoadData<EconomySaveData>(file + ".missing").CurrenciesValues == null);
        }

        [Fact]
        public void GeneratedFormatterKeepsDefaultsOnShortRecords()
        {
            byte[] bytes = MessagePackSerializer.Serialize(new[] { 3 });
            var formatter = GeneratedResolver.Instance.GetFormatter<GeneratorObjectivesData>();

            GeneratorObjectivesData data = formatter.Deserialize(bytes, 0, StandardResolver.Instance, out int _);

            Assert.Equal(3, data.CurrentRewardIndex);
            Assert.Equal(-1, data.CurrentObjectiveIndex);
        }
    }
}
