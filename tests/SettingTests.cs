/*
 * Drives each setting class against StandInSourceAdjustment, which records latch values, latch
 * writes in order and SCPI commands. The constructors take names, an initial value, a minimum, a
 * maximum and a step. The tests check that a requested value is clipped, rounded to the step,
 * encoded for the hardware and decoded on read-back.
 */
using System.Collections.Generic;
using Agilent.CalTest.Common.CommonTypes;
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Xunit;
using Scpi = Agilent.CalTest.Common.CommonTypes.ScpiSetting.ScpiTerminatorTypeEnum;

public class SettingTests
{
    private readonly StandInSourceAdjustment mSource = new StandInSourceAdjustment();

    [Fact]
    public void DacSettingClipsThenRoundsAndReadsBack()
    {
        DacSetting dac = new DacSetting(mSource, "DAC", 0, 0, 10, 3);
        dac.ApplySetting(11);   // clipped to 10, then rounded to 9 and not clipped again
        Assert.Equal(9, mSource.Latches["DAC"]);
        Assert.Equal(9, dac.SettingValue);

        // ReadSetting clips and rounds too: latch 20 clips to 10, then rounds to 9.
        mSource.Latches["DAC"] = 20;
        Assert.Equal(9, dac.ReadSetting());
    }

    [Fact]
    public void InvDacSettingWritesTheComplement()
    {
        // Straight after construction SettingValue reads 245, that is 255 - 10; after applying 10
        // it reads 10 while the latch holds the complement 245.
        InvDacSetting dac = new InvDacSetting(mSource, "INV", 10, 0, 255, 1);
        Assert.Equal(245, dac.SettingValue);
        dac.ApplySetting(10);
        Assert.Equal(245, mSource.Latches["INV"]);
        Assert.Equal(10, dac.SettingValue);
        Assert.Equal(245, dac.InvSettingValue);

        // Latch 200 reads back as 255 - 200 = 55, and applying 55 writes 200 again.
        mSource.Latches["INV"] = 200;
        Assert.Equal(55, dac.ReadSetting());
        Assert.Equal(55, dac.SettingValue);
        dac.ApplySetting(dac.ReadSetting());
        Assert.Equal(200, mSource.Latches["INV"]);
    }

    [Fact]
    public void MxgAlcDacSettingWritesBetweenTheHoldLatches()
    {
        // 42.4 rounds to 42 and is written while the hold latch is 0, then the hold latch is set
        // back to 1.
        new mxgAlcDacSetting(mSource, "ALC", 0, 0, 100, 1).ApplySetting(42.4);
        Assert.Equal(new[] { "RF: ALC_INT_GATE_HOLD_L=0", "ALC=42", "RF: ALC_INT_GATE_HOLD_L=1" }, mSource.LatchWrites);
    }

    [Fact]
    public void PolaritySettingSplitsTheSign()
    {
        Dac_Setting_Polarity dac = new Dac_Setting_Polarity(mSource, "MAG", "POL", 0, -10, 10, 1);
        // -15 clips to -10, which splits into polarity 1 for negative and magnitude 10.
        dac.ApplySetting(-15);
        Assert.Equal(1, mSource.Latches["POL"]);
        Assert.Equal(10, mSource.Latches["MAG"]);
        Assert.Equal(-10, dac.SettingValue);

        mSource.Latches["MAG"] = 4;
        Assert.Equal(-4, dac.ReadSetting());
        mSource.Latches["POL"] = 0;
        Assert.Equal(4, dac.ReadSetting());
    }

    [Fact]
    public void SignedDacSettingUsesTwosComplement()
    {
        // The last argument is the bit width: -3 is stored as 256 - 3 = 253, and 127, below the
        // sign bit, reads back unchanged.
        SignedDacSetting dac = new SignedDacSetting(mSource, "SDAC", 0, -128, 127, 1, 8);
        dac.ApplySetting(-3);
        Assert.Equal(253, mSource.Latches["SDAC"]);
        Assert.Equal(-3, dac.SettingValue);
        Assert.Equal(-3, dac.ReadSetting());
        mSource.Latches["SDAC"] = 127;
        Assert.Equal(127, dac.ReadSetting());
    }

    [Fact]
    public void SignMagnitudeSettingWritesMagnitudeAndSign()
    {
        SignMagnitudeDacSetting dac = new SignMagnitudeDacSetting(mSource, "SM", "SM_SIGN", 0, -50, 50, 1);
        // The magnitude latch is written before the sign latch.
        dac.ApplySetting(-4);
        Assert.Equal(new[] { "SM=4", "SM_SIGN=1" }, mSource.LatchWrites);
        Assert.Equal(-4, dac.ReadSetting());
        mSource.Latches["SM_SIGN"] = 0;
        Assert.Equal(4, dac.ReadSetting());
    }

    [Fact]
    public void DelegateSettingsGoThroughTheirDelegates()
    {
        Dictionary<string, double> dacs = new Dictionary<string, double>();
        DelegateDacSettingObj dac = new DelegateDacSettingObj((n, v) => dacs[n] = v, n => dacs[n], "D", 0, 0, 10, 0.5);
        // 3.3 rounds to the nearest multiple of 0.5, which is 3.5; a read of 12 clips to the
        // maximum 10.
        dac.ApplySetting(3.3);
        Assert.Equal(3.5, dacs["D"]);
        dacs["D"] = 12;
        Assert.Equal(10, dac.ReadSetting());

        List<string> calls = new List<string>();
        DelegateRegionSettingObj region = new DelegateRegionSettingObj(
            (n, i, v) => calls.Add(n + "[" + i + "]=" + v), (n, i) => { calls.Add(n + "[" + i + "]?"); return 7; },
            "REGION", 5, 0, 0, 100, 1);
        // 150 clips to 100 at index 5, and applying also calls the getter once, straight after the
        // write.
        region.ApplySetting(150);
        Assert.Equal(new[] { "REGION[5]=100", "REGION[5]?" }, calls);
        Assert.Equal(7, region.ReadSetting());
        Assert.Equal(7, region.SettingValue);
    }

    [Theory]
    [InlineData(Scpi.SCPITERMINATORTYPE_NONE, "POW:ATT 12.5")]
    [InlineData(Scpi.SCPITERMINATORTYPE_HZ, "POW:ATT 12.5 HZ")]
    [InlineData(Scpi.SCPITERMINATORTYPE_DBM, "POW:ATT 12.5 DBM")]
    [InlineData(Scpi.SCPITERMINATORTYPE_DB, "POW:ATT 12.5 DB")]
    [InlineData(Scpi.SCPITERMINATORTYPE_PS, "POW:ATT 12.5 PS")]
    public void ScpiSettingWritesTheCommandForEachTerminator(Scpi terminator, string command)
    {
        ScpiSetting setting = new ScpiSetting(mSource, "POW:ATT", "POW:ATT?", 0, 0, 20, 0.5, terminator);
        // 12.4 rounds to 12.5 with step 0.5; the terminator adds a unit suffix after a space, and
        // NONE adds nothing.
        setting.ApplySetting(12.4);
        Assert.Equal(command, mSource.Commands[0]);
        Assert.Equal(12.5, setting.SettingValue);
    }

    [Fact]
    public void ScpiSettingParsesClipsAndRoundsTheQueryAnswer()
    {
        ScpiSetting setting = new ScpiSetting(mSource, "FREQ", "FREQ?", 0, 0, 1000, 10, Scpi.SCPITERMINATORTYPE_HZ);
        // The test expects 443.7 with its HZ suffix to round to the step-10 value 440, and 5000
        // without a suffix to clip to 1000.
        mSource.WriteDevice("FREQ 443.7 HZ");
        Assert.Equal(440, setting.ReadSetting());
        mSource.WriteDevice("FREQ 5000");
        Assert.Equal(1000, setting.ReadSetting());
        Assert.Equal(1000, setting.SettingValue);
    }
}
