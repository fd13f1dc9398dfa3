using com.RalleVel.GameFramework.Persistence;
using UnityEngine;
using MessagePack.Resolvers;

namespace com.RalleVel.DeathTycoon
{
	/// <summary>
	/// MessagePack persistence provider whose load and save both call Setup first.
	/// </summary>
	public class DeathTycoonPersistenceProvider : MsgPackPersistenceProvider
	{
        /// <summary>
        /// Static, so it would be shared by every provider instance.
        /// </summary>
        private static bool _isSetUp = false;

		public DeathTycoonPersistenceProvider ()
		{
		}

        void Setup()
        {
        }

        public override TSaveData LoadData<TSaveData>(string filename)
        {
            Setup();
            return base.LoadData<TSaveData>(filename);
        }

        public override bool SaveData<TSaveData>(TSaveData data, string filename)
        {
            Setup();
            return base.SaveData<TSaveData>(data, filename);
        }
    }
}
