/*
 * Builds the host side of the tests. Host registers configuration, logging, status and sequence
 * services with a module, by default a TestCalModule, and its Perform runs an operation while
 * catching that operation's module as it starts. TestCalModule serves TestDrivers, whose "DUT"
 * entry is a CalArrayStore. TestOp sends every cal array read, write and resize of an operation
 * into that store, so tests seed arrays first and check Writes afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Agilent.CalTest.Common.BaseTypes;
using Agilent.CalTest.Common.Services;
using Agilent.CalTest.Example;
using Agilent.CalTest.ModuleCommon;
using Agilent.TMFramework.ComponentModel;

/// <summary>The cal arrays of the device under test, with every write in order.</summary>
public class CalArrayStore
{
    public Dictionary<string, List<double>> Arrays = new Dictionary<string, List<double>>();
    /// <summary>
    /// Holds one entry per WriteCalArray, as name=values, for example Gain=5,2,3.
    /// </summary>
    public List<string> Writes = new List<string>();
}

/// <summary>The example's drivers, with a DUT whose cal array writes are kept.</summary>
public class TestDrivers : ExampleDrivers
{
    public TestDrivers()
    {
        // Added to the inherited mDriverDictionary under the name TestOp looks up.
        mDriverDictionary["DUT"] = new CalArrayStore();
    }

    public Dictionary<string, object> Drivers { get { return mDriverDictionary; } }
}

public class TestCalModule : TmrCalTestModule
{
    public readonly TestDrivers Drivers = new TestDrivers();

    protected override SubModuleService SubModuleService { get { return Drivers; } }
}

/// <summary>A user's operation whose cal arrays live in the "DUT" driver.</summary>
public abstract class TestOp : TmrMeasurementModule
{
    protected CalArrayStore Dut
    {
        get { return (CalArrayStore)((ISubmoduleService)GetService(typeof(ISubmoduleService))).GetSubmodule("DUT"); }
    }

    protected override void WriteCalArray(string calArrayName, List<double> array)
    {
        // Stores a copy, so later edits to the operation's list do not change what was written.
        Dut.Arrays[calArrayName] = new List<double>(array);
        Dut.Writes.Add(calArrayName + "=" + string.Join(",", array));
    }

    protected override List<double> GetCalArray(string calArrayName)
    {
        // Hands out a copy, so a change reaches the store only through WriteCalArray; throws
        // KeyNotFoundException for an array that was never seeded.
        return new List<double>(Dut.Arrays[calArrayName]);
    }

    protected override void SetCalArraySize(string calArrayName, int size)
    {
        // Replaces any existing contents with size zeros.
        Dut.Arrays[calArrayName] = new List<double>(new double[size]);
    }

    protected override int GetCalArraySize(string calArrayName)
    {
        return Dut.Arrays[calArrayName].Count;
    }

    protected override void PersistCalArrays()
    {
    }

    protected override void ApplyCalArrays()
    {
    }
}

/// <summary>The host's part: the services handed to a module, and a way to perform its operations.</summary>
public class Host
{
    public readonly StandInConfigurationService Config = new StandInConfigurationService();
    public readonly StandInLoggingService Log = new StandInLoggingService();
    public readonly StandInStatusService Status = new StandInStatusService();
    public readonly StandInSequenceService Sequence = new StandInSequenceService();
    public readonly TmrCalTestModule Module;

    public Host(params string[] flags)
        : this(new TestCalModule(), flags)
    {
    }

    public Host(TmrCalTestModule module, params string[] flags)
    {
        Module = module;
        // Each flag is name=value, so Steps=3 sets Flags["Steps"] to "3". A flag without = throws
        // IndexOutOfRangeException, and any text after a second = is dropped.
        foreach (string flag in flags)
            Config.Flags[flag.Split('=')[0]] = flag.Split('=')[1];
        Sequence.Input = new StringReader("");
        Module.AddHostService(typeof(IConfigurationService), Config);
        Module.AddHostService(typeof(ILoggingService), Log);
        Module.AddHostService(typeof(IStatusService), Status);
        Module.AddHostService(typeof(ISequenceService), Sequence);
    }

    /// <summary>
    /// Throws InvalidCastException for a Host built around any module other than a TestCalModule.
    /// </summary>
    public CalArrayStore Dut { get { return (CalArrayStore)((TestCalModule)Module).Drivers.Drivers["DUT"]; } }

    /// <summary>Performs the operation; op is its module as the host saw it when it started.</summary>
    public CalTestStatusEnum Perform<T>(int operationID, out T op) where T : TmrMeasurementModule
    {
        T started = null;
        // The handler asks the module for the operation's module while the operation is starting;
        // op stays null if OperationStarted is never raised.
        OperationStateDelegate onStart = id => started = (T)Module.GetCalTestAlgorithm(id);
        Module.OperationStarted += onStart;
        CalTestStatusEnum status = Module.Perform(operationID, new object[0]);
        // Unsubscribed so that later performs on this module do not run this handler again.
        Module.OperationStarted -= onStart;
        op = started;
        return status;
    }
}
