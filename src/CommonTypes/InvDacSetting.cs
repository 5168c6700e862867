/*
 * Wraps a latch that stores the bitwise complement of its setting. Writes complement the logical
 * value before it goes to the latch, and reads complement it back, while SettingValue holds the
 * logical value. ApplyInvSetting and InvSettingValue work on the latch-side value directly.
 */
using System;
using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.Etms.MeasurementDrivers.Interfaces;
using System.Globalization;


namespace Agilent.CalTest.Common.CommonTypes
{
    public class InvDacSetting : DacSetting
    {
        public InvDacSetting(ISourceAdjustment instrument, string settingName, double setting, double settingLowerLimit, double settingUpperLimit, double settingResolution) : base(instrument,settingName,setting,settingLowerLimit,settingUpperLimit,settingResolution)
        {
            // The constructor argument is stored inverted, unlike ApplySetting, which stores the
            // logical value.
            SettingValue = Invert(setting);
           
        }
        /// <summary>
        /// Rounds to an unsigned integer, complements every bit and masks with the upper limit, so
        /// with an upper limit of 255, 10 becomes 245 and 245 becomes 10. Convert.ToUInt32 throws
        /// OverflowException for negative values, so the value reaching here must not be below
        /// zero.
        /// </summary>
        private double Invert(double setting)
        {
            uint tmp_uiSetting = Convert.ToUInt32(setting);
            tmp_uiSetting = ~tmp_uiSetting & Convert.ToUInt32(SettingUpperLimit);
            return Convert.ToDouble(tmp_uiSetting,CultureInfo.InvariantCulture);
        }

        #region INewSetting Members

        /// <summary>
        /// The latch holds the inverted value; its logical value is stored in SettingValue and
        /// returned.
        /// </summary>
        public override double ReadSetting()
        {
            double tmp_dblValue = 0.0;

            tmp_dblValue = mInstrument.ReadLatch(SettingName);
            tmp_dblValue = MiscUtils.clip(tmp_dblValue, SettingLowerLimit, SettingUpperLimit);
            tmp_dblValue = MiscUtils.applyResolution(tmp_dblValue, SettingResolution);
            SettingValue = Invert(tmp_dblValue);

            return SettingValue;
        }

        public override void ApplySetting(double setting)
        {
            double tmp_dblValue = 0.0;

            tmp_dblValue = MiscUtils.clip(setting, SettingLowerLimit, SettingUpperLimit);
            tmp_dblValue = MiscUtils.applyResolution(tmp_dblValue, SettingResolution);
            // The latch receives the complement, while SettingValue keeps the clipped, resolved
            // logical value.
            mInstrument.WriteLatch(SettingName, Invert(tmp_dblValue).ToString());
            SettingValue = tmp_dblValue;

        }
        #endregion

        #region INewSetting Members


        public override double SettingValue
        {
            get
            {
                return base.SettingValue;
            }
            set
            {
                base.SettingValue = value;
            }
        }

        #endregion


        public double InvSettingValue
        {
            get
            {
                return Invert(base.SettingValue);
            }
            set
            {
                base.SettingValue = Invert(value);
            }
        }
        /// <summary>
        /// Takes the value as the latch should hold it: it is written unchanged, and its complement
        /// becomes SettingValue.
        /// </summary>
        public void ApplyInvSetting(double setting)
        {
            double tmp_dblValue = 0.0;

            tmp_dblValue = MiscUtils.clip(setting, SettingLowerLimit, SettingUpperLimit);
            tmp_dblValue = MiscUtils.applyResolution(tmp_dblValue, SettingResolution);
            mInstrument.WriteLatch(SettingName, tmp_dblValue.ToString());
            SettingValue = Invert(tmp_dblValue);
        }

    }
}
