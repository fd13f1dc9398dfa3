/*
 * MessagePack-serializable snapshot of the prestige controller's count, last prestige amount and
 * pending amount. Fill copies them from the live controller, and PrestigeController.Setup reads
 * them back. Defaults describe a game with no prestige yet.
 */
using com.RalleVel.GameFramework.Persistence;
using MessagePack;

namespace com.RalleVel.GameFramework.Prestige
{
    [MessagePackObject()]
    public class PrestigeSaveData : ISaveData<PrestigeModule>
    {
        private double _lastPrestigeCurrency = 0;
        private double _currentPrestigeCurrency = 0;
        /// <summary>
        /// -1 means no prestige yet; the first Prestige call raises it to 0 and grants the start
        /// currency.
        /// </summary>
        private int _prestigeCount = -1;

        public PrestigeSaveData()
        {
        }

        /// <summary>
        /// MessagePack stores members by these integer keys, not by declaration order, so changing
        /// a key breaks reading existing saves.
        /// </summary>
        [Key(0)]
        public int PrestigeCount
        {
            get => _prestigeCount;
            set => _prestigeCount = value;
        }

        /// <summary>
        /// The amount pf Prestige Currency in the moment of Prestige
        /// </summary>
        [Key(2)]
        public double LastPrestigeCurrency
        {
            get => _lastPrestigeCurrency;
            set => _lastPrestigeCurrency = value;
        }

        /// <summary>
        /// The amount of Prestige Currency gained since last Prestige
        /// </summary>
        [Key(1)]
        public double CurrentPrestigeCurrency
        {
            get => _currentPrestigeCurrency;
            set => _currentPrestigeCurrency = value;
        }

        public void Fill(PrestigeModule context)
        {
            _prestigeCount = context.Controller.PrestigesCount;
            _lastPrestigeCurrency = context.Controller.LastPrestigeCurrency;
            _currentPrestigeCurrency = context.Controller.CurrentPrestigeCurrency;
        }
    }
}
