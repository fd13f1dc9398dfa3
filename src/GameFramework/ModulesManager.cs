using System;
using System.Collections.Generic;
using MEC;
using UnityEngine;
using com.RalleVel.GameFramework.Persistence;

namespace com.RalleVel.GameFramework
{
    /// <summary>
    /// Loads the modules of a scene: runs the save upgraders, sets every module up in array order,
    /// then inits them in the same order, raising OnLoadProgress after each step.
    /// </summary>
    public class ModulesManager : MonoBehaviour
    {
        [SerializeField] private Upgrader[] _upgraders = new Upgrader[0];
        [SerializeField] private Module[] _modules = new Module[0];

        /// <summary>
        /// A module listed here is initialized only once its condition is met, which may be after
        /// loading has completed (a tutorial waits for the one before it).
        /// </summary>
        [SerializeField] private Dictionary<Module, ICondition> _initConditions = new Dictionary<Module, ICondition>();

        private int _totalLoadingSteps = -1;
        private int _currentLoadingStep;
        private bool _isLoaded;
        private bool _isLoading;
        private CoroutineHandle _loadCoroutine;

        #region Properties
        public bool IsLoaded { get { return _isLoaded; } }
        public int CurrentLoadingStep { get { return _currentLoadingStep; } }

        /// <summary>
        /// Every upgrader step plus one step per module. Counted once, because an upgrader may
        /// destroy itself when it is done.
        /// </summary>
        public int TotalLoadingSteps
        {
            get
            {
                if (_totalLoadingSteps < 0)
                {
                    _totalLoadingSteps = 0;

                    for (int i = 0; i < _upgraders.Length; i++)
                    {
                        if (_upgraders[i] != null)
                            _totalLoadingSteps += _upgraders[i].TotalSteps;
                    }

                    for (int i = 0; i < _modules.Length; i++)
                    {
                        if (_modules[i] != null)
                            _totalLoadingSteps++;
                    }
                }

                return _totalLoadingSteps;
            }
        }
        #endregion

        #region Events
        public event Action OnLoadProgress;
        public event Action OnLoadComplete;
        #endregion

        #region MonoBehaviour's Methods
        private void Start()
        {
            _isLoading = true;
            _loadCoroutine = Timing.RunCoroutine(DoLoad());
        }

        private void OnDestroy()
        {
            if (_isLoading)
                Timing.KillCoroutines(_loadCoroutine);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Waits one frame first, so every object of the scene has run its Start and subscribed
        /// before any progress or completion is raised.
        /// </summary>
        private IEnumerator<float> DoLoad()
        {
            int totalSteps = TotalLoadingSteps;
            yield return 0f;

            int doneSteps = 0;

            for (int i = 0; i < _upgraders.Length; i++)
            {
                Upgrader upgrader = _upgraders[i];

                if (upgrader == null)
                    continue;

                int upgraderSteps = upgrader.TotalSteps;
                IEnumerator<float> upgrade = upgrader.Upgrade();
                bool running = true;

                while (running)
                {
                    running = upgrade.MoveNext();
                    _currentLoadingStep = doneSteps + Math.Min(upgrader.Progress, upgraderSteps);
                    OnLoadProgress?.Invoke();

                    if (running)
                        yield return upgrade.Current;
                }

                doneSteps += upgraderSteps;
                _currentLoadingStep = doneSteps;
            }

            for (int i = 0; i < _modules.Length; i++)
            {
                if (_modules[i] != null)
                    _modules[i].Setup(this);
            }

            for (int i = 0; i < _modules.Length; i++)
            {
                if (_modules[i] == null)
                    continue;

                InitWhenMet(_modules[i]);
                _currentLoadingStep++;
                OnLoadProgress?.Invoke();
            }

            _currentLoadingStep = totalSteps;
            _isLoading = false;
            _isLoaded = true;
            OnLoadComplete?.Invoke();
        }

        private void InitWhenMet(Module module)
        {
            ICondition condition;

            if (!_initConditions.TryGetValue(module, out condition) || condition == null)
            {
                module.Init();
                return;
            }

            IConditionController controller = condition.GetController(this);
            Action<IConditionController> onComplete = null;
            onComplete = c =>
            {
                controller.OnComplete -= onComplete;
                controller.Dispose();
                module.Init();
            };

            if (controller.Check())
                onComplete(controller);
            else
                controller.OnComplete += onComplete;
        }

        public T GetModule<T>() where T : Module
        {
            for (int i = 0; i < _modules.Length; i++)
            {
                if (_modules[i] is T module)
                    return module;
            }

            return null;
        }

        /// <summary>
        /// Finds a registered module by its GameObject name; null when none has that name.
        /// </summary>
        public Module GetModuleByName(string moduleName)
        {
            for (int i = 0; i < _modules.Length; i++)
            {
                if (_modules[i] != null && _modules[i].name == moduleName)
                    return _modules[i];
            }

            return null;
        }
        #endregion
    }
}
