/*
 * Wraps an ABUS reading taken through an ISourceAdjustment instrument as a Meas. MakeMeas hands
 * the name, averaging count, period and delay to ReadAbus and keeps the result in MeasValue, while
 * SetupMeas reports false and the calibration and zeroing hooks do nothing.
 */
using System;

// Gondor
using Agilent.Apa.MfgTools.MfgUtils;

// TM Services
using Agilent.CalTest.ModuleCommon;

// ESD
using Agilent.Etms.MeasurementDrivers.Interfaces;

namespace Agilent.CalTest.Common.CommonTypes
{
    //********************************************
    //*	CLASS AbusMeas
	//********************************************
	public class AbusMeas : Meas
	{
        private ISourceAdjustment mInstrument;
        private int mMeasPeriod_ms;

        public AbusMeas(
            ISourceAdjustment instrument,
            string measName,
            double meas,
            int measDelay_ms,
            int measPeriod_ms,
            int measNumAverages)
            : base(measName, meas, measDelay_ms, measNumAverages)
		{
            mInstrument = instrument;
            mMeasPeriod_ms = measPeriod_ms;
		}

        /// <summary>
        /// The copy shares the original's instrument reference and period, so both objects read
        /// through the same instrument.
        /// </summary>
        public AbusMeas(AbusMeas origAbusMeas)
            : base(origAbusMeas.MeasName, origAbusMeas.MeasValue, origAbusMeas.MeasDelay_ms, origAbusMeas.MeasNumAverages)
		{
            mInstrument = origAbusMeas.mInstrument;
            mMeasPeriod_ms = origAbusMeas.mMeasPeriod_ms;
		}

		//*********************************************************************
		public override Boolean SetupMeas()
		{
			return false;
		}

		//*********************************************************************
		public override double MakeMeas()
		{
            double measValue;
            // The period comes from the virtual MeasPeriodMsec property rather than the field, so
            // a subclass that overrides the property changes what is read.
            measValue = mInstrument.ReadAbus(
                MeasName, MeasNumAverages, MeasPeriodMsec, MeasDelay_ms);
            MeasValue = measValue;
            return measValue;
		}

		//*********************************************************************
		public virtual void calAbus(int numAverages, int period)
		{
		}

		public virtual void zeroAbus()
		{
		}

        public virtual int MeasPeriodMsec { get { return mMeasPeriod_ms; } set { mMeasPeriod_ms = value; } }
	};	// ABUS class	
}
