/*
 * Checks the number formatter's suffix and time strings, the clamped progress ratio, and the split
 * of a value into a base and a power of ten.
 */
using com.RalleVel.GameFramework;
using Xunit;

namespace Game.Tests
{
    public class BigNumbersHelperTests
    {
        [Fact]
        public void FormatsWithSuffixesTruncatingToTwoDecimals()
        {
            Assert.Equal("999", BigNumbersHelper.FormatWithSuffix(999.9, false));
            Assert.Equal("1.5K", BigNumbersHelper.FormatWithSuffix(1500));
            // 1239999 is 1.239999M; truncation keeps 1.23M where rounding would give 1.24M.
            Assert.Equal("1.23M", BigNumbersHelper.FormatWithSuffix(1239999));
            Assert.Equal("1aa", BigNumbersHelper.FormatWithSuffix(1e15));
        }

        [Fact]
        public void FormatsTimesWithTheTwoLargestUnits()
        {
            // 3725 s is 1h 2m 5s; only the two largest units show, so the 5s is dropped.
            Assert.Equal("1h 2m", BigNumbersHelper.FormatAsTime(3725.0));
            Assert.Equal("12.3s", BigNumbersHelper.FormatAsTime(12.34));
            // 172800 s is exactly 2 days, and the empty hours unit is left out.
            Assert.Equal("2d", BigNumbersHelper.FormatAsTime(172800.0));
        }

        [Fact]
        public void ProgressIsClampedAndExponentSplits()
        {
            // 15 of 10 would be 1.5, so the ratio is clamped to 1.
            Assert.Equal(1f, BigNumbersHelper.GetProgress(15, 10));
            Assert.Equal(0.25f, BigNumbersHelper.GetProgress(2.5, 10));

            BigNumbersHelper.GetBaseExp10(25000, out float baseValue, out int exp);
            // 25000 = 2.5 × 10^4, compared to four decimal places.
            Assert.Equal(2.5f, baseValue, 4);
            Assert.Equal(4, exp);
        }
    }
}
