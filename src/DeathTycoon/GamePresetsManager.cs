/*
 * Keeps a serialized list of game presets that is visible in the inspector, and can append a
 * snapshot of the current game under a given name.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using DeathTycoonData_v1 = com.RalleVel.DeathTycoon.Persistence.Deprecated.v1.DeathTycoonData;

namespace com.RalleVel.DeathTycoon
{
    public class GamePresetsManager : SerializedSingleton<GamePresetsManager>
    {
        [SerializeField, ShowInInspector]
        private List<GamePreset> _gamePresets;

        public List<GamePreset> GamePresets { get { return _gamePresets; } }

        public void SaveCurrentGameStateAsPreset(string name)
        {
            DeathTycoonData_v1 gameState = new DeathTycoonData_v1();
            // Fill fills the new object from the current game state.
            gameState.Fill(null);
            // Names are not checked, so saving twice under the same name adds a second entry.
            _gamePresets.Add(new GamePreset(name, gameState));
        }
    }
}
