/*
 * Wraps a measurement object, a setting object and three setting values (low, mid and high) so
 * that taking this measurement hands all five to a caller-supplied delegate. The delegate's return
 * value becomes the stored measurement value. The setting values can be changed through their
 * properties between calls.
 */
using System;
using Agilent.Apa.MfgTools.MfgUtils;

namespace Agilent.CalTest.Common.CommonTypes
{
    public class AlcModLinDeltaMeas : Meas
    {
        private Meas mMeasObj;
        private Setting mSettingObj;
        private AlcModLinDeltaMeasDelegate mModLinMeasDelegate;
        private double mSettingLo;
        public double SettingLo
        {
            get { return mSettingLo;}
            set {mSettingLo = value;}
        }
        private double mSettingMid;
        public double SettingMid
        {
            get { return mSettingMid; }
            set { mSettingMid = value; }
        }
        private double mSettingHi;
        public double SettingHi
        {
            get { return mSettingHi;}
            set {mSettingHi = value;}
        }

        /// <summary>
        /// The base is given a delay of 0 and one average, so any timing or repetition of the
        /// wrapped measurement happens inside the delegate.
        /// </summary>
        public AlcModLinDeltaMeas(Meas measObj, String measName, AlcModLinDeltaMeasDelegate alcModLinDelegate, double meas, Setting settingObj, double settingLo, double settingMid, double settingHi)
            : base(measName, meas, 0, 1)
        {
            mMeasObj = measObj;
            mSettingObj = settingObj;
            mModLinMeasDelegate = alcModLinDelegate;
            mSettingLo = settingLo;
            mSettingHi = settingHi;
            mSettingMid = settingMid;
        }
 
        public override double MakeMeas()
        {
            double returnValue = mModLinMeasDelegate(mMeasObj, mSettingObj, mSettingLo,mSettingMid,mSettingHi);
            MeasValue = returnValue;
            return returnValue;
        }
    }
}
