/*
 * Holds the text component showing a preset's name.
 */
using TMPro;
using UnityEngine;

namespace
com.RalleVel.DeathTycoon
{
    public class PresetButton : BetterBehaviour
    {
        [SerializeField] private TMP_Text _presetNameText;
    }
}
