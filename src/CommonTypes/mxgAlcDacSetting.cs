/*
 * A DAC setting for an ALC latch that writes the numeric value between two writes of a gate-hold
 * latch and skips the base's read-back; ReadSetting is inherited unchanged.
 */
using System;
using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.Etms.MeasurementDrivers.Interfaces;


namespace Agilent.CalTest.Common.CommonTypes
{
    public class mxgAlcDacSetting : DacSetting
    {
        public mxgAlcDacSetting(ISourceAdjustment instrument, String settingName, double setting,
                                             double settingLowerLimit, double settingUpperLimit,
                                             double settingResolution) :
            // Base Constructor
            // For Now Use Same Hardware As Base Class
            base(instrument, settingName, setting, settingLowerLimit, settingUpperLimit,settingResolution)
        {
            // Repeats the assignment the base constructor has already made.
            mInstrument = instrument;
        }
        public override void ApplySetting(double setting)
        {
            double settingVal = 0;
            settingVal = MiscUtils.clip(setting, SettingLowerLimit, SettingUpperLimit);
            settingVal = MiscUtils.applyResolution(settingVal, SettingResolution);
            // The hold latch is written 0, then the value, then 1, so the value write is
            // bracketed. SettingValue records the clipped and rounded value, not a read-back.
            mInstrument.WriteLatch("RF: ALC_INT_GATE_HOLD_L", 0.0);
            mInstrument.WriteLatch(SettingName, settingVal);
            mInstrument.WriteLatch("RF: ALC_INT_GATE_HOLD_L", 1.0);

            SettingValue = settingVal;
        }
    }
}
