/*
 * Drives a sign-magnitude DAC split across two latches, one holding the absolute value and a
 * separate register holding a sign bit. ApplySetting limits the signed value and splits it, and
 * ReadSetting recombines the two latches and applies the same limits.
 */
using System;
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Agilent.Etms.MeasurementDrivers.SS.Interfaces;
using Agilent.Apa.MfgTools.MfgUtils;


namespace Agilent.CalTest.Common.CommonTypes
{
    public class SignMagnitudeDacSetting : Setting
    {
        ISourceAdjustment mInstrument;
        string mSignRegisterName;

        public SignMagnitudeDacSetting(ISourceAdjustment instrument,string settingName,string settingSignRegisterName,double setting,double settingLowerLimit,double settingUpperLimit,double settingResolution) : base(settingName,setting,settingLowerLimit,settingUpperLimit,settingResolution)
        {
            mSignRegisterName = settingSignRegisterName;
            mInstrument = instrument;
        }
        /// <summary>
        /// Copy constructor; the copy writes through the same instrument reference and sign
        /// register name.
        /// </summary>
        public SignMagnitudeDacSetting(SignMagnitudeDacSetting origDacSetting) : base(origDacSetting.SettingName,origDacSetting.SettingValue,origDacSetting.SettingLowerLimit,origDacSetting.SettingUpperLimit,origDacSetting.SettingResolution)
        {
            mInstrument = origDacSetting.mInstrument;
            mSignRegisterName = origDacSetting.mSignRegisterName;
        }
        public override void ApplySetting(double setting)
        {
            double tmp_dblValue = 0.0;

            tmp_dblValue = MiscUtils.clip(setting, SettingLowerLimit, SettingUpperLimit);
            tmp_dblValue = MiscUtils.applyResolution(tmp_dblValue, SettingResolution);
            // SettingValue is updated before either latch is written, so it already holds the new
            // value even if a write fails.
            SettingValue = tmp_dblValue;


            uint tmp_uiSign = 0;

            if (tmp_dblValue < 0)
            {
                tmp_uiSign = 0x01;
            }

            // The magnitude goes to SettingName and the sign bit to the sign register, so -12
            // writes 12 and then 1, while 12 writes 12 and then 0.
            mInstrument.WriteLatch(SettingName, Math.Abs(tmp_dblValue).ToString());
            mInstrument.WriteLatch(mSignRegisterName,tmp_uiSign.ToString());
        }
        public override double ReadSetting()
        {
            double tmp_dblValue = 0.0;

            tmp_dblValue = mInstrument.ReadLatch(SettingName);
            // Any sign value other than 1 leaves the magnitude positive, and Convert.ToUInt16
            // throws if the latch reads negative or above 65535.
            uint tmp_uiSign = Convert.ToUInt16(mInstrument.ReadLatch(mSignRegisterName.ToString()));

            // The sign is applied before the signed value is clipped, as ApplySetting clips it.
            if (tmp_uiSign == 1) tmp_dblValue = -1.0 * tmp_dblValue;

            tmp_dblValue = MiscUtils.clip(tmp_dblValue, SettingLowerLimit, SettingUpperLimit);
            tmp_dblValue = MiscUtils.applyResolution(tmp_dblValue, SettingResolution);

            SettingValue = tmp_dblValue;
            return tmp_dblValue;
        }
    }
}
