/*
 * Produces timestamps counted in seconds since 1900 UTC, the NTP epoch. GetTimestamp queries an
 * NTP server once, stores the offset from Time.realtimeSinceStartup, and computes later values
 * locally without the network. When the query fails it falls back to the system clock and tries
 * again on the next call. GetDateTime turns these seconds back into a DateTime.
 */
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace com.RalleVel
{
    public static class TimeHelper
    {
        /// <summary>
        /// Get ntp time
        /// </summary>
        private static double GetNtpTimestamp()
        {
            var ntpData = new byte[48];
            ntpData[0] = 0x1B; //LeapIndicator = 0 (no warning), VersionNum = 3 (IPv4 only), Mode = 3(Client Mode)

            // Only the first resolved address is tried.
            var addresses = Dns.GetHostEntry("pool.ntp.org").AddressList;
            var ipEndPoint = new IPEndPoint(addresses[0], 123);

            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

            socket.Connect(ipEndPoint);
            // A one-second receive timeout makes Receive throw instead of blocking, which
            // GetTimestamp catches.
            socket.ReceiveTimeout = 1000;
            socket.Send(ntpData);
            socket.Receive(ntpData);
            socket.Close();


            // Bytes 40 to 47 of the reply hold the transmit timestamp: whole seconds big-endian,
            // then a 32-bit fraction.
            ulong intPart = (ulong)ntpData[40] << 24 | (ulong)ntpData[41] << 16 | (ulong)ntpData[42] << 8 | (ulong)ntpData[43];
            ulong fractPart = (ulong)ntpData[44] << 24 | (ulong)ntpData[45] << 16 | (ulong)ntpData[46] << 8 | (ulong)ntpData[47];

            // Dividing by 2^32 turns the fraction into seconds; 0x80000000 adds 0.5.
            return intPart + fractPart / (double)0x100000000L;
        }

        /// <summary>
        /// Zero means no NTP offset is known yet.
        /// </summary>
        private static double _startupTimestamp = 0;

        /// <summary>
        /// Return a NTP timestamp using ticks synced
        /// </summary>
        public static double GetTimestamp()
        {
            if (_startupTimestamp == 0)
            {
                try
                {
                    double timestamp = GetNtpTimestamp();
                    if (timestamp > 0)
                    {
                        // Example: NTP 3900000000.5 at 12.5 seconds after startup stores
                        // 3899999988.0, so a call at 20.5 returns 3900000008.5.
                        _startupTimestamp = timestamp - Time.realtimeSinceStartup;
                        return timestamp;
                    }
                    else
                    {
                        Debug.LogWarning("NTP time returns an invalid value: {0}", timestamp);
                        // The offset stays zero here, so the next call queries NTP again.
                        return GetLocalTimestamp();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Could not get NTP time: {0}", e.Message);
                    return GetLocalTimestamp();
                }
            }

            // _startupTimestamp is known here, it is an NTP timestamp
            return _startupTimestamp + Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Return a local timestamp using UTC time
        /// </summary>
        public static double GetLocalTimestamp()
        {
            DateTime centuryBegin = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            DateTime currentDate = DateTime.UtcNow;

            TimeSpan elapsedSpan = new TimeSpan(currentDate.Ticks - centuryBegin.Ticks);

            // Uses the same 1900 epoch as NTP, so it can stand in for an NTP value.
            return elapsedSpan.TotalSeconds;
        }

        /// <summary>
        /// Return a timestamp from a DateTime object
        /// </summary>
        public static double GetTimestamp(DateTime dateTime)
        {
            DateTime centuryBegin = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            TimeSpan elapsedSpan = new TimeSpan(dateTime.Ticks - centuryBegin.Ticks);

            return elapsedSpan.TotalSeconds;
        }

        /// <summary>
        /// Return a DateTime object, synced with NTP
        /// </summary>
        public static DateTime GetDateTime()
        {
            try
            {
                double timestamp = GetTimestamp();
                if (timestamp > 0)
                {
                    DateTime centuryBegin = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    // Inverts the seconds-since-1900 count that GetTimestamp returns.
                    return centuryBegin.AddSeconds(timestamp);
                }
                else
                {
                    Debug.LogWarning("NTP time returns an invalid value: {0}", timestamp);
                    return DateTime.UtcNow;
                }
            }
            catch (Exception e)
            {
                Debug.Log("Could not get NTP time: {0}", e.Message);
                return DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Return the elapsed time since boot
        /// </summary>
        public static long GetElapsedTimeFromBoot()
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                // Non-Android platforms always get 0.
                return 0;
            }

            AndroidJavaClass systemClock = new AndroidJavaClass("android.os.SystemClock");
            // Android's SystemClock.elapsedRealtime returns milliseconds since boot, including
            // time spent in sleep.
            return systemClock.CallStatic<long>("elapsedRealtime");
        }
    }
}
