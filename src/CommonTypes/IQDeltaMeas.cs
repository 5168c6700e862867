/*
 * Produces a measurement by passing an instrument, an inner measurement object, a min/max limit
 * pair and a scale factor to a replaceable delta delegate, and stores the delegate's return as the
 * value. MakeMeas reads the delegate, the limits and the scale factor on each call, so changes
 * made through the properties take effect on the next measurement.
 */
using System;
using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.Etms.MeasurementDrivers.Interfaces;

namespace Agilent.CalTest.Common.CommonTypes
{
    public class IQDeltaMeas : Meas
    {
        private ISourceAdjustment mInstrument;
        private Meas mMeasObj;
        private DeltaMeasDelegate mDeltaMeasType;
        private double mMeasMinLimit;
        public double MeasMinLimit
        {
            get { return mMeasMinLimit; }
            set { mMeasMinLimit = value; }
        }
        private double mMeasMaxLimit;
        public double MeasMaxLimit
        {
            get { return mMeasMaxLimit; }
            set { mMeasMaxLimit = value; }
        }
        private double mScaleFactor;
        public double ScaleFactor
        {
            get { return mScaleFactor; }
            set { mScaleFactor = value; }
        }

        public DeltaMeasDelegate DeltaMeasTypeDelegate
        {
            get { return mDeltaMeasType; }
            set { mDeltaMeasType = value; }
        }

        /// <summary>
        /// measObj must not be null, because its average count is read here once. The base keeps
        /// that count as passed, and the delay is fixed at 0.
        /// </summary>
        public IQDeltaMeas(ISourceAdjustment Instrument, String measName, Meas measObj, DeltaMeasDelegate deltaMeasType, double meas, double measMinLimit, double measMaxLimit, double scaleFactor) :
            base(measName, meas, 0, measObj.MeasNumAverages)
        {
            mInstrument = Instrument;
            mMeasObj = measObj;
            mDeltaMeasType = deltaMeasType;
            mMeasMinLimit = measMinLimit;
            mMeasMaxLimit = measMaxLimit;
            mScaleFactor = scaleFactor;
        } 

        public override double MakeMeas()
        {
            double returnValue = mDeltaMeasType(mInstrument,mMeasObj,mMeasMinLimit,mMeasMaxLimit,mScaleFactor);
            MeasValue = returnValue;
            return returnValue;
        }

    }
}
