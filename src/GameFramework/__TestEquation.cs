/*
 * Linear equation: with exactly one argument it returns base plus argument times power (base 3,
 * power 2 and input 5 give 13); any other argument count returns 1.
 */
namespace com.RalleVel.GameFramework
{
    public class __TestEquation : IEquation
    {
        private int _base;
        private int _power;

        public __TestEquation(int baseValue, int powerValue)
        {
            _base = baseValue;
            _power = powerValue;
        }

        public double Calc(params double[] vars)
        {
            if (vars.Length == 1)
            {
                return _base + (vars[0] * _power);
            }
            return 1;
        }
    }
}
