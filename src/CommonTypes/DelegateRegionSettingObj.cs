using System;
using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.Etms.MeasurementDrivers.Interfaces;


namespace Agilent.CalTest.Common.CommonTypes
{
    /// <summary>
    /// A setting at one index of a named region, read and written through supplied delegates
    /// instead of an instrument.
    /// </summary>
    public class DelegateRegionSettingObj : Setting
    {
        private RegionSettingWriteDelegate mRegionSettingWriteDelegate;
        private RegionSettingReadDelegate mRegionSettingReadDelegate;
        /// <summary>
        /// Passed unchanged to both delegates on every read and write.
        /// </summary>
        private int mRegionIndex;

        public DelegateRegionSettingObj(RegionSettingWriteDelegate dWrite, RegionSettingReadDelegate dRead, String settingName, int settingIndex,
                                             double setting,
                                             double settingLowerLimit, double settingUpperLimit,
                                             double settingResolution) :
            // Base Constructor
            base(settingName, setting, settingLowerLimit, settingUpperLimit, settingResolution)
        {
            mRegionIndex = settingIndex;
            mRegionSettingWriteDelegate = dWrite;
            mRegionSettingReadDelegate = dRead;
        }

        /// <summary>
        /// The delegate receives the clipped and rounded value, and SettingValue records that value
        /// rather than the read-back result.
        /// </summary>
        public override void ApplySetting(double setting)
        {
            // Set the latch and set the value to the latch read-back
            
            // Clip to limits.
            double settingVal = 0;
            settingVal = MiscUtils.clip(setting, SettingLowerLimit, SettingUpperLimit);

            // Apply resolution if it is needed.
            settingVal = MiscUtils.applyResolution(settingVal, SettingResolution);

            // Write latch.
            mRegionSettingWriteDelegate(SettingName, mRegionIndex, settingVal);
            
            // Read back the latch.
            mRegionSettingReadDelegate(SettingName, mRegionIndex);

            // Set the value.
            SettingValue = settingVal;
        }
        public override double ReadSetting()
        {
            double readVal = 0;

            // Read the setting
            readVal = mRegionSettingReadDelegate(SettingName, mRegionIndex);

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
