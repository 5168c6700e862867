/*
 * Checks how a test operation reporting a ConditionResult pauses the sequence with a popup.
 * ConditionOp runs as algorithm 11 through Host.Perform, with its properties and sequence flags
 * given as "Name=value" strings. Run feeds the typed answer through Sequence.Input. The tests then
 * inspect the popups, the condition's choice flags, the abort state and the fail and error checks
 * the sequence received.
 */
using System;
using System.IO;
using Agilent.CalTest.Common.CommonTypes;
using Agilent.CalTest.ModuleCommon;
using Agilent.TMFramework.ComponentModel;
using Xunit;

/// <summary>
/// The id 11 is what Run passes to Host.Perform, and the popup header shows it with the name as "11
/// Condition".
/// </summary>
[CalTestAlgorithm(11, "Condition")]
public class ConditionOp : TestOp
{
    public double Datum { get; set; }
    public bool Fails { get; set; }
    public bool Errs { get; set; }
    public ConditionResult Condition;
    public bool FirstCheck, SecondCheck;

    public override PrimaryOutcome UserRun(object[] passParameters)
    {
        if (Fails)
            UpdateStatus(false);
        if (Errs)
            Error = new Exception("bad reading");
        // The limits are 0 to 1, so datum 5 gives FAIL and 0.5 gives PASS; the tests expect this
        // assignment to raise the pause popup.
        Condition = TestCondition = new ConditionResult("Gain", Datum, 0, 1, true);
        // After answer 4, the tests expect this first read to be false and only the second read to
        // be true.
        FirstCheck = AbortRequested;
        SecondCheck = AbortRequested;
        return Status;
    }
}

public class PauseTests
{
    private static ConditionOp Run(Host host, string answer, out CalTestStatusEnum status)
    {
        host.Sequence.Input = new StringReader(answer);
        ConditionOp op;
        status = host.Perform(11, out op);
        return op;
    }

    /// <summary>
    /// StopOnFail pops up only for the out-of-limit datum 5, Debug=High pops up even on a pass, and
    /// Verify or Off show nothing for a failing reading.
    /// </summary>
    [Theory]
    [InlineData("StopOnFail=true", 5, "FAIL")]
    [InlineData("StopOnFail=true", 0.5, null)]
    [InlineData("Interactive Debug=High", 0.5, "PASS")]
    [InlineData("Interactive Debug=Verify", 5, null)]
    [InlineData("Interactive Debug=Off", 5, null)]
    public void AConditionPausesUnderStopOnFailOrDebug(string flag, double datum, string shown)
    {
        Host host = new Host(flag, "Datum=" + datum);
        CalTestStatusEnum status;
        Run(host, "", out status);
        if (shown == null)
            Assert.Empty(host.Sequence.Popups);
        else
            Assert.Contains("Test Status:  " + shown, Assert.Single(host.Sequence.Popups));
    }

    [Fact]
    public void ThePopupShowsTheOperationAndTheCondition()
    {
        Host host = new Host("StopOnFail=true", "Datum=5");
        CalTestStatusEnum status;
        Run(host, "", out status);
        string text = host.Sequence.Popups[0];
        Assert.Contains("11  Condition\nGain\n", text);
        Assert.Contains("Datum: 5", text);
        Assert.Contains("Lower Limit: 0", text);
        Assert.Contains("Upper Limit: 1", text);
    }

    /// <summary>
    /// Answers 1 to 4 map to continue, repeat condition, repeat test and abort; each leaves
    /// ReadyForPrompt false, and only 4 sets the sequence's AbortRequested.
    /// </summary>
    [Theory]
    [InlineData("1", false, false, false)]
    [InlineData("2", true, false, false)]
    [InlineData("3", false, true, false)]
    [InlineData("4", false, false, true)]
    public void TheAnswerSetsTheConditionsChoice(string answer, bool repeatCondition, bool repeatTest, bool abort)
    {
        Host host = new Host("StopOnFail=true", "Datum=5");
        CalTestStatusEnum status;
        ConditionOp op = Run(host, answer + "\n", out status);
        Assert.Single(host.Sequence.Popups);
        Assert.False(op.Condition.ReadyForPrompt);
        Assert.Equal(repeatCondition, op.Condition.RepeatCondition);
        Assert.Equal(repeatTest, op.Condition.RepeatTest);
        Assert.Equal(abort, op.Condition.AbortFlag);
        Assert.Equal(abort, host.Sequence.AbortRequested);
        Assert.False(op.FirstCheck);
        Assert.Equal(abort, op.SecondCheck);
        if (abort)
        {
            // An abort makes the operation return Abort, which Host.Perform reports as WARNING.
            Assert.Equal(PrimaryOutcome.Abort, op.Status);
            Assert.Equal(CalTestStatusEnum.WARNING, status);
        }
    }

    [Fact]
    public void AFailureOrAnErrorGoesToTheSequenceWithoutAPopup()
    {
        // UpdateStatus(false) reaches FailChecks twice with the same operation, and neither a
        // failure nor an error shows a popup, even with an out-of-limit datum.
        Host failing = new Host("StopOnFail=true", "Datum=5", "Fails=true");
        CalTestStatusEnum status;
        ConditionOp op = Run(failing, "", out status);
        Assert.Equal(new object[] { op, op }, failing.Sequence.FailChecks);
        Assert.Empty(failing.Sequence.Popups);

        Host erring = new Host("StopOnFail=true", "Datum=5", "Errs=true");
        Run(erring, "", out status);
        Assert.Equal("bad reading", erring.Sequence.ErrorChecks[0].Message);
        Assert.Empty(erring.Sequence.Popups);
    }
}
