/*
 * A measurement whose value comes entirely from an injected delegate, which receives the name, the
 * average count, the period and the delay. Unlike the latch measurement, nothing sleeps or
 * averages here, so the delegate controls all timing.
 */
using System;
using Agilent.TMFramework.ComponentModel;
using Agilent.Apa.MfgTools.MfgUtils;

namespace Agilent.CalTest.Common.CommonTypes
{
    public class DelegateAbusMeasObj : Meas
    {
        private AbusMeasDelegate mDelegate;
        /// <summary>
        /// The period in milliseconds is kept only in this class, while the base stores the delay
        /// and the averages.
        /// </summary>
        private int mMeasPeriod_ms;

        public DelegateAbusMeasObj(AbusMeasDelegate d, String measName, double meas,
                                                 int measDelay_ms, int measPeriod_ms, int measNumAverages)
            : base(measName, meas, measDelay_ms, measNumAverages)
        {
            // base constructor already called.
            mDelegate = d;
            mMeasPeriod_ms = measPeriod_ms;
        }

        public virtual int MeasPeriod_ms
        {
            get { return mMeasPeriod_ms; }
            set { mMeasPeriod_ms = value; }
        }
        public override double MakeMeas()
        {
            double measValue = mDelegate(MeasName, MeasNumAverages, MeasPeriod_ms, MeasDelay_ms);
            MeasValue = measValue;
            return measValue;
        }
    }
}
