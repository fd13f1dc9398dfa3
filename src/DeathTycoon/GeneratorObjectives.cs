/*
 * Holds an editor-created asset that stores a list of Objective entries, which can be read or
 * replaced through the Objectives property.
 */
using System;
using UnityEngine;
using I2.Loc;

namespace com.RalleVel.DeathTycoon
{
	[Serializable, CreateAssetMenu(menuName = "[Death Tycoon] Objectives/GeneratorObjectives")]
	public class GeneratorObjectives : ScriptableObject
	{
		#region CUSTOM_TYPES
		#endregion

		#region EVENTS
		#endregion

		#region EDITOR_CONFIGS
		#endregion

		#region CONSTS
		#endregion

		#region FIELDS_&_PROPERTIES
		[SerializeField]
		private Objective[] _objectives;
		public Objective[] Objectives { get => _objectives; set => _objectives = value; }
		#endregion

		#region INIT_STUFFS
		#endregion
	}
}
