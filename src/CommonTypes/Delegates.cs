using System;


using Agilent.Etms.MeasurementDrivers.Interfaces;

using Agilent.Apa.MfgTools.MfgUtils;

namespace Agilent.CalTest.Common.CommonTypes
{
    // TM Developer cannot encapsulate a Delegate type as a resource.
    // To work around this, we declare many functionally-equivalent delegate types
    // (or "function pointer types").  Then each module
    // must insert the correct driver and method calls in an Instantiate 
    // Services method.  
    // For the IPs and APAs and other modules that use 
    // the drivers, this means writing something in their perf and caltest classes like this:
    // public DeltaMeasDelegate DmEquivDelegate = new DeltaMeasDelegate(Instrument.DeltaMeasEquivUncal);
    // (--where "Instrument" should be replaced with the actual instrument variable.--)
    // This is needed for Deltas, ABUs and DAC settings.


    /*
     * Delta Meas Delegates
     */
    //  This is a meas result delegate with three extra arguments.
    public delegate double DeltaMeasDelegate(ISourceAdjustment Instrument, Meas measObj, double measMinLimit, double measMaxLimit, double scaleFactor);
    /// <summary>
    /// The three settings are the low, mid and high points for a linearity delta.
    /// </summary>
    public delegate double AlcModLinDeltaMeasDelegate(Meas measObj, Setting settingObj, double settingLo, double settingMid, double settingHi);
    public delegate double SettingDeltaMeasDelegate(Meas measObj, Setting settingObj, double settingDelta);


    /*
    * ABUS meas Delegates
    */
    public delegate double AbusMeasDelegate(string abusName, int numSamples, double period, double delayMs);
    /// <summary>
    /// Reads a single latch value by name.
    /// </summary>
    public delegate double LatchMeasDelegate(string latchName);

    /*
    * DAC Setting Delegates
    */
    public delegate void RegionSettingWriteDelegate(string regionName, int regionIndex, double value);
    /// <summary>
    /// Addresses one element of a named region by its index.
    /// </summary>
    public delegate double RegionSettingReadDelegate(string regionName, int regionIndex);


    public enum DiagnosticFlagsEnum { Off, Verify, On, Low, Medium, High };
}
