using System;
using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.Etms.MeasurementDrivers.Interfaces;


namespace Agilent.CalTest.Common.CommonTypes
{
    /// <summary>
    /// A setting written to and read from one named instrument latch, kept within limits and
    /// resolution.
    /// </summary>
    public class DacSetting : Setting
    {
        protected ISourceAdjustment mInstrument;

        public DacSetting(ISourceAdjustment instrument, String settingName, double setting,
                                             double settingLowerLimit, double settingUpperLimit,
                                             double settingResolution) :
            // Base Constructor
            base(settingName, setting, settingLowerLimit, settingUpperLimit, settingResolution)
        {
            mInstrument = instrument;
        }

        /// <summary>
        /// Copy constructor; the copy shares the same instrument reference as the original.
        /// </summary>
        public DacSetting(DacSetting origDacSetting) :
            base(origDacSetting.SettingName,origDacSetting.SettingValue,origDacSetting.SettingLowerLimit,origDacSetting.SettingUpperLimit,origDacSetting.SettingResolution)
        {
            mInstrument = origDacSetting.mInstrument;
        }
        public override void ApplySetting(double setting)
        {
            // Set the latch and set the value to the latch read-back
            
            // Clip to limits.
            double settingVal = 0;
            // Clip happens before resolution rounding, so the result of the rounding step is not
            // clipped again.
            settingVal = MiscUtils.clip(setting, SettingLowerLimit, SettingUpperLimit);

            // Apply resolution if it is needed.
            settingVal = MiscUtils.applyResolution(settingVal, SettingResolution);

            // Write latch.
            mInstrument.WriteLatch(SettingName, settingVal.ToString());

            // Read back the latch.
            mInstrument.ReadLatch(SettingName);

            // Set the value.
            SettingValue = settingVal;
        }
        /// <summary>
        /// The value read back is clipped and rounded the same way as a written value before it is
        /// stored in SettingValue.
        /// </summary>
        public override double ReadSetting()
        {
            double readVal = 0;

            // Read the setting
            readVal = mInstrument.ReadLatch(SettingName);

            // Clip to limits.
            readVal = MiscUtils.clip(readVal, SettingLowerLimit, SettingUpperLimit);

            // Apply resolution if it is needed.
            readVal = MiscUtils.applyResolution(readVal, SettingResolution);

            // Set the value.
            SettingValue = readVal;
            return readVal;

        }
    }
}
