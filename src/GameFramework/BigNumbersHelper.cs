using System;
using System.Globalization;
using System.Text;

namespace com.RalleVel.GameFramework
{
    /// <summary>
    /// Short texts for big numbers and times: 1234567 shows as "1.23M", 3725 seconds as "1h 2m".
    /// </summary>
    public static class BigNumbersHelper
    {
        /// <summary>
        /// Suffixes for each power of 1000 up to trillions; beyond that two letters follow: aa,
        /// ab, ... az, ba, ...
        /// </summary>
        private static readonly string[] _suffixes = { "", "K", "M", "B", "T" };

        #region Numbers
        /// <summary>
        /// Values of 1000 and more show at most two decimals and a suffix, truncated so a balance
        /// never shows more than it holds. Below 1000, showDecimals false shows a whole number.
        /// For example 1500 gives "1.5K" and 12.75 gives "12.75", or "12" without decimals.
        /// </summary>
        public static string FormatWithSuffix(this double value, bool showDecimals = true)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                return value.ToString(CultureInfo.InvariantCulture);

            if (value < 0)
                return "-" + FormatWithSuffix(-value, showDecimals);

            if (value < 1000)
            {
                if (showDecimals)
                    return TruncateDecimals(value).ToString("0.##", CultureInfo.InvariantCulture);

                return Math.Floor(value).ToString("0", CultureInfo.InvariantCulture);
            }

            int group = (int)Math.Floor(Math.Log10(value) / 3);
            double scaled = value / Math.Pow(1000, group);

            // Log10 may land just below a whole power of 1000.
            if (scaled >= 1000)
            {
                scaled /= 1000;
                group++;
            }

            return TruncateDecimals(scaled).ToString("0.##", CultureInfo.InvariantCulture) + GetSuffix(group);
        }

        public static string FormatWithSuffix(this float value, bool showDecimals = true)
        {
            return FormatWithSuffix((double)value, showDecimals);
        }

        public static string FormatWithSuffix(this uint value, bool showDecimals = true)
        {
            return FormatWithSuffix((double)value, showDecimals);
        }

        /// <summary>
        /// Current over max clamped to 0..1; a max of 0 or less counts as reached.
        /// </summary>
        public static float GetProgress(double current, double max)
        {
            if (max <= 0)
                return current >= max ? 1f : 0f;

            return (float)Math.Max(0, Math.Min(1, current / max));
        }

        /// <summary>
        /// Splits value into base * 10^exp with the base from 1 up to 10 (0 and 0 for zero). For
        /// example 25000 gives 2.5 and 4.
        /// </summary>
        public static void GetBaseExp10(double value, out float baseValue, out int exp)
        {
            if (value == 0 || double.IsNaN(value) || double.IsInfinity(value))
            {
                baseValue = (float)value;
                exp = 0;
                return;
            }

            exp = (int)Math.Floor(Math.Log10(Math.Abs(value)));
            baseValue = (float)(value / Math.Pow(10, exp));
        }
        #endregion

        #region Times
        /// <summary>
        /// Shows the two largest units from the largest one that is not zero, e.g. "1d 4h", "2m 5s",
        /// "4h". Under a minute, showDecimals shows tenths of a second ("12.3s"). Negative times
        /// show as 0. The unit strings are appended as given.
        /// </summary>
        public static string FormatAsTime(this double seconds, bool showDecimals = true, string s = "s", string m = "m", string h = "h", string d = "d")
        {
            if (double.IsNaN(seconds) || seconds < 0)
                seconds = 0;

            if (seconds < 60)
            {
                if (showDecimals)
                    return (Math.Floor(seconds * 10) / 10).ToString("0.#", CultureInfo.InvariantCulture) + s;

                return Math.Floor(seconds).ToString("0", CultureInfo.InvariantCulture) + s;
            }

            long totalSeconds = (long)Math.Min(Math.Floor(seconds), long.MaxValue);
            long[] values = { totalSeconds / 86400, totalSeconds / 3600 % 24, totalSeconds / 60 % 60, totalSeconds % 60 };
            string[] units = { d, h, m, s };

            int first = 0;

            while (values[first] == 0)
                first++;

            StringBuilder text = new StringBuilder();
            text.Append(values[first]).Append(units[first]);

            if (first + 1 < values.Length && values[first + 1] > 0)
                text.Append(' ').Append(values[first + 1]).Append(units[first + 1]);

            return text.ToString();
        }

        public static string FormatAsTime(this float seconds, bool showDecimals = true, string s = "s", string m = "m", string h = "h", string d = "d")
        {
            return FormatAsTime((double)seconds, showDecimals, s, m, h, d);
        }
        #endregion

        private static double TruncateDecimals(double value)
        {
            // The small offset keeps values like 1.15, stored as 1.1499999, at 1.15.
            return Math.Floor(value * 100 + 1e-6) / 100;
        }

        private static string GetSuffix(int group)
        {
            if (group < _suffixes.Length)
                return _suffixes[group];

            int index = group - _suffixes.Length;
            return new string(new[] { (char)('a' + index / 26), (char)('a' + index % 26) });
        }
    }
}
