// The host's part, and no more: it hands a calibration-test module the stand-in host services,
// shows its Test Record panel beside a MeasurementPropertiesControl, and performs each operation
// on a worker thread. Flags are given as Name=Value arguments.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.CalTest.Common;
using Agilent.CalTest.Common.BaseTypes;
using Agilent.CalTest.Common.CommonTypes;
using Agilent.CalTest.Common.Services;
using Agilent.CalTest.ModuleCommon;
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;
using Agilent.TMFramework.ComponentModel;

namespace Agilent.CalTest.Example
{
    /// <summary>The station's drivers by name: the source, the power meter and the DUT's cal arrays.</summary>
    public class ExampleDrivers : SubModuleService
    {
        public ExampleDrivers()
            : base(null)
        {
            // The constructor fills mDriverDictionary under the names the operations look up:
            // "Source", "PowerMeter" and "DUT". The "DUT" entry is not a driver but a dictionary
            // of cal arrays, keyed by array name.
            StandInSourceAdjustment source = new StandInSourceAdjustment();
            // These keys are the node names that LevelAdjustment builds as "BAND" + band + "_DET"
            // for bands 0 to 2, one for each LevelDac entry set below.
            source.AbusLevels["BAND0_DET"] = 0.98;
            source.AbusLevels["BAND1_DET"] = 1.03;
            source.AbusLevels["BAND2_DET"] = 1.01;
            StandInPowerSensor meter = new StandInPowerSensor();
            meter.Model = "N8481A";
            // At its default settings, PowerFlatness measures at three frequencies: 1000, 2000 and
            // 3000 MHz.
            meter.Readings.AddRange(new double[] { -0.2, -0.2, 0.1, 0.1, 0.3, 0.3 });
            Dictionary<string, List<double>> dut = new Dictionary<string, List<double>>();
            // LevelAdjustment runs one band per entry, so this count of three decides how many
            // bands it adjusts. Flatness starts empty because PowerFlatness clears and refills it.
            dut["LevelDac"] = new List<double> { 2000, 2000, 2000 };
            dut["Flatness"] = new List<double>();
            mDriverDictionary["Source"] = source;
            mDriverDictionary["PowerMeter"] = meter;
            mDriverDictionary["DUT"] = dut;
        }

        /// <summary>
        /// Looks the driver up by name through the base overload, then returns null rather than
        /// failing when it is not of the requested type. For example, asking for "DUT" as an
        /// ISourceAdjustment gives null.
        /// </summary>
        public override object GetSubmodule(object requestor, string moduleName, Type type, bool throwException)
        {
            object driver = GetSubmodule(requestor, moduleName, throwException);
            return type.IsInstanceOfType(driver) ? driver : null;
        }
    }

    public class ExampleModule : TmrCalTestModule
    {
        /// <summary>
        /// The module's SubModuleService returns this one instance, so every operation of the
        /// module sees the same drivers and the same DUT arrays.
        /// </summary>
        public readonly ExampleDrivers Drivers = new ExampleDrivers();

        protected override SubModuleService SubModuleService { get { return Drivers; } }
    }

    /// <summary>An operation of the example module; its cal arrays are the DUT's.</summary>
    public abstract class ExampleOperation : TmrMeasurementModule
    {
        protected T Driver<T>(string name)
        {
            // This is a direct cast, so a driver of another type throws InvalidCastException here
            // instead of giving null.
            return (T)((ISubmoduleService)GetService(typeof(ISubmoduleService))).GetSubmodule(this, name);
        }

        /// <summary>
        /// The dictionary is looked up afresh on each use, so writes through one property call are
        /// seen by the next.
        /// </summary>
        private Dictionary<string, List<double>> Dut { get { return Driver<Dictionary<string, List<double>>>("DUT"); } }

        protected override void WriteCalArray(string calArrayName, List<double> array)
        {
            // Stores a copy, so later changes to the caller's list do not reach the DUT's array.
            Dut[calArrayName] = new List<double>(array);
            Console.WriteLine("DUT {0} = {1}", calArrayName, string.Join(", ", array));
        }

        protected override List<double> GetCalArray(string calArrayName)
        {
            // Returns a copy, so callers cannot change the stored array without calling
            // WriteCalArray. A name with no entry throws KeyNotFoundException.
            return new List<double>(Dut[calArrayName]);
        }

        protected override void SetCalArraySize(string calArrayName, int size)
        {
            // Replaces the array with size zeros, dropping any values it held.
            Dut[calArrayName] = new List<double>(new double[size]);
        }

        protected override int GetCalArraySize(string calArrayName)
        {
            return Dut[calArrayName].Count;
        }

        /// <summary>
        /// Both are empty because the cal arrays live only in the DUT dictionary; there is nothing
        /// to save or apply.
        /// </summary>
        protected override void PersistCalArrays()
        {
        }

        protected override void ApplyCalArrays()
        {
        }
    }

    /// <summary>Sets each band's level DAC, reads its detector and corrects the DAC to the target level.</summary>
    [CalTestAlgorithm(1, "Level Adjustment")]
    [Resource("Source")]
    public class LevelAdjustment : ExampleOperation
    {
        public double TargetLevel_V { get; set; } = 1.0;
        public double Tolerance_V { get; set; } = 0.05;

        public override PrimaryOutcome UserRun(object[] passParameters)
        {
            ISourceAdjustment source = Driver<ISourceAdjustment>("Source");
            DacSetting dac = new DacSetting(source, "LEVEL_DAC", 0, 0, 4095, 1);
            List<double> levelDacs = GetCalArrayForReadWrite("LevelDac");
            SetProgressBarTotalSteps(levelDacs.Count);
            UpdateStatus(true);
            for (int band = 0; band < levelDacs.Count; band++)
            {
                // Each band is measured at its stored DAC value first, then corrected in
                // proportion to how far the measured level is from the target.
                dac.ApplySetting(levelDacs[band]);
                double level = new AbusMeas(source, "BAND" + band + "_DET", 0, 1, 10, 4).MakeMeas();
                TestCondition = new ConditionResult("Band " + band, level, TargetLevel_V - Tolerance_V, TargetLevel_V + Tolerance_V, true);
                // Abort is checked after the measurement but before anything is recorded or
                // changed, so the band that is cut off keeps its old DAC value and gets no result.
                if (AbortRequested)
                    break;
                // This call takes the upper limit before the lower one, the reverse order of
                // CheckLimits on the next line.
                UpdateIndexedResult("LevelDac", band, level, "V", TargetLevel_V + Tolerance_V, TargetLevel_V - Tolerance_V);
                // Band 0 reads 0.98 V, which lies inside 0.95 to 1.05 V, so it passes.
                UpdateStatus(MiscUtils.CheckLimits(level, TargetLevel_V - Tolerance_V, TargetLevel_V + Tolerance_V));
                // The new setting is the old one scaled by target over measured. For band 0: 2000
                // × 1.0 / 0.98 ≈ 2040.8; for band 1: 2000 / 1.03 ≈ 1941.7.
                dac.ApplySetting(levelDacs[band] * TargetLevel_V / level);
                // Stores what the setting holds after ApplySetting, not the raw quotient above.
                levelDacs[band] = dac.SettingValue;
                IncrementProgress();
            }
            return Status;
        }
    }

    /// <summary>Reads the power meter across a band of frequencies and keeps the readings as flatness.</summary>
    [CalTestAlgorithm(2, "Power Flatness", OperationTypeEnum.Measurement)]
    [Resource("PowerMeter")]
    [Resource("PowerSplitter", EnabledBy = "UseSplitter")]
    public class PowerFlatness : ExampleOperation
    {
        [Browsable(true)] public double StartFrequency_MHz { get; set; } = 1000;
        [Browsable(true)] public double StopFrequency_MHz { get; set; } = 3000;
        [Browsable(true)] public double FrequencyStep_MHz { get; set; } = 1000;
        [Browsable(true)] public double Limit_dB { get; set; } = 0.5;
        [Browsable(true)] public bool UseSplitter { get; set; }
        [Browsable(true)] public double SplitterLoss_dB { get; set; } = 6;

        public override PrimaryOutcome UserRun(object[] passParameters)
        {
            PowerMeterMeas meter = new PowerMeterMeas(Driver<IPowerSensor>("PowerMeter"), "Power", 0, false, 0);
            List<double> flatness = GetCalArrayForReadWrite("Flatness");
            // Cleared first so that a rerun replaces the earlier points instead of adding to them.
            flatness.Clear();
            UpdateStatus(true);
            // Abort is checked before each point, and the stop frequency is included. The defaults
            // step 1000 → 2000 → 3000 MHz and then stop.
            for (double frequency = StartFrequency_MHz; frequency <= StopFrequency_MHz && !AbortRequested; frequency += FrequencyStep_MHz)
            {
                // With UseSplitter set, the offset passed is −SplitterLoss_dB, which is −6 by
                // default; without it, the offset is 0.
                double power = meter.MakeMeas(frequency, UseSplitter ? -SplitterLoss_dB : 0);
                UpdateFrequencyIndexedResult("Flatness", frequency, power, "dBm", Limit_dB, -Limit_dB);
                // Passes when the reading is within ±Limit_dB, for example 0.3 against 0.5.
                UpdateStatus(Math.Abs(power) <= Limit_dB);
                flatness.Add(power);
            }
            return Status;
        }
    }

    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            StandInConfigurationService config = new StandInConfigurationService();
            foreach (string arg in args)
                config.Flags[arg.Substring(0, arg.IndexOf('='))] = arg.Substring(arg.IndexOf('=') + 1);
            StandInStatusService status = new StandInStatusService();
            ExampleModule module = new ExampleModule();
            // The host services are registered before StartSequence.
            module.AddHostService(typeof(IConfigurationService), config);
            module.AddHostService(typeof(ILoggingService), new StandInLoggingService());
            module.AddHostService(typeof(IStatusService), status);
            module.AddHostService(typeof(ISequenceService), new StandInSequenceService());
            module.StartSequence();

            Form window = new Form();
            window.Text = "Calibration test";
            window.Size = new System.Drawing.Size(900, 450);
            SplitContainer split = new SplitContainer();
            split.Dock = DockStyle.Fill;
            Control record = module.Panels["Test Record"];
            record.Dock = DockStyle.Fill;
            split.Panel1.Controls.Add(record);
            MeasurementPropertiesControl properties = new MeasurementPropertiesControl();
            properties.Dock = DockStyle.Fill;
            properties.ParentModule = module;
            split.Panel2.Controls.Add(properties);
            window.Controls.Add(split);

            // The operations start once the window is shown, and they run on a worker thread so
            // that the UI thread stays free for the message loop.
            window.Shown += delegate
            {
                Thread worker = new Thread(delegate ()
                {
                    foreach (int operationID in module.GetOperationsIDs())
                    {
                        CalTestStatusEnum result = module.Perform(operationID, new object[0]);
                        Console.WriteLine("Operation {0} {1}: {2}", operationID, module.GetOperationName(operationID), result);
                        // After each operation, prints the lines that the status service kept for
                        // its ID.
                        foreach (string line in status.GetRecord(operationID))
                            Console.WriteLine("  " + line);
                    }
                    Console.WriteLine("All operations performed; close the window to end.");
                });
                // As a background thread, the worker does not keep the process alive once the
                // window is closed and Run returns.
                worker.IsBackground = true;
                worker.Start();
            };
            Application.Run(window);
            // This runs only after the window closes.
            module.Dispose();
        }
    }
}
