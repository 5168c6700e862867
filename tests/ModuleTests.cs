/*
 * Defines small TestOp operations, each marked with CalTestAlgorithm, which the TestCalModule
 * finds in this assembly. The tests check how the module performs them: the records published, the
 * outcome as CalTestStatusEnum, cal array writes at cleanup, flags setting properties and
 * resources, ordering, progress, log verbosity and abort. Each test builds a Host and performs an
 * operation by id, either through Host.Perform to catch its module or through GetCalTestAlgorithm
 * followed by Assemble, Run and Cleanup. The last tests check RunInfoService field paths and
 * SubModuleService driver lookup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.CalTest.Common.BaseTypes;
using Agilent.CalTest.Common.Services;
using Agilent.CalTest.ModuleCommon;
using Agilent.Gondor.Base;
using Agilent.TMDeveloper.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;
using Agilent.TMFramework.ComponentModel;
using Xunit;

// Declared out of order: the module lists its operations sorted all the same.
[CalTestAlgorithm(10, "Abort")]
public class AbortOp : TestOp
{
    public bool AbortedBefore, AbortedAfter, SleepAborted;

    public override PrimaryOutcome UserRun(object[] passParameters)
    {
        // AbortRequested is false at the start, and setting it on the sequence service shows at
        // once through the operation's own property.
        AbortedBefore = AbortRequested;
        ((ISequenceService)GetService(typeof(ISequenceService))).AbortRequested = true;
        AbortedAfter = AbortRequested;
        // The 60 s sleep is expected to end early with SleepAborted set, and the test allows under
        // 30 s.
        Sleep(60000, out SleepAborted);
        return Status;
    }
}

[CalTestAlgorithm(1, "Publish")]
public class PublishOp : TestOp
{
    public override PrimaryOutcome UserRun(object[] passParameters)
    {
        // The arguments are name, index, datum, unit, upper limit and lower limit; 1.5 lies within
        // 1 to 2 and is recorded Pass.
        UpdateIndexedResult("GainArray", 2, 1.5, "dB", 2, 1);
        // Index 1000 is recorded as 1000 MHz, and datum 3 is outside -2 to 2, so it is recorded
        // Fail.
        UpdateFrequencyIndexedResult("FlatArray", 1000, 3, "dB", 2, -2);
        // The record shows Power dBm in the first column and Band 2 in the second: the parentheses
        // are dropped and the semicolon splits the name.
        UpdateTestResult("Power(dBm);Band 2", -10, "dBm", 0, -20);
        // The operation status is still expected to be PASS despite the failed point.
        UpdateStatus(true);
        return Status;
    }
}

[CalTestAlgorithm(2, "Throws")]
public class ThrowsOp : TestOp
{
    public override PrimaryOutcome UserRun(object[] passParameters)
    {
        // An exception from UserRun is expected as WARNING, not FAIL.
        throw new InvalidOperationException("no signal");
    }
}

[CalTestAlgorithm(3, "FailThenPass")]
public class FailThenPassOp : TestOp
{
    public override PrimaryOutcome UserRun(object[] passParameters)
    {
        UpdateStatus(false);
        // A later pass does not undo the fail, so the outcome expected is FAIL.
        UpdateStatus(true);
        return Status;
    }
}

[CalTestAlgorithm(4, "Graph")]
public class GraphOp : TestOp
{
    public override PrimaryOutcome UserRun(object[] passParameters)
    {
        IXYGraphProperties graph = GraphingService.GetGraphProperties();
        GraphingService.CreateGraph(graph);
        GraphingService.AddPointToCurve(graph, GraphingService.GetCurveProperties(), 1, 2);
        UpdateStatus(true);
        return Status;
    }
}

[CalTestAlgorithm(5, "Adjust")]
public class AdjustOp : TestOp
{
    public bool Passes { get; set; }

    public override PrimaryOutcome UserRun(object[] passParameters)
    {
        // Gain starts at 1, 2, 3 in the tests, so the adjusted array is 5, 2, 3.
        GetCalArrayForReadWrite("Gain")[0] += 4;
        UpdateStatus(Passes);
        return Status;
    }
}

[CalTestAlgorithm(6, "Commits")]
public class CommitsOp : TestOp
{
    public bool ClearCache { get; set; }
    public string Rejected;

    public override PrimaryOutcome UserRun(object[] passParameters)
    {
        GetCalArrayForReadWrite("A")[0] = 2;
        // Written and committed, so A=2 is written and A is not restored later.
        CommitModifiedArrayToDut(true, "A");
        GetCalArrayForReadWrite("B")[0] = 2;
        // Written but not committed: B=2 reaches the DUT, and with ClearCache false the failed run
        // restores B=1 at cleanup.
        WriteModifiedArrayToDut("B");
        CommitPreviouslyWrittenArraysByClearingArrayCache(ClearCache);
        try
        {
            // A second commit of A is expected to throw, with a message naming 'A'.
            CommitModifiedArrayToDut(true, "A");
        }
        catch (Exception e)
        {
            Rejected = e.Message;
        }
        UpdateStatus(false);
        return Status;
    }
}

public enum Band { Low, High }

[CalTestAlgorithm(7, "Flags", OperationTypeEnum.Measurement)]
[Resource("Source")]
[Resource("PowerMeter", EnabledBy = "UsePowerMeter")]
public class FlagsOp : TestOp
{
    public FlagsOp()
    {
        // These are defaults that flags may override; Count=many does not parse, so Count keeps 3.
        Count = 3;
        UsePowerMeter = true;
    }

    public Band Band { get; set; }
    public double Level { get; set; }
    [Browsable(true)] public int Count { get; set; }
    public bool UsePowerMeter { get; set; }

    public override PrimaryOutcome UserRun(object[] passParameters)
    {
        return PrimaryOutcome.Pass;
    }
}

[CalTestAlgorithm(8, "Progress")]
public class ProgressOp : TestOp
{
    public int Steps { get; set; }

    public override PrimaryOutcome UserRun(object[] passParameters)
    {
        // With four total steps, 3 increments give 75 %, and 6 are expected to stop at 100 %.
        SetProgressBarTotalSteps(4);
        for (int i = 0; i < Steps; i++)
            IncrementProgress();
        return PrimaryOutcome.Pass;
    }
}

[CalTestAlgorithm(9, "Logs")]
public class LogsOp : TestOp
{
    public override PrimaryOutcome UserRun(object[] passParameters)
    {
        LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.STANDARD, "standard text");
        // STANDARD lets only the first line through and DETAILED lets both through; OFF, or no
        // LogVerbosity flag, lets neither through.
        LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.DETAILED, "detailed text");
        return PrimaryOutcome.Pass;
    }
}

public class ModuleTests
{
    [Fact]
    public void PerformRecordsEachPublishedPoint()
    {
        Host host = new Host();
        List<string> events = new List<string>();
        host.Module.OperationStarted += id => events.Add("started " + id);
        host.Module.OperationComplete += id => events.Add("complete " + id);
        PublishOp op;

        Assert.Equal(CalTestStatusEnum.PASS, host.Perform(1, out op));

        List<string> records = host.Status.GetRecord(1);
        Assert.Equal(4, records.Count);
        Assert.Matches(@"^GainArray\s+2\s+Datum: 1\.5  Limits: 1 to 2  " + CalTestStatusEnum.Pass + "$", records[0]);
        Assert.Matches(@"^FlatArray\s+1000 MHz\s+Datum: 3  Limits: -2 to 2  " + CalTestStatusEnum.Fail + "$", records[1]);
        Assert.Matches(@"^Power dBm\s+Band 2\s+Datum: -10  Limits: -20 to 0  " + CalTestStatusEnum.Pass + "$", records[2]);
        Assert.Equal("Operation status: " + CalTestStatusEnum.PASS, records[3]);
        // OperationStarted comes before OperationComplete, and each is raised once.
        Assert.Equal(new[] { "started 1", "complete 1" }, events);
        // The operation's module has been disposed by the time Perform returns.
        Assert.Equal(TmComponentState.Disposed, op.State);
    }

    [Theory]
    [InlineData(2, CalTestStatusEnum.WARNING)]
    [InlineData(3, CalTestStatusEnum.FAIL)]
    [InlineData(4, CalTestStatusEnum.PASS)]
    public void PerformReportsTheOperationsOutcome(int operationID, CalTestStatusEnum expected)
    {
        Host host = new Host();
        TestOp op;
        Assert.Equal(expected, host.Perform(operationID, out op));
        // With no points published, the first record is the operation status line.
        Assert.Equal("Operation status: " + expected, host.Status.GetRecord(operationID)[0]);
    }

    [Theory]
    [InlineData("Passes=true", "Gain=5,2,3")]
    [InlineData("Passes=false", "Gain=1,2,3")]
    [InlineData("RestoreOriginalDataOnAbortOrFail=false", "Gain=5,2,3")]
    public void CleanupWritesTheAdjustedArraysOnlyOnAPass(string flag, string written)
    {
        Host host = new Host(flag);
        host.Dut.Arrays["Gain"] = new List<double> { 1, 2, 3 };
        AdjustOp op;
        host.Perform(5, out op);
        // A pass, or RestoreOriginalDataOnAbortOrFail=false, writes the adjusted array, while a
        // fail writes the original back.
        Assert.Equal(new[] { written }, host.Dut.Writes);
    }

    [Fact]
    public void AnOperationThatCannotBeCreatedFails()
    {
        // Operation 99 does not exist, and Perform reports FAIL instead of throwing.
        Assert.Equal(CalTestStatusEnum.FAIL, new Host().Module.Perform(99, new object[0]));
    }

    [Theory]
    [InlineData(true, "Gain=9,2,3")]
    [InlineData(false, "Gain=5,2,3")]
    public void ASecondRunCommitsOrRestoresItsOwnArrays(bool passes, string written)
    {
        Host host = new Host();
        host.Dut.Arrays["Gain"] = new List<double> { 1, 2, 3 };
        host.Module.StartSequence();
        AdjustOp op = (AdjustOp)host.Module.GetCalTestAlgorithm(5);
        // The same module instance runs twice, and the first pass writes 5, 2, 3. The second run
        // starts from 5, so a pass writes 9, 2, 3. A fail restores 5, 2, 3, the array as the
        // second run found it, not 1, 2, 3.
        foreach (bool pass in new[] { true, passes })
        {
            op.Passes = pass;
            op.Assemble();
            op.Run(new object[0]);
            op.Cleanup();
        }
        Assert.Equal(new[] { "Gain=5,2,3", written }, host.Dut.Writes);
    }

    [Theory]
    [InlineData("ClearCache=false", new[] { "A=2", "B=2", "B=1" })]
    [InlineData("ClearCache=true", new[] { "A=2", "B=2" })]
    public void ArraysCommittedDuringARunAreNotRestored(string flag, string[] writes)
    {
        Host host = new Host(flag);
        host.Dut.Arrays["A"] = new List<double> { 1 };
        host.Dut.Arrays["B"] = new List<double> { 1 };
        CommitsOp op;
        Assert.Equal(CalTestStatusEnum.FAIL, host.Perform(6, out op));
        // With the cache cleared, B counts as committed too and is not restored, while A is never
        // restored.
        Assert.Equal(writes, host.Dut.Writes);
        Assert.Contains("'A'", op.Rejected);
    }

    [Fact]
    public void FlagsSetTheOperationsPropertiesAndResources()
    {
        // Band parses case-insensitively and Level as a double; Unknown matches no property and is
        // ignored.
        Host host = new Host("Band=high", "Level=2.5", "Count=many", "UsePowerMeter=false", "Unknown=1");
        FlagsOp op = (FlagsOp)host.Module.GetCalTestAlgorithm(7);
        Assert.Equal(Band.High, op.Band);
        Assert.Equal(2.5, op.Level);
        Assert.Equal(3, op.Count);
        // UsePowerMeter=false drops the PowerMeter resource, whose EnabledBy names that property.
        Assert.Equal(new[] { "Source" }, host.Module.GetOperationDevices(7));

        host.Config.Flags["UsePowerMeter"] = "true";
        // Changing the flag afterwards changes the devices returned on the next call.
        Assert.Equal(new[] { "Source", "PowerMeter" }, host.Module.GetOperationDevices(7));
    }

    [Fact]
    public void OperationsAreListedInOrderAndByType()
    {
        TmrCalTestModule module = new Host().Module;
        List<int> ids = module.GetOperationsIDs();
        List<int> sorted = new List<int>(ids);
        sorted.Sort();
        // Operations are listed by id in ascending order, even though AbortOp, id 10, comes first
        // in the file.
        Assert.Equal(sorted, ids);
        Assert.Contains(10, ids);
        // FlagsOp is the only operation marked Measurement.
        Assert.Equal(new[] { 7 }, module.GetOperationIDs(OperationTypeEnum.Measurement));
        Assert.Equal("Abort", module.GetOperationName(10));
    }

    [Theory]
    [InlineData(3, 75)]
    [InlineData(6, 100)]
    public void ProgressReachesTheSequenceAsPercentComplete(int steps, short percent)
    {
        Host host = new Host("Steps=" + steps);
        ProgressOp op;
        host.Perform(8, out op);
        Assert.Equal(percent, host.Sequence.PercentComplete);
    }

    [Theory]
    [InlineData("STANDARD", true, false)]
    [InlineData("DETAILED", true, true)]
    [InlineData("OFF", false, false)]
    [InlineData(null, false, false)]
    public void LogTextReachesTheLoggerUpToTheConfiguredLevel(string verbosity, bool standard, bool detailed)
    {
        Host host = verbosity == null ? new Host() : new Host("LogVerbosity=" + verbosity);
        LogsOp op;
        host.Perform(9, out op);
        Assert.Equal(standard, host.Log.Lines.Contains("standard text\n"));
        Assert.Equal(detailed, host.Log.Lines.Contains("detailed text\n"));
    }

    [Fact]
    public void AnAbortRequestEndsTheOperation()
    {
        Host host = new Host();
        AbortOp op;
        DateTime start = DateTime.Now;
        Assert.Equal(CalTestStatusEnum.WARNING, host.Perform(10, out op));
        Assert.False(op.AbortedBefore);
        Assert.True(op.AbortedAfter);
        Assert.True(op.SleepAborted);
        Assert.Equal(PrimaryOutcome.Abort, op.Status);
        Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(30));
    }

    [Fact]
    public void RunInfoServiceKeepsTheFieldPathUnderTheRoot()
    {
        RunInfoService runInfo = new RunInfoService(new StandInSequenceService());
        // Paths start under /Results, and Push with true appends the text as an index in brackets.
        Assert.Equal("/Results/Band", runInfo.Push("Band"));
        Assert.Equal("/Results/Band[3]", runInfo.Push("3", true));
        Assert.Equal("/Results/Band", runInfo.Pop());
        Assert.Equal("/Results", runInfo.Pop());
        // Pop at the root stays at /Results.
        Assert.Equal("/Results", runInfo.Pop());

        runInfo.Push("Band");
        runInfo.RootFieldPath = "Cal";
        // A relative root is placed under /Results, and the current path moves with it.
        Assert.Equal("/Results/Cal", runInfo.RootFieldPath);
        Assert.Equal("/Results/Cal/Band", runInfo.CurrentFieldPath);
        runInfo.CurrentFieldPath = "/Other/Point";
        // Setting /Other/Point gives /Results/Cal/Point, so the /Other part is replaced by the
        // root.
        Assert.Equal("/Results/Cal/Point", runInfo.CurrentFieldPath);
    }

    [Fact]
    public void StartSequencePutsTheFieldPathBackAtTheRoot()
    {
        TmrCalTestModule module = new Host().Module;
        module.StartSequence();
        RunInfoService runInfo = (RunInfoService)module.GetService(typeof(IRunInfoService));
        runInfo.Push("Band");
        module.StartSequence();
        // StartSequence puts the current path back at the root, dropping the pushed Band.
        Assert.Equal(runInfo.RootFieldPath, runInfo.CurrentFieldPath);
    }

    [Fact]
    public void SubModuleServiceHandsOutDriversByName()
    {
        TestDrivers drivers = new TestDrivers();
        Component driver = new Component();
        bool disposed = false;
        driver.Disposed += (s, e) => disposed = true;
        drivers.Drivers["Meter"] = driver;

        Assert.Same(driver, drivers.GetSubmodule("Meter"));
        // A missing name throws by default, while the throwException false and Type overloads
        // return null instead.
        Assert.Throws<Exception>(() => drivers.GetSubmodule("Nothing"));
        Assert.Null(drivers.GetSubmodule(null, "Nothing", false));
        Assert.Null(drivers.GetSubmodule(null, "Nothing", typeof(Component)));
        drivers.Dispose();
        // Disposing the drivers disposes the components they hold.
        Assert.True(disposed);
    }
}
