using System;
using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.Etms.MeasurementDrivers.Interfaces;
namespace Agilent.CalTest.Common.CommonTypes
{
    /// <summary>
    /// A signed setting stored as a magnitude latch plus a separate polarity latch, where 1 means
    /// negative.
    /// </summary>
    public class Dac_Setting_Polarity : Setting
    {
        protected ISourceAdjustment mInstrument;
        protected String mPolaritySettingName;

        public Dac_Setting_Polarity(ISourceAdjustment instrument, String settingName, String polaritySettingName, double setting,
                                             double settingLowerLimit, double settingUpperLimit,
                                             double settingResolution) :
            // Base Constructor
            base(settingName, setting, settingLowerLimit, settingUpperLimit, settingResolution)
        {
            mInstrument = instrument;
            mPolaritySettingName = polaritySettingName;
        }

        public Dac_Setting_Polarity(Dac_Setting_Polarity origDacSetting) :
            base(origDacSetting.SettingName, origDacSetting.SettingValue, origDacSetting.SettingLowerLimit, origDacSetting.SettingUpperLimit, origDacSetting.SettingResolution)
        {
            mPolaritySettingName = origDacSetting.mPolaritySettingName;
            mInstrument = origDacSetting.mInstrument;
        }
        public override void ApplySetting(double setting)
        {
            // Set the latch and set the value to the latch read-back

            // Set 1 or 0 ...
            double polaritySetting =0;
            // The sign is taken from the raw input before clipping; for example -5 writes polarity
            // 1 and then magnitude 5.
            if(setting < 0)
            {
                polaritySetting = 1;
            }
            else
            {
                polaritySetting = 0;
            }
            // The polarity latch is written before the magnitude is clipped, so it follows the
            // sign of the requested value.
            mInstrument.WriteLatch(mPolaritySettingName,polaritySetting);
            setting = Math.Abs(setting);

            // Clip to limits.
            double settingVal = 0;
            // Clipping acts on the magnitude, so the limits are compared with |setting|.
            settingVal = MiscUtils.clip(setting, SettingLowerLimit, SettingUpperLimit);

            // Apply resolution if it is needed.
            settingVal = MiscUtils.applyResolution(settingVal, SettingResolution);

            // Write latch value to latch.
            mInstrument.WriteLatch(SettingName, settingVal.ToString());

            // Read back the latch.
            mInstrument.ReadLatch(SettingName);

            // Set the value, with the sign the polarity latch was given.
            SettingValue = polaritySetting == 1 ? -settingVal : settingVal;
        }
        /// <summary>
        /// Polarity exactly 1.0 negates the magnitude; any other value leaves it positive.
        /// </summary>
        public override double ReadSetting()
        {
            double readVal = 0;
            double polarityVal = 0;
            // Read the setting and its polarity
            readVal = mInstrument.ReadLatch(SettingName);
            polarityVal = mInstrument.ReadLatch(mPolaritySettingName);

            // Apply polarity
            if(polarityVal == 1.0)
            {
                readVal = readVal * -1;
            }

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
