/*
 * Measures the difference between two Abus channels. MakeMeas reads the channel named by MeasName,
 * waits MeasDelay_ms, reads the second channel, and stores the first minus the second as
 * MeasValue. The sampling period is kept here as a double and exposed through the virtual
 * MeasPeriodMsec, which both reads use.
 */
using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.Etms.MeasurementDrivers.Interfaces;

namespace Agilent.CalTest.Common.CommonTypes
{
    public class DifferenceAbusMeas : Meas
    {
        ISourceAdjustment mInstrument;

        double mMeasPeriod_ms;
        string mMeasAbusDiffName;

        public DifferenceAbusMeas(ISourceAdjustment instrument, string measAbusName,string measAbusDiffName, double meas,int measDelay_ms, double measPeriod_ms, int measNumAverages) : base(measAbusName, meas, measDelay_ms, measNumAverages)
        {
            mInstrument = instrument;
            mMeasPeriod_ms = measPeriod_ms;
            mMeasAbusDiffName = measAbusDiffName;
        }
        /// <summary>
        /// Copy constructor; the copy shares the same instrument reference rather than getting a
        /// new one.
        /// </summary>
        public DifferenceAbusMeas(DifferenceAbusMeas origAbusMeas) : base(origAbusMeas.MeasName, origAbusMeas.MeasValue, origAbusMeas.MeasDelay_ms,origAbusMeas.MeasNumAverages)
        {
            mInstrument = origAbusMeas.mInstrument;
            mMeasPeriod_ms = origAbusMeas.mMeasPeriod_ms;
            mMeasAbusDiffName = origAbusMeas.mMeasAbusDiffName;
        }

        /// <summary>
        /// No setup step is performed, and the call always reports false.
        /// </summary>
        public override bool SetupMeas()
        {
            return false;
        }
        public override double MakeMeas()
        {
            double tmp_dblValue;
            
            double tmp_dblAbusValue =
                mInstrument.ReadAbus(MeasName, MeasNumAverages, MeasPeriodMsec, MeasDelay_ms);
            MiscUtils.sleep(MeasDelay_ms);
            double tmp_dblAbusDiffValue =
                mInstrument.ReadAbus(mMeasAbusDiffName, MeasNumAverages, MeasPeriodMsec, MeasDelay_ms);

            // Example: 2.5 on the named channel and 1.0 on the difference channel give 1.5;
            // swapping the two names flips the sign.
            tmp_dblValue = tmp_dblAbusValue-tmp_dblAbusDiffValue;

            MeasValue = tmp_dblValue;

            return tmp_dblValue;
        }
        public virtual void CalAbus()
        {
            /*We'll need to overwrite this in the case where we will cal them one by one*/
        }
        public virtual void ZeroAbus()
        {

        }
        public virtual double MeasPeriodMsec
        {
            get
            {
                return mMeasPeriod_ms;
            }
            set
            {
                mMeasPeriod_ms = value;
            }
        }
    }
}
