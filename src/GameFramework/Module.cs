using System;
using UnityEngine;

namespace com.RalleVel.GameFramework
{
    /// <summary>
    /// One feature of the game. ModulesManager calls Setup on every module first, then Init on
    /// each, so components can read each other's set-up data during Init.
    /// </summary>
    public abstract class Module : MonoBehaviour
    {
        protected bool _isInitialized;
        private ModulesManager _modulesManager;

        #region Properties
        public ModulesManager ModulesManager { get { return _modulesManager; } }
        public bool IsInitialized { get { return _isInitialized; } }
        #endregion

        #region Events
        public event Action OnInitialize;
        #endregion

        #region Methods
        /// <summary>
        /// Overrides call the base first, so the manager is known before their components set up.
        /// </summary>
        public virtual void Setup(ModulesManager gameManager)
        {
            _modulesManager = gameManager;
        }

        /// <summary>
        /// Inits the components, then marks the module initialized and raises OnInitialize.
        /// </summary>
        public void Init()
        {
            InitComponents();
            _isInitialized = true;
            OnInitialize?.Invoke();
        }

        protected virtual void InitComponents()
        {
        }
        #endregion
    }
}
