using System;
using System.Globalization;

namespace SensiSync.Core
{
    /// <summary>How a config file writes its key and value; see ConfigValue for each pattern.</summary>
    internal enum ValueFormat { SourceCfg, KeyValues, Ini, Colon }

    /// <summary>Maps a game's sensitivity value to the degrees the camera turns per mouse count.</summary>
    internal abstract class SensModel
    {
        public abstract double SensFor(double degreesPerCount);
        public abstract double DegreesPerCount(double sens);
        public virtual string Display(double value, int decimals) => Fmt.Num(value, decimals);
    }

    /// <summary>degrees per count = sens × degreesPerUnit (the game's yaw).</summary>
    internal sealed class LinearSens : SensModel
    {
        readonly double degreesPerUnit;
        readonly string suffix;

        public LinearSens(double degreesPerUnit, string suffix)
        {
            this.degreesPerUnit = degreesPerUnit;
            this.suffix = suffix;
        }

        public override double SensFor(double degreesPerCount) => degreesPerCount / degreesPerUnit;
        public override double DegreesPerCount(double sens) => sens * degreesPerUnit;
        public override string Display(double value, int decimals) => Fmt.Num(value, decimals) + suffix;
    }

    /// <summary>
    /// A 1–100 slider on a log scale (PUBG): degrees per count = k × 10^((slider − 50) / 50), so
    /// 50 gives k and every 50 steps multiply the speed by ten.
    /// </summary>
    internal sealed class ExponentialSens : SensModel
    {
        readonly double k;

        public ExponentialSens(double k) { this.k = k; }

        public override double SensFor(double degreesPerCount) => 50 + 50 * Math.Log10(degreesPerCount / k);
        public override double DegreesPerCount(double sens) => k * Math.Pow(10, (sens - 50) / 50);
    }

    /// <summary>
    /// Minecraft's options.txt value s (0..1): f = 0.6 s + 0.2, degrees per count = f³ × 8 × 0.15.
    /// The game's slider shows s × 200 %, which is what Display gives.
    /// </summary>
    internal sealed class MinecraftSens : SensModel
    {
        public override double SensFor(double degreesPerCount) => (Math.Pow(degreesPerCount / 1.2, 1.0 / 3) - 0.2) / 0.6;

        public override double DegreesPerCount(double sens)
        {
            double f = sens * 0.6 + 0.2;
            return f * f * f * 1.2;
        }

        public override string Display(double value, int decimals) => Fmt.Num(value * 200, 0) + "%";
    }

    internal static class SensMath
    {
        /// <summary>Centimetres of mouse travel for a full 360° turn.</summary>
        public static double Cm360(double dpi, double degreesPerCount) => 360 / degreesPerCount / dpi * 2.54;
    }

    internal static class Fmt
    {
        public static string Num(double value, int decimals) => value.ToString("F" + decimals, CultureInfo.InvariantCulture);

        /// <summary>Up to six decimals, trailing zeros dropped: "3", "0.485", "1.234568".</summary>
        public static string Config(double value) => value.ToString("0.######", CultureInfo.InvariantCulture);
    }
}
