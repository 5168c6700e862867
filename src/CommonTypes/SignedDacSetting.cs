/*
 * Drives a DAC latch that holds negative values in two's complement with a configurable bit width.
 * ApplySetting clips and rounds the request, encodes a negative value as 2^bits minus its
 * magnitude, writes it, and records the signed value. ReadSetting reads the raw latch, decodes
 * codes at or above 2^(bits-1) back to negatives, then clips and rounds. The copy constructor
 * shares the same instrument reference.
 */
using System;
using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.Etms.MeasurementDrivers.Interfaces;


namespace Agilent.CalTest.Common.CommonTypes
{
    public class SignedDacSetting : Setting
    {
        protected ISourceAdjustment mInstrument;
        protected int mNumOfBits;

        public SignedDacSetting(ISourceAdjustment instrument, String settingName, double setting,
                                             double settingLowerLimit, double settingUpperLimit,
                                             double settingResolution, int numOfBits) :
            // Base Constructor
            base(settingName, setting, settingLowerLimit, settingUpperLimit, settingResolution)
        {
            mInstrument = instrument;
            mNumOfBits = numOfBits;
        }

        public SignedDacSetting(SignedDacSetting origSignedDacSetting) :
            base(origSignedDacSetting.SettingName, origSignedDacSetting.SettingValue, origSignedDacSetting.SettingLowerLimit, origSignedDacSetting.SettingUpperLimit, origSignedDacSetting.SettingResolution)
        {
            mInstrument = origSignedDacSetting.mInstrument;
            mNumOfBits = origSignedDacSetting.mNumOfBits;
        }

        /// <summary>
        /// Changing the width affects only later encodes and decodes, so it has to match the latch
        /// or negative values are misread.
        /// </summary>
        public virtual int NumberOfBits
        {
            get { return mNumOfBits; }
            set { mNumOfBits = value; }
        }

        public override void ApplySetting(double setting)
        {
            double settingVal = 0, temp = 0;
            settingVal = MiscUtils.clip(setting, SettingLowerLimit, SettingUpperLimit);
            settingVal = MiscUtils.applyResolution(settingVal, SettingResolution);

            // With 8 bits, -3 is written as 256 - 3 = 253; zero and positive values are written
            // unchanged.
            if(settingVal < 0)
                temp = Math.Pow(2,mNumOfBits) - Math.Abs(settingVal);
            else
                temp = settingVal;

            mInstrument.WriteLatch(SettingName, temp.ToString());
            // The read-back result is discarded, so SettingValue keeps the clipped and rounded
            // request.
            mInstrument.ReadLatch(SettingName);
            SettingValue = settingVal;
        }

        public override double ReadSetting()
        {
            double readVal = 0;
            double settingVal = 0;

            settingVal = mInstrument.ReadLatch(SettingName);
            // With 8 bits, a raw 253 is at or above 128 and decodes to 253 - 256 = -3, while 127
            // stays 127.
            if (settingVal >= Math.Pow(2, mNumOfBits - 1))
                readVal = settingVal - Math.Pow(2, mNumOfBits); //Two's Complement Destructuring
            else
                readVal = settingVal;
            readVal = MiscUtils.clip(readVal, SettingLowerLimit, SettingUpperLimit);
            readVal = MiscUtils.applyResolution(readVal, SettingResolution);

            SettingValue = readVal;
            return readVal;
        }
    }
}
