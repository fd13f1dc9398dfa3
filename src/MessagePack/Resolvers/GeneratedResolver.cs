/*
 * Resolves MessagePack formatters for 37 save types: the generated per-type formatters and the
 * lists and arrays that wrap them. GetFormatter<T> reads a cache that is kept separately for each
 * T, and its static constructor asks the helper once. The helper maps the Type to an int key
 * through a dictionary, and a switch on that key builds the formatter. Any type not in the table
 * gets null, which lets a composite resolver move on to the next resolver in its list.
 */
#pragma warning disable 219
#pragma warning disable 162

namespace MessagePack.Resolvers
{
    using System;
    using MessagePack;

    public class GeneratedResolver : global::MessagePack.IFormatterResolver
    {
        /// <summary>
        /// The constructor is private, so this shared field is the only instance.
        /// </summary>
        public static readonly global::MessagePack.IFormatterResolver Instance = new GeneratedResolver();

        GeneratedResolver()
        {

        }

        /// <summary>
        /// After the first call for a given T, this is a single static field read. The runtime runs
        /// each static constructor once, so no locking is needed.
        /// </summary>
        public global::MessagePack.Formatters.IMessagePackFormatter<T> GetFormatter<T>()
        {
            return FormatterCache<T>.formatter;
        }

        /// <summary>
        /// Each closed type FormatterCache&lt;T&gt; holds its own formatter field, so every T is
        /// resolved independently.
        /// </summary>
        static class FormatterCache<T>
        {
            public static readonly global::MessagePack.Formatters.IMessagePackFormatter<T> formatter;

            static FormatterCache()
            {
                // The helper builds a new formatter on each call, so caching here means each T
                // gets its formatter built only once.
                var f = GeneratedResolverGetFormatterHelper.GetFormatter(typeof(T));
                // For an unlisted T, formatter stays at its default of null, and GetFormatter<T>
                // returns null.
                if (f != null)
                {
                    // This cast matches because each switch case builds the formatter for exactly
                    // the type its key stands for.
                    formatter = (global::MessagePack.Formatters.IMessagePackFormatter<T>)f;
                }
            }
        }
    }
}

#pragma warning restore 168
#pragma warning restore 219
#pragma warning restore 162

#pragma warning disable 219
#pragma warning disable 162

namespace MessagePack.Resolvers
{
    using System;
    using MessagePack;

    internal static class GeneratedResolverGetFormatterHelper
    {
        /// <summary>
        /// The capacity of 37 equals the number of entries. Each key must have a matching case in
        /// GetFormatter's switch, so adding a type needs both a table entry and a case.
        /// </summary>
        static readonly global::System.Collections.Generic.Dictionary<Type, int> lookup = new global::System.Collections.Generic.Dictionary<Type, int>(37)
        {
            {typeof(global::System.Collections.Generic.List<global::com.RalleVel.DeathTycoon.CardData>), 0 },
            {typeof(global::com.RalleVel.DeathTycoon.CurrencyPackData[]), 1 },
            {typeof(global::com.RalleVel.DeathTycoon.MissionData[]), 2 },
            {typeof(global::com.RalleVel.DeathTycoon.GeneratorExpansionData[]), 3 },
            {typeof(global::com.RalleVel.DeathTycoon.GeneratorObjectivesData[]), 4 },
            {typeof(global::com.RalleVel.DeathTycoon.TapEventData[]), 5 },
            {typeof(global::com.RalleVel.GameFramework.Generators.GeneratorData[]), 6 },
            {typeof(global::com.RalleVel.DeathTycoon.CardData), 7 },
            {typeof(global::com.RalleVel.DeathTycoon.CardsSaveData), 8 },
            {typeof(global::com.RalleVel.DeathTycoon.CurrencyPackData), 9 },
            {typeof(global::com.RalleVel.DeathTycoon.CurrencyPacksSaveData), 10 },
            {typeof(global::com.RalleVel.DeathTycoon.MissionData), 11 },
            {typeof(global::com.RalleVel.DeathTycoon.DailyMissionsSaveData), 12 },
            {typeof(global::com.RalleVel.DeathTycoon.DealSaveData), 13 },
            {typeof(global::com.RalleVel.DeathTycoon.GeneratorExpansionData), 14 },
            {typeof(global::com.RalleVel.DeathTycoon.ExpandGeneratorsSaveData), 15 },
            {typeof(global::com.RalleVel.DeathTycoon.GameStateSaveData), 16 },
            {typeof(global::com.RalleVel.DeathTycoon.GeneratorObjectivesData), 17 },
            {typeof(global::com.RalleVel.DeathTycoon.ObjectivesSaveData), 18 },
            {typeof(global::com.RalleVel.DeathTycoon.PiggyBankSaveData), 19 },
            {typeof(global::com.RalleVel.DeathTycoon.TapEventData), 20 },
            {typeof(global::com.RalleVel.DeathTycoon.TapEventsSaveData), 21 },
            {typeof(global::com.RalleVel.DeathTycoon.TemporaryBoostSaveData), 22 },
            {typeof(global::com.RalleVel.DeathTycoon.PurchaseCardsTutorialSaveData), 23 },
            {typeof(global::com.RalleVel.DeathTycoon.AutoCollectTutorialSaveData), 24 },
            {typeof(global::com.RalleVel.DeathTycoon.CollectTutorialSaveData), 25 },
            {typeof(global::com.RalleVel.DeathTycoon.PurchaseGeneratorTutorialSaveData), 26 },
            {typeof(global::com.RalleVel.DeathTycoon.UpgradeGeneratorTutorialSaveData), 27 },
            {typeof(global::com.RalleVel.DeathTycoon.ImproveGeneratorsTutorialSaveData), 28 },
            {typeof(global::com.RalleVel.DeathTycoon.TapEventsTutorialSaveData), 29 },
            {typeof(global::com.RalleVel.DeathTycoon.EventDailyRewardSaveData), 30 },
            {typeof(global::com.RalleVel.GameFramework.Economy.EconomySaveData), 31 },
            {typeof(global::com.RalleVel.GameFramework.Generators.GeneratorData), 32 },
            {typeof(global::com.RalleVel.GameFramework.Generators.GeneratorsSaveData), 33 },
            {typeof(global::com.RalleVel.GameFramework.Generators.Improves.ImproveGeneratorsSaveData), 34 },
            {typeof(global::com.RalleVel.GameFramework.Prestige.PrestigeSaveData), 35 },
            {typeof(global::com.RalleVel.GameFramework.Badges.BadgesSaveData), 36 },
        };

        /// <summary>
        /// For example, typeof(CardData) finds key 7, which returns a new CardDataFormatter.
        /// typeof(List&lt;CardData&gt;) finds key 0, which returns a ListFormatter&lt;CardData&gt;.
        /// </summary>
        internal static object GetFormatter(Type t)
        {
            int key;
            // Unlisted types return null before the switch.
            if (!lookup.TryGetValue(t, out key)) return null;

            switch (key)
            {
                // Keys 0 to 6 are collection formatters. They look up their element formatter
                // through the resolver handed to them at call time, which for these elements is
                // one of keys 7 to 36.
                case 0: return new global::MessagePack.Formatters.ListFormatter<global::com.RalleVel.DeathTycoon.CardData>();
                case 1: return new global::MessagePack.Formatters.ArrayFormatter<global::com.RalleVel.DeathTycoon.CurrencyPackData>();
                case 2: return new global::MessagePack.Formatters.ArrayFormatter<global::com.RalleVel.DeathTycoon.MissionData>();
                case 3: return new global::MessagePack.Formatters.ArrayFormatter<global::com.RalleVel.DeathTycoon.GeneratorExpansionData>();
                case 4: return new global::MessagePack.Formatters.ArrayFormatter<global::com.RalleVel.DeathTycoon.GeneratorObjectivesData>();
                case 5: return new global::MessagePack.Formatters.ArrayFormatter<global::com.RalleVel.DeathTycoon.TapEventData>();
                case 6: return new global::MessagePack.Formatters.ArrayFormatter<global::com.RalleVel.GameFramework.Generators.GeneratorData>();
                // Keys 7 to 36 each build the generated formatter for one save type.
                case 7: return new global::MessagePack.Formatters.com.RalleVel.DeathTycoon.CardDataFormatter();
                case 8: return new global::MessagePack.Formatters.com.RalleVel.DeathTycoon.CardsSaveDataFormatter();
                case 9: return new global::MessagePack.Formatters.com.RalleVel.DeathTycoon.CurrencyPackDataFormatter();
                case 10: return new global::MessagePack.Formatters.com.RalleVel.DeathTycoon.CurrencyPacksSaveDataFormatter();
                case 11: return new global::MessagePack.Formatters.com.RalleVel.DeathTycoon.MissionDataFormatter();
                case 12: return new global::MessagePack.Formatters.com.RalleVel.DeathTycoon.DailyMissionsSaveDataFormatter();
                case 13: return new global::MessagePack.Formatters.com.RalleVel.DeathTycoon.DealSaveDataFormatter();
                case 14: return new global::MessagePack.Formatters.com.RalleVel.DeathTycoon.GeneratorExpansionDataFormatter();
                case 15: return new global::MessagePack.Formatters.com.RalleVel.DeathTycoon.ExpandGeneratorsSaveDataFormatter();
                case 16: return new global::MessagePack.Formatters.com.RalleVel.DeathTycoon.GameStateSaveDataFormatter();
                case 17: return new global::MessagePack.Formatters.com.RalleVel.DeathTycoon.GeneratorObjectivesDataFormatter();
                case 18: return new global::MessagePack.Formatters.com.RalleVel.DeathTycoon.ObjectivesSaveDataFormatter();
                case 19: return new global::MessagePack.Formatters.com.RalleVel.DeathTycoon.PiggyBankSaveDataFormatter();
                case 20: return new global::MessagePack.Formatters.com.RalleVel.DeathTycoon.TapEventDataFormatter();
                case 21: return new global::MessagePack.Formatters.com.RalleVel.DeathTycoon.TapEventsSaveDataFormatter();
                case 22: return new global::MessagePack.Formatters.com.RalleVel.DeathTycoon.TemporaryBoostSaveDataFormatter();
                case 23: return new global::MessagePack.Formatters.com.RalleVel.DeathTycoon.PurchaseCardsTutorialSaveDataFormatter();
                case 24: return new global::MessagePack.Formatters.com.RalleVel.DeathTycoon.AutoCollectTutorialSaveDataFormatter();
                case 25: return new global::MessagePack.Formatters.com.RalleVel.DeathTycoon.CollectTutorialSaveDataFormatter();
                case 26: return new global::MessagePack.Formatters.com.RalleVel.DeathTycoon.PurchaseGeneratorTutorialSaveDataFormatter();
                case 27: return new global::MessagePack.Formatters.com.RalleVel.DeathTycoon.UpgradeGeneratorTutorialSaveDataFormatter();
                case 28: return new global::MessagePack.Formatters.com.RalleVel.DeathTycoon.ImproveGeneratorsTutorialSaveDataFormatter();
                case 29: return new global::MessagePack.Formatters.com.RalleVel.DeathTycoon.TapEventsTutorialSaveDataFormatter();
                case 30: return new global::MessagePack.Formatters.com.RalleVel.DeathTycoon.EventDailyRewardSaveDataFormatter();
                case 31: return new global::MessagePack.Formatters.com.RalleVel.GameFramework.Economy.EconomySaveDataFormatter();
                case 32: return new global::MessagePack.Formatters.com.RalleVel.GameFramework.Generators.GeneratorDataFormatter();
                case 33: return new global::MessagePack.Formatters.com.RalleVel.GameFramework.Generators.GeneratorsSaveDataFormatter();
                case 34: return new global::MessagePack.Formatters.com.RalleVel.GameFramework.Generators.Improves.ImproveGeneratorsSaveDataFormatter();
                case 35: return new global::MessagePack.Formatters.com.RalleVel.GameFramework.Prestige.PrestigeSaveDataFormatter();
                case 36: return new global::MessagePack.Formatters.com.RalleVel.GameFramework.Badges.BadgesSaveDataFormatter();
                // Every key in the table, 0 to 36, has a case, so this branch is reached only if
                // the table and the switch fall out of step.
                default: return null;
            }
        }
    }
}

#pragma warning restore 168
#pragma warning restore 219
#pragma warning restore 162
