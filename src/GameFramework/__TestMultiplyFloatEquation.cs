/*
 * Step multiplier: with one argument that is an exact multiple of base, it returns 2 plus
 * (argument ÷ base) × power. Otherwise it returns 1, as it also does when base is 0.
 */
namespace com.RalleVel.GameFramework
{
    public class __TestMultiplyFloatEquation : IEquation
    {
        private int _base;
        private int _power;

        public __TestMultiplyFloatEquation(int baseValue, int powerValue)
        {
            _base = baseValue;
            _power = powerValue;
        }

        public double Calc(params double[] vars)
        {
            if (vars.Length == 1)
            {
                if (_base != 0)
                {
                    // Example: base 10, power 3 and input 20 give 2 + 2 × 3 = 8, while input 25
                    // leaves a remainder and gives 1.
                    double rest = vars[0] % _base;
                    if (rest == 0)
                    {
                        double division = (vars[0] / _base);
                        return 2f + (division * _power);
                    }
                }
            }
            return 1;
        }
    }
}
