/*
 * Checks each measurement type against the source, power meter and spectrum analyzer objects held
 * in the fields. These are new for every test, because xUnit builds a new instance of the class
 * per test. Tests set levels or readings, call MakeMeas or MakeSettledMeas, and compare the result
 * and how many readings were taken. The delta tests check which parts reach their delegates.
 */
using System;
using System.Collections.Generic;
using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.CalTest.Common.CommonTypes;
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Xunit;

public class MeasTests
{
    private readonly StandInSourceAdjustment mSource = new StandInSourceAdjustment();
    private readonly StandInPowerSensor mMeter = new StandInPowerSensor();
    private readonly StandInSpectrumAnalyzer mAnalyzer = new StandInSpectrumAnalyzer();

    [Fact]
    public void AbusMeasReadsItsNode()
    {
        mSource.AbusLevels["VTUNE"] = 2.5;
        mSource.AbusLevels["REF"] = 0.4;
        AbusMeas meas = new AbusMeas(mSource, "VTUNE", 0, 0, 10, 4);
        Assert.Equal(2.5, meas.MakeMeas());
        // The copy constructor carries over MeasValue from the first measurement.
        Assert.Equal(2.5, new AbusMeas(meas).MeasValue);
        // 2.5 − 0.4 is not exactly 2.1 in doubles, so it is compared to 9 decimal places.
        Assert.Equal(2.1, new DifferenceAbusMeas(mSource, "VTUNE", "REF", 0, 0, 10, 4).MakeMeas(), 9);
    }

    [Fact]
    public void BoundedAbusMeasLogsAnOutOfBoundsReadingAndReturnsIt()
    {
        mSource.AbusLevels["VTUNE"] = 5;
        using (TraceCapture log = new TraceCapture())
        {
            // A reading of 5, above the last argument 4, is logged and still returned.
            Assert.Equal(5, new BoundedAbusMeas(mSource, "VTUNE", 0, 0, 10, 1, 0, 4).MakeMeas());
            Assert.Contains(log.Messages, m => m.Contains("5V indicates Abus measurement is out of bounds"));
            log.Messages.Clear();
            Assert.Equal(5, new BoundedAbusMeas(mSource, "VTUNE", 0, 0, 10, 1, 0, 6).MakeMeas());
            // With 6 as the last argument, 5 is in bounds and nothing is logged.
            Assert.Empty(log.Messages);
        }
    }

    [Fact]
    public void DelegateMeasurementsGoThroughTheirDelegates()
    {
        string call = null;
        DelegateAbusMeasObj abus = new DelegateAbusMeasObj((n, a, p, d) => { call = n + "," + a + "," + p + "," + d; return 1.5; }, "N", 0, 3, 20, 8);
        Assert.Equal(1.5, abus.MakeMeas());
        // The constructor's trailing 3, 20, 8 reach the delegate as averages 8, period 20 and
        // delay 3.
        Assert.Equal("N,8,20,3", call);

        Queue<double> readings = new Queue<double>(new double[] { 1, 2, 6 });
        DelegateLatchMeasObj latch = new DelegateLatchMeasObj(n => readings.Dequeue(), "L", 0, 0, 3);
        // 1, 2 and 6 average to 3, and a fourth read would empty the queue and throw.
        Assert.Equal(3, latch.MakeMeas());
        Assert.Equal(3, latch.MeasValue);
    }

    private PowerMeterMeas PowerMeter(string model, bool forceRangeChange, params double[] readings)
    {
        mMeter.Model = model;
        // Readings are appended, so a second helper call in one test leaves the earlier readings
        // in front.
        mMeter.Readings.AddRange(readings);
        PowerMeterMeas meas = new PowerMeterMeas(mMeter, "Power", 0, forceRangeChange, 0);
        meas.SettlingDelay_mS = 0;
        return meas;
    }

    [Fact]
    public void PowerMeterMeasSettlesOnTwoCloseReadings()
    {
        PowerMeterMeas meas = PowerMeter("N8481A", false, -10, -9, -9.005);
        // -10 to -9 differs by 1 and -9 to -9.005 by 0.005, so the third reading settles it and is
        // returned.
        Assert.Equal(-9.005, meas.MakeMeas());
        Assert.Equal(3, mMeter.ReadingsTaken);
        Assert.Equal(-9.005, meas.MeasValue);
    }

    [Fact]
    public void PowerMeterMeasSwitchesRangeByModel()
    {
        mMeter.SensorRange = "High";
        PowerMeterMeas meas = PowerMeter("E4412A", true, -20);
        meas.MakeMeas();
        // For an E4412A, a forced range change takes the sensor from High to Low.
        Assert.Equal("Low", mMeter.SensorRange);

        mMeter.SensorRange = "High";
        PowerMeterMeas unknown = PowerMeter("X1", true, -20);
        unknown.MakeMeas();
        Assert.Equal("High", mMeter.SensorRange);
        // An unknown model keeps the range and turns ForceRangeChange off.
        Assert.False(unknown.ForceRangeChange);
    }

    [Fact]
    public void PowerMeterMeasThrowsWhenTheMeterNeverSettles()
    {
        double[] readings = new double[21];
        for (int i = 0; i < readings.Length; i++)
            readings[i] = i % 2;
        // The 21 readings alternate 0 and 1 and are never close. Past them the meter repeats the
        // last one, 0, which would settle, so MakeMeas must give up within these 21.
        PowerMeterMeas meas = PowerMeter("N8481A", false, readings);
        using (TraceCapture log = new TraceCapture())
        {
            Exception e = Assert.Throws<Exception>(() => meas.MakeMeas());
            Assert.Contains("Unsettled", e.Message);
            Assert.Contains(log.Messages, m => m.Contains("Unsettled"));
        }
    }

    [Fact]
    public void PowerMeterMeasSetsTheFrequencyAndTakesOffTheOffset()
    {
        PowerMeterMeas meas = PowerMeter("N8481A", false, -10);
        // 1500 MHz goes to the meter as its frequency, and -10 less the offset 3 gives -13.
        Assert.Equal(-13, meas.MakeMeas(1500, 3));
        Assert.Equal(1500, mMeter.Frequency_MHz);
    }

    [Fact]
    public void SpecAnalyzerMeasReadsTheMarkerForItsType()
    {
        mAnalyzer.MarkerLevels.Add(-20);
        SpecAnalyzerMeas normal = new SpecAnalyzerMeas(mAnalyzer, "SA", 0, 0, 1, true, "Band", "Normal");
        Assert.Equal(8192, mAnalyzer.SweepPoints);
        Assert.Equal(-20, normal.MakeMeas());
        Assert.Equal(1, mAnalyzer.PeakSearches);

        mAnalyzer.MarkerLevels[0] = 2E9;
        mAnalyzer.MarkerX = 1.5E9;
        SpecAnalyzerMeas count = new SpecAnalyzerMeas(mAnalyzer, "SA", 0, 0, 1, false, "Off", "FrequencyCount");
        // A FrequencyCount marker returns the x axis, 1.5E9, not the level 2E9.
        Assert.Equal(1.5E9, count.MakeMeas());

        SpecAnalyzerMeas other = new SpecAnalyzerMeas(mAnalyzer, "SA", -1, 0, 1, false, "Off", "Delta");
        using (TraceCapture log = new TraceCapture())
        {
            Assert.Equal(9.9E99, other.MakeMeas());
            // An unsupported type returns 9.9E99 and leaves MeasValue at -1, the third constructor
            // argument.
            Assert.Equal(-1, other.MeasValue);
            Assert.Contains(log.Messages, m => m.Contains("marker type could not be set"));
        }
    }

    [Fact]
    public void SpecAnalyzerMeasWaitsForTwoCloseReadings()
    {
        mAnalyzer.MarkerLevels.AddRange(new double[] { -10, -10.5, -10.05, -10.06 });
        SpecAnalyzerMeas meas = new SpecAnalyzerMeas(mAnalyzer, "SA", 0, 0, 1, false, "Off", "Normal");
        // With tolerance 0.1, steps of 0.5 and 0.45 are too wide, while -10.05 to -10.06 differs
        // by 0.01, so the fourth read is returned.
        Assert.Equal(-10.06, meas.MakeSettledMeas(0.1, 0));
        Assert.Equal(4, mAnalyzer.MarkerReadsTaken);
    }

    [Fact]
    public void DeltaMeasurementsHandTheirPartsToTheDelegate()
    {
        AbusMeas inner = new AbusMeas(mSource, "VTUNE", 0, 0, 10, 4);
        DacSetting dac = new DacSetting(mSource, "DAC", 0, 0, 10, 1);
        object[] got = null;

        IQDeltaMeas iq = new IQDeltaMeas(mSource, "IQ", inner, (i, m, lo, hi, k) => { got = new object[] { i, m, lo, hi, k }; return 0.5; }, 0, -1, 1, 2);
        Assert.Equal(0.5, iq.MakeMeas());
        Assert.Equal(new object[] { mSource, inner, -1.0, 1.0, 2.0 }, got);
        // The average count comes from the inner measurement, not from the IQ measurement's last
        // argument 2.
        Assert.Equal(4, iq.MeasNumAverages);

        AlcModLinDeltaMeas modLin = new AlcModLinDeltaMeas(inner, "ML", (m, s, lo, mid, hi) => { got = new object[] { m, s, lo, mid, hi }; return 0.25; }, 0, dac, 1, 2, 3);
        Assert.Equal(0.25, modLin.MakeMeas());
        Assert.Equal(new object[] { inner, dac, 1.0, 2.0, 3.0 }, got);

        SettingDeltaMeas delta = new SettingDeltaMeas("SD", inner, dac, (m, s, d) => { got = new object[] { m, s, d }; return 0.125; }, 0, 4);
        Assert.Equal(0.125, delta.MakeMeas());
        Assert.Equal(new object[] { inner, dac, 4.0 }, got);
        Assert.Equal(0.125, delta.MeasValue);
    }
}
