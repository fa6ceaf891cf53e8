using System;

public static class MathUtility
{
    /// <summary>
    /// Equal within a small tolerance scaled by the larger magnitude.
    /// </summary>
    public static bool Approximately(float a, float b)
    {
        return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);
    }
}
