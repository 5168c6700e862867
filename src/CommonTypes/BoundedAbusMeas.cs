/*
 * Takes one averaged Abus reading through the instrument and logs an error when it falls outside
 * an open range, but the value is still stored and returned either way.
 */
using System;
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Agilent.Apa.MfgTools.MfgUtils;

namespace Agilent.CalTest.Common.CommonTypes
{
    public class BoundedAbusMeas : AbusMeas
    {
        double mMinAbusMeas;
        double mMaxAbusMeas;
        ISourceAdjustment mInstrument;

        public BoundedAbusMeas(ISourceAdjustment instrument, string measName, double meas, int measDelay_ms,int measPeriod_ms, int measNumAverages,double minIntAbusMeas,double maxIntAbusMeas) : base(instrument,measName,meas,measDelay_ms,measPeriod_ms,measNumAverages)
        {
            mMinAbusMeas = minIntAbusMeas;
            mMaxAbusMeas = maxIntAbusMeas;
            mInstrument = instrument;
        }
        public override double MakeMeas()
        {
            double tmp_dblValue = mInstrument.ReadAbus(MeasName, MeasNumAverages, MeasPeriodMsec, MeasDelay_ms);
            // Both bounds are exclusive: with min 0 and max 5, a reading of exactly 5.0 is logged
            // as out of bounds, and the message shows it rounded to two places.
            if (!(tmp_dblValue < mMaxAbusMeas && tmp_dblValue > mMinAbusMeas)) { LoggingUtils.logErrorMessage("BoundedAbusMeas", Math.Round(tmp_dblValue, 2).ToString() + "V indicates Abus measurement is out of bounds"); }
            MeasValue = tmp_dblValue;
            return tmp_dblValue;
        }
    }
}
