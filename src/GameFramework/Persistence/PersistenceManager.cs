/*
 * Base for each module's save handling. It keeps one cached save object and loads it on the first
 * Data read. It writes through a pluggable provider to a file named from the module's name and a
 * version label. Save and SaveAsync first refresh the object from the module with Fill, then
 * write; a lock keeps loads, fills and writes from overlapping. Setup must run first so the
 * filename is set.
 */
using System.Threading;
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

namespace com.RalleVel.GameFramework.Persistence
{
    public abstract class PersistenceManager<TModule, TSaveData> : SerializedMonoBehaviour
        where TModule : Module
        where TSaveData : class, ISaveData<TModule>, new()
    {
        [SerializeField] protected IPersistenceProvider _persistenceProvider;
        /// <summary>
        /// Part of the filename, so changing it reads and writes a different file.
        /// </summary>
        [SerializeField] private string _versionName;
        protected TModule _context;
        protected TSaveData _data;
        protected string _filename;
        private readonly object _saveLock = new object();

        public TSaveData Data
        {
            get {
                // Lazy load. Clear resets the cache to null, so the next read reloads from file.
                if (_data == null)
                    Load();

                return _data;
            }
        }
        
        public virtual void Setup(TModule context)
        {
            _context = context;
            _filename = System.IO.Path.Combine(Application.persistentDataPath, _context.name + "_" + _versionName + ".gd");
        }

        public virtual TSaveData Load()
        {
            lock (_saveLock)
                _data = _persistenceProvider.LoadData<TSaveData>(_filename);
            return _data;
        }

        public virtual bool Save()
        {
            // With no data yet, a new object is created and then filled, so saving needs no prior
            // load.
            if (_data == null)
                _data = new TSaveData();

            lock (_saveLock)
            {
                _data.Fill(_context);

                return _persistenceProvider.SaveData(_data, _filename);
            }
        }

        public virtual void SaveAsync()
        {
            if (_data == null)
                _data = new TSaveData();

            // Captured before the thread starts, so a later Clear or SetData does not change what
            // this thread writes.
            TSaveData data = _data;
            string filename = _filename;

            // Fill runs on the calling thread; only the file write moves to the background.
            lock (_saveLock)
                data.Fill(_context);

            ThreadStart ts = delegate {
                lock (_saveLock)
                    _persistenceProvider.SaveData(data, filename);
            };

            Thread bgThread = new Thread(ts);
            bgThread.IsBackground = true;
            bgThread.Priority = System.Threading.ThreadPriority.BelowNormal;
            bgThread.Start();
        }

        public virtual void SetData(TSaveData data, string filename, bool async = false)
        {
            // Replaces the cached object and target file, then writes at once. Unlike Save, no
            // Fill is done, so the given data is written as is.
            _data = data;
            _filename = filename;

            if (async)
            {
                ThreadStart ts = delegate {
                    _persistenceProvider.SaveData(_data, _filename);
                };

                Thread bgThread = new Thread(ts);
                bgThread.IsBackground = true;
                bgThread.Priority = System.Threading.ThreadPriority.BelowNormal;
                bgThread.Start();
            }
            else
                _persistenceProvider.SaveData(_data, filename);
        }

        public virtual void Clear()
        {
            // Drops only the cache; the file on disk stays.
            _data = null;
        }
    }
}
