/*
 * Lets a setting be driven through caller-supplied write and read functions instead of a fixed
 * instrument. The base class's limits and resolution are applied on both the write and the read
 * path, and the delegate types are declared alongside it.
 */
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Agilent.Apa.MfgTools.MfgUtils;

namespace Agilent.CalTest.Common.CommonTypes
{
    public delegate void DacSettingWriteDelegate(string dacName, double value);
    public delegate double DacSettingReadDelegate(string dacName);

    public class DelegateDacSettingObj : Setting
    {
        DacSettingWriteDelegate mDacSettingWriteDelegate;
        DacSettingReadDelegate mDacSettingReadDelegate;

        public DelegateDacSettingObj(DacSettingWriteDelegate dWrite, DacSettingReadDelegate dRead, string settingName, double setting, double settingLowerLimit, double settingUpperLimit, double settingResolution)
            : base(settingName, setting, settingLowerLimit, settingUpperLimit, settingResolution)
        {
            mDacSettingWriteDelegate = dWrite;
            mDacSettingReadDelegate = dRead;
        }

        #region INewSetting Members

        public override void ApplySetting(double setting)
        {

            double tmp_dblValue = 0.0;

            // Clipping happens before applyResolution, the same order ReadSetting uses.
            tmp_dblValue = MiscUtils.clip(setting, SettingLowerLimit, SettingUpperLimit);
            tmp_dblValue = MiscUtils.applyResolution(tmp_dblValue, SettingResolution);

            mDacSettingWriteDelegate(SettingName,tmp_dblValue);
            // The read delegate runs right after the write, but its result is discarded, so
            // SettingValue records the value that was sent, not what was read back.
            mDacSettingReadDelegate(SettingName);

            SettingValue = tmp_dblValue;
        }

        public override double ReadSetting()
        {
            double tmp_dblValue;

            // A read-back is normalized with the same clip and resolution steps as a write before
            // it becomes SettingValue.
            tmp_dblValue = mDacSettingReadDelegate(SettingName);
            tmp_dblValue = MiscUtils.clip(tmp_dblValue, SettingLowerLimit, SettingUpperLimit);
            tmp_dblValue = MiscUtils.applyResolution(tmp_dblValue, SettingResolution);
            SettingValue = tmp_dblValue;
            return tmp_dblValue;
        }
        #endregion
    }


}
