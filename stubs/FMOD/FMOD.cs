// Stand-in for FMOD Studio's runtime API: instances start and stop, no sound.
using System;
using System.Collections.Generic;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE
    }
}

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    // An event has no length here: once started it plays until it is stopped (itself or through its bus).
    public struct EventInstance
    {
        internal EventState State;

        public FMOD.RESULT start()
        {
            if (State == null || State.Released && !State.Playing)
            {
                return FMOD.RESULT.ERR_INVALID_HANDLE;
            }
            State.Playing = true;
            return FMOD.RESULT.OK;
        }

        /// <summary>
        /// In this stub mode is ignored and the instance stops at once. In FMOD, ALLOWFADEOUT lets
        /// the event play its fade-out before it stops, and only IMMEDIATE cuts it off.
        /// </summary>
        public FMOD.RESULT stop(STOP_MODE mode)
        {
            if (State == null)
            {
                return FMOD.RESULT.ERR_INVALID_HANDLE;
            }
            State.Stop();
            return FMOD.RESULT.OK;
        }

        // A released instance is destroyed once it is no longer playing.
        public FMOD.RESULT release()
        {
            if (State == null)
            {
                return FMOD.RESULT.ERR_INVALID_HANDLE;
            }
            State.Released = true;
            if (!State.Playing)
            {
                FMODUnity.RuntimeManager.Forget(State);
            }
            return FMOD.RESULT.OK;
        }
    }

    public struct Bus
    {
        internal string Path;

        public FMOD.RESULT setMute(bool mute)
        {
            FMODUnity.RuntimeManager.SetMute(Path, mute);
            return FMOD.RESULT.OK;
        }

        /// <summary>
        /// In this stub mode is ignored here too, so every matching playing instance stops at once.
        /// </summary>
        public FMOD.RESULT stopAllEvents(STOP_MODE mode)
        {
            FMODUnity.RuntimeManager.StopBus(Path);
            return FMOD.RESULT.OK;
        }
    }

    internal class EventState
    {
        public string Path;
        public bool Playing;
        public bool Released;

        public void Stop()
        {
            Playing = false;
            if (Released)
            {
                FMODUnity.RuntimeManager.Forget(this);
            }
        }
    }
}

namespace FMODUnity
{
    public class RuntimeManager
    {
        private static readonly List<FMOD.Studio.EventState> _instances = new List<FMOD.Studio.EventState>();
        private static readonly HashSet<string> _mutedBuses = new HashSet<string>();

        /// <summary>
        /// In this stub any path is accepted, even one that names no event; the FMOD Unity
        /// integration throws EventNotFoundException for a path it cannot find.
        /// </summary>
        public static FMOD.Studio.EventInstance CreateInstance(string path)
        {
            FMOD.Studio.EventState state = new FMOD.Studio.EventState { Path = path ?? string.Empty };
            _instances.Add(state);
            return new FMOD.Studio.EventInstance { State = state };
        }

        public static FMOD.Studio.Bus GetBus(string path)
        {
            return new FMOD.Studio.Bus { Path = path ?? string.Empty };
        }

        internal static void Forget(FMOD.Studio.EventState state)
        {
            _instances.Remove(state);
        }

        internal static void SetMute(string busPath, bool mute)
        {
            if (mute)
            {
                _mutedBuses.Add(busPath);
            }
            else
            {
                _mutedBuses.Remove(busPath);
            }
        }

        // Routing: "bus:/" (master) holds every event, "bus:/Music" the events under "event:/Music/".
        internal static void StopBus(string busPath)
        {
            string folder = busPath.StartsWith("bus:/", StringComparison.Ordinal) ? busPath.Substring("bus:/".Length) : busPath;
            string prefix = "event:/" + folder + "/";
            foreach (FMOD.Studio.EventState state in _instances.ToArray())
            {
                if (state.Playing && (folder.Length == 0 || state.Path.StartsWith(prefix, StringComparison.Ordinal)))
                {
                    state.Stop();
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute
    {
    }
}
