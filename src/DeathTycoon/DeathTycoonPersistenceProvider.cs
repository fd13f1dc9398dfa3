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
            if (_isSetUp)
                return;

            // The generated formatters first; the built-in ones and the standard resolver after
            // them (the old v1 save types have no generated formatter).
            CompositeResolver.RegisterAndSetAsDefault(GeneratedResolver.Instance, BuiltinResolver.Instance, StandardResolver.Instance);
            _isSetUp = true;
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
