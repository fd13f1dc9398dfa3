/*
 * Module whose component-initialization step starts the in-app purchases controller, which it
 * exposes through Controller.
 */
#region Namespaces

using UnityEngine;
using Sirenix.OdinInspector;

using com.RalleVel.GameFramework;

#endregion //Namespaces

namespace com.RalleVel.DeathTycoon
{
	public class InAppPurchasesModule : Module
	{
		#region Inspector Variables
		[SerializeField, BoxGroup("Components")]
		private InAppPurchasesController _controller;
		#endregion //Inspector Variables

		#region Properties
		public InAppPurchasesController Controller
		{
			get { return _controller; }
		}
		#endregion //Properties

		#region Methods
		/// <summary>
		/// The controller is assigned in the inspector and must be set before initialization runs.
		/// </summary>
		protected override void InitComponents()
		{
			_controller.Init();
		}
		#endregion //Methods
	}
}
