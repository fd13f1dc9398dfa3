/*
 * Reads and writes save objects as MessagePack files. Loading never throws: a missing file, a read
 * error or a null result each give a new default object, with errors logged. Saving returns
 * whether the write succeeded. SaveDataAsync runs the same save on a low-priority background
 * thread and reports no result.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Sirenix.OdinInspector;
using MessagePack;

namespace com.RalleVel.GameFramework.Persistence
{
    public class MsgPackPersistenceProvider : MonoBehaviour, IPersistenceProvider
    {
        public virtual TSaveData LoadData<TSaveData>(string filename) where TSaveData : new()
        {
            Debug.LogNotice("Loading data from {0}", filename);
            
            if (File.Exists(filename))
            {
                Debug.LogNotice("File found! Reading...");
                
                FileStream fileStream = null;

                try
                {
                    fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                    // Any exception, such as unreadable contents, is logged and falls through to a
                    // fresh object below.
                    var data = MessagePackSerializer.Deserialize<TSaveData>(fileStream);

                    if (data != null)
                        return data;
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }
                finally
                {
                    // The stream is closed on every path, including the early return of the data.
                    if (fileStream != null)
                        fileStream.Close();
                }
            }
            
            return new TSaveData();
        }

        public virtual bool SaveData<TSaveData>(TSaveData data, string filename)
        {
            FileStream fileStream = null;

            try
            {
                fileStream = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.Write);
                Debug.LogNotice("Saving data to {0}", filename);
                
                MessagePackSerializer.Serialize(fileStream, data);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                return false;
            }
            finally
            {
                if (fileStream != null)
                    fileStream.Close();
            }
        }

        /// <summary>
        /// Fire-and-forget: the caller gets no result, and errors reach only the log through
        /// SaveData.
        /// </summary>
        public virtual void SaveDataAsync<TSaveData>(TSaveData data, string filename)
        {
            ThreadStart ts = delegate {
                    SaveData(data, filename);
                    Thread.CurrentThread.Interrupt();
            };

            Thread bgThread = new Thread(ts);
            // A background thread does not keep the process alive at exit.
            bgThread.IsBackground = true;
            bgThread.Priority = System.Threading.ThreadPriority.BelowNormal;
            bgThread.Start();
        }
    }
}
