/*
 * Persists IdleGameSaveData_v1 as version 1 using MessagePack. Saving first refreshes the data
 * from the live controllers and then serializes it. Deserialization recognizes only version 1 and
 * returns null for any other version.
 */
using MessagePack;
using UnityEngine;

namespace com.RalleVel.GameFramework
{
    public class IdleGamePersistenceProvider : PersistenceProvider
    {
        public override bool SaveData(out byte[] buffer)
        {
            PlayerPrefs.Save();
            Data.FillData();
            return Save<IdleGameSaveData_v1>(1, out buffer);
        }

        public override void LoadData()
        {
            SetSavedData<IdleGameSaveData_v1>(1);
        }
        public override void SetData(ISaveData data)
        {
            _data = data;

            byte[] buffer;
            // Assigning new data also serializes it right away; the resulting buffer is discarded
            // here.
            Save<IdleGameSaveData_v1>(1, out buffer);
        }

        protected override ISaveData GetDataWithVersion(byte[] buffer, int version)
        {
            switch (version)
            {
                case 1:
                    return MessagePackSerializer.Deserialize<IdleGameSaveData_v1>(buffer);
            }
            return null;
        }
    }
}
