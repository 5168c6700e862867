using System;
using System.Collections.Generic;
using System.Diagnostics;
using Agilent.Apa.MfgTools.MfgUtils;
using Xunit;

// Tests share the process-wide Trace listeners, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Collects the log messages that LoggingUtils hands to Trace while it is installed.</summary>
public sealed class TraceCapture : TraceListener
{
    public readonly List<string> Messages = new List<string>();

    public TraceCapture()
    {
        Trace.Listeners.Add(this);
    }

    public override void Write(object o)
    {
        if (o is LogInfo)
            Messages.Add(((LogInfo)o).Text);
    }

    public override void Write(string message)
    {
    }

    public override void WriteLine(string message)
    {
    }

    protected override void Dispose(bool disposing)
    {
        Trace.Listeners.Remove(this);
        base.Dispose(disposing);
    }
}
