/*
 * Saves and loads MessagePack-serialized data in files that start with a 4-byte version header
 * followed by the payload. SaveData writes synchronously and reports success or failure.
 * SaveDataAsync does the same write on a new background thread and reports nothing. LoadData skips
 * the header without reading it. It returns a freshly constructed object when the file is missing
 * or reading or deserializing throws.
 */
using System;
using System.IO;
using System.Threading;
using MessagePack;
using MessagePack.Resolvers;
using UnityEngine;
using UnityEngine.Networking;

namespace com.RalleVel.GameFramework.Persistence
{
    public class MsgPackWithVersionPersistenceProvider : IPersistenceProvider
    {
        /// <summary>
        /// Written as the first four bytes of every save through BitConverter, so its byte order
        /// follows the machine; LoadData skips these bytes without reading them.
        /// </summary>
        [SerializeField] private int _version = 1;

        public MsgPackWithVersionPersistenceProvider()
        {
        }

        public TSaveData LoadData<TSaveData>(string filename) where TSaveData : new()
        {
            Debug.LogNotice("Loading data from {0}", filename);
            if (File.Exists(filename))
            {
                try
                {
                    var allBytes = File.ReadAllBytes(filename);

                    // Drops the 4-byte header. A file shorter than four bytes gives a negative
                    // length, and the resulting exception is caught below, so LoadData falls back
                    // to a new object.
                    var bytes = new byte[allBytes.Length - 4];
                    Array.Copy(allBytes, 4, bytes, 0, bytes.Length);
                    return MessagePackSerializer.Deserialize<TSaveData>(bytes);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }
            }

            // Reached when the file is missing or any step above threw, so callers always get a
            // non-null default instance.
            return new TSaveData();
        }

        public bool SaveData<TSaveData>(TSaveData data, string filename)
        {
            // FileMode.Create makes the file or truncates an existing one before serialization
            // starts.
            FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
            try
            {
                var msBytes = MessagePackSerializer.Serialize(data);
                // The header goes first so the layout matches the 4-byte skip in LoadData.
                fs.Write(BitConverter.GetBytes(_version), 0, 4);
                fs.Write(msBytes, 0, msBytes.Length);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                fs.Close();
            }
        }

        public void SaveDataAsync<TSaveData>(TSaveData data, string filename)
        {
            // The whole write, including serialization, runs inside this delegate on the new
            // thread; exceptions are caught and dropped, so the caller gets no result.
            var threadStart = new ThreadStart(delegate
            {
                var fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
                try
                {
                    var msBytes = MessagePackSerializer.Serialize(data);

                    fs.Write(BitConverter.GetBytes(_version), 0, 4);
                    fs.Write(msBytes, 0, msBytes.Length);
                }
                catch (Exception)
                {
                }
                finally
                {
                    fs.Close();
                    Thread.CurrentThread.Interrupt();
                }
            });

            Thread thread = new Thread(threadStart);
            // A background thread does not keep the process alive at exit, and BelowNormal
            // priority yields to the main thread.
            thread.IsBackground = true;
            thread.Priority = System.Threading.ThreadPriority.BelowNormal;
            thread.Start();
        }
    }
}
