/*
 * Saves and loads DemoData at index 0, flushing PlayerPrefs first on save.
 */
using UnityEngine;
using com.RalleVel.GameFramework.Demo;
using com.RalleVel.GameFramework.IdleGenerators.Improves;

namespace com.RalleVel.GameFramework.Demo
{
    public class DemoPersistenceProvider : IdleGamePersistenceProvider
    {
        public override bool SaveData(out byte[] buffer)
        {
            PlayerPrefs.Save();

            // Must run before Save so the serialized bytes hold current live values rather than
            // the last loaded ones.
            Data.FillData();

            return Save<DemoData>(0, out buffer);
        }

        public override void LoadData()
        {
            SetSavedData<DemoData>(0);
        }
    }
}
