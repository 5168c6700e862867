// Stand-in for the manufacturing utility library (Agilent.Apa.MfgTools.MfgUtils), which cannot be
// had here: the measurement and setting base classes and the helpers that the project calls.
using System;
using System.Diagnostics;
using System.Threading;

namespace Agilent.Apa.MfgTools.MfgUtils
{
    /// <summary>
    /// A named measurement with its last value, its settling delay and its number of averages.
    /// </summary>
    public abstract class Meas
    {
        private readonly string mMeasName;
        private readonly int mMeasDelay_ms;
        private readonly int mMeasNumAverages;

        protected Meas(string measName, double meas, int measDelay_ms, int measNumAverages)
        {
            mMeasName = measName;
            MeasValue = meas;
            mMeasDelay_ms = measDelay_ms;
            mMeasNumAverages = measNumAverages;
        }

        public string MeasName { get { return mMeasName; } }
        public double MeasValue { get; set; }
        public int MeasDelay_ms { get { return mMeasDelay_ms; } }
        public int MeasNumAverages { get { return mMeasNumAverages; } }

        /// <summary>Prepares the instrument; true when it did so.</summary>
        public virtual bool SetupMeas()
        {
            return true;
        }

        public abstract double MakeMeas();
    }

    /// <summary>
    /// A named device setting with its last value, its inclusive limits and its resolution.
    /// </summary>
    public abstract class Setting
    {
        private readonly string mSettingName;
        private double mSettingValue;
        private readonly double mSettingLowerLimit;
        private readonly double mSettingUpperLimit;
        private readonly double mSettingResolution;

        protected Setting(string settingName, double setting, double settingLowerLimit, double settingUpperLimit, double settingResolution)
        {
            mSettingName = settingName;
            mSettingValue = setting;
            mSettingLowerLimit = settingLowerLimit;
            mSettingUpperLimit = settingUpperLimit;
            mSettingResolution = settingResolution;
        }

        public string SettingName { get { return mSettingName; } }
        public virtual double SettingValue { get { return mSettingValue; } set { mSettingValue = value; } }
        public double SettingLowerLimit { get { return mSettingLowerLimit; } }
        public double SettingUpperLimit { get { return mSettingUpperLimit; } }
        public double SettingResolution { get { return mSettingResolution; } }

        public abstract void ApplySetting(double setting);
        public abstract double ReadSetting();
    }

    public static class MiscUtils
    {
        /// <summary>The value held inside the limits.</summary>
        public static double clip(double value, double lowerLimit, double upperLimit)
        {
            return Math.Min(Math.Max(value, lowerLimit), upperLimit);
        }

        /// <summary>The value rounded to the nearest multiple of the resolution; a resolution of 0 or
        /// less leaves it as it is.</summary>
        public static double applyResolution(double value, double resolution)
        {
            if (resolution <= 0)
                return value;
            return Math.Round(value / resolution, MidpointRounding.AwayFromZero) * resolution;
        }

        public static void sleep(int time_ms)
        {
            if (time_ms > 0)
                Thread.Sleep(time_ms);
        }

        /// <summary>True when lowerLimit &lt;= datum &lt;= upperLimit.</summary>
        public static bool CheckLimits(double datum, double lowerLimit, double upperLimit)
        {
            return datum >= lowerLimit && datum <= upperLimit;
        }
    }

    /// <summary>Levels of logging, in rising order of detail.</summary>
    public enum LogVerbosityEnum { OFF, Always, alwaysShow, STANDARD, DETAILED }

    /// <summary>One log message and the level it belongs to.</summary>
    public class LogInfo
    {
        public LogInfo(string text, LogVerbosityEnum verbosity)
        {
            Text = text;
            Verbosity = verbosity;
        }

        public string Text { get; private set; }
        public LogVerbosityEnum Verbosity { get; private set; }
    }

    /// <summary>
    /// Hands each message to Trace as a LogInfo, where the module's trace listener picks it up.
    /// </summary>
    public static class LoggingUtils
    {
        public static void logErrorMessage(string source, string message)
        {
            Trace.Write(new LogInfo(String.Format("Error in {0}: {1}", source, message), LogVerbosityEnum.Always));
        }

        public static void WriteTextBasedOnVerbosity(LogVerbosityEnum verbosity, string text)
        {
            Trace.Write(new LogInfo(text, verbosity));
        }
    }
}
