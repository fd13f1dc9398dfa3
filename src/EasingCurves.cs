namespace com.RalleVel
{
    using System;

    /// <summary>
    /// Easing functions of time t from start value b by change c over duration d. Times past d are
    /// not clamped.
    /// </summary>
    public static class EasingCurves
    {
        public static double QuadEaseOut(double t, double b, double c, double d)
        {
            t /= d;
            return -c * t * (t - 2) + b;
        }

        public static double SineEaseOut(double t, double b, double c, double d)
        {
            return c * Math.Sin(t / d * (Math.PI / 2)) + b;
        }
    }
}
