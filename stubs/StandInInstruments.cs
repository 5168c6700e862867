// Stand-in devices for the instrument drivers, which cannot be had here: a device is not rebuilt.
// Each class keeps its state in plain fields that the example and the tests set and read.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Agilent.Etms.MeasurementDrivers.Interfaces
{
    /// <summary>
    /// A source under adjustment: latches written are read back, ABUS nodes read the level set for
    /// them, and a SCPI setting written as "NAME value [unit]" answers the query "NAME?".
    /// </summary>
    public class StandInSourceAdjustment : ISourceAdjustment
    {
        public Dictionary<string, double> Latches = new Dictionary<string, double>();
        /// <summary>Every latch write in order, as "name=value".</summary>
        public List<string> LatchWrites = new List<string>();
        public Dictionary<string, double> AbusLevels = new Dictionary<string, double>();
        public Dictionary<string, string> ScpiSettings = new Dictionary<string, string>();
        /// <summary>Every command written, in order.</summary>
        public List<string> Commands = new List<string>();
        private string mAnswer = "";

        public double ReadAbus(string node, int numAverages, double period_ms, double delay_ms)
        {
            return AbusLevels[node];
        }

        public void WriteLatch(string latchName, string value)
        {
            WriteLatch(latchName, Convert.ToDouble(value, CultureInfo.CurrentCulture));
        }

        public void WriteLatch(string latchName, double value)
        {
            Latches[latchName] = value;
            LatchWrites.Add(latchName + "=" + value.ToString(CultureInfo.InvariantCulture));
        }

        public double ReadLatch(string latchName)
        {
            return Latches[latchName];
        }

        public void WriteDevice(string command)
        {
            Commands.Add(command);
            string[] words = command.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 1 && words[0].EndsWith("?"))
                ScpiSettings.TryGetValue(words[0].TrimEnd('?'), out mAnswer);
            else if (words.Length > 1)
                ScpiSettings[words[0]] = words[1];
        }

        public string ReadDevice()
        {
            return mAnswer;
        }
    }

    /// <summary>
    /// A power meter that returns the readings set for it in order, repeating the last one.
    /// </summary>
    public class StandInPowerSensor : IPowerSensor
    {
        public List<double> Readings = new List<double>();
        public int ReadingsTaken;
        public string Model = "";

        public double MeasPower()
        {
            return NextReading();
        }

        public double ReadPower()
        {
            return NextReading();
        }

        private double NextReading()
        {
            return Readings[Math.Min(ReadingsTaken++, Readings.Count - 1)];
        }

        public string ModelNumber { get { return Model; } }
        public string SensorRange { get; set; }
        public double Frequency_MHz { get; set; }
    }

    /// <summary>
    /// A spectrum analyzer whose marker reads the levels set for it in order, repeating the last
    /// one, and whose x axis reads MarkerX.
    /// </summary>
    public class StandInSpectrumAnalyzer : ISpectrumAnalyzer
    {
        public List<double> MarkerLevels = new List<double>();
        public int MarkerReadsTaken;
        public double MarkerX;
        public int SweepPoints;
        public string Function;
        public int Sweeps;
        public int PeakSearches;

        public int SweepNumPoints { set { SweepPoints = value; } }
        public string MarkerFunction { set { Function = value; } }
        public string MarkerType { get; set; }

        public void TakeSweep()
        {
            Sweeps++;
        }

        public void OperationComplete()
        {
        }

        public void MarkerToPeak()
        {
            PeakSearches++;
        }

        public double MarkerRead()
        {
            return MarkerLevels[Math.Min(MarkerReadsTaken++, MarkerLevels.Count - 1)];
        }

        public double MarkerReadXAxis()
        {
            return MarkerX;
        }
    }
}
