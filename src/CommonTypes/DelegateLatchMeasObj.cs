using System;
using System.Threading;
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Agilent.Apa.MfgTools.MfgUtils;

namespace Agilent.CalTest.Common.CommonTypes
{
    /// <summary>
    /// This class is a specialized measurement object. The delegate is defined by the
    /// mDelegate member of this class. Delegates can be dynamically defined to connect
    /// this object to virtually any measurement driver in calibration.
    /// </summary>
    public class DelegateLatchMeasObj : Meas
    {
        /// <summary>
        /// Called once per average with the measurement name; returns one reading.
        /// </summary>
        private LatchMeasDelegate mDelegate;

        public DelegateLatchMeasObj(LatchMeasDelegate d, String measName, double meas,
                                                 int measDelay_ms, int measNumAverages) : 
            base(measName, meas, measDelay_ms, measNumAverages)
        {
            // base constructor already called.
            mDelegate = d;
        }

        /// <summary>
        /// Waits MeasDelay_ms once, then averages MeasNumAverages back-to-back readings with no
        /// spacing between them.
        /// </summary>
        public override double MakeMeas()
        {
            // Make Measurement, store it in measValue, and return it.

            Thread.Sleep(MeasDelay_ms);
            
            // NOTE: The latch measurements are NOT suitable for measNumAverages
            // because there is no known timebase - again they are ONLY to be
            // used for DC level measurements. Thus the measDelay_ms parameter
            // is the only way to synchronize the reading with an actual meas
            // event.

            double measValue = 0;
            for (int loop = 0; loop < MeasNumAverages; loop++)
            {
                measValue += mDelegate(MeasName);
            }
            // With MeasNumAverages of 0 the loop does not run and this computes 0/0, which is NaN
            // for doubles rather than an exception.
            MeasValue = measValue / MeasNumAverages; 
            return MeasValue;
        }
    }
}
