namespace com.RalleVel.GameFramework
{
    /// <summary>
    /// A formula set in the inspector; what each argument means is up to its caller, usually a
    /// level first.
    /// </summary>
    public interface IEquation
    {
        double Calc(params double[] vars);
    }
}
