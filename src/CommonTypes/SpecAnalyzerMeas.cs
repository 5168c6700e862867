/*
 * Measures spectrum analyzer readings, as a measurement object that takes a sweep and reads a
 * marker. The constructor sets the marker function and type on the analyzer, along with the sweep
 * point count for "Band". MakeMeas reads the marker according to the type the analyzer reports.
 * MakeSettledMeas repeats MakeMeas until two consecutive readings agree within a tolerance.
 */
namespace Agilent.CalTest.Common.CommonTypes
{
	using System;
	using Agilent.Apa.MfgTools.MfgUtils;
	using Agilent.Etms.MeasurementDrivers.Interfaces;
	
	/*! \brief SpecAnalyzerMeas measures the output of a spectrum analyzer 
	*/
	public class SpecAnalyzerMeas : Meas
	{		
		
		//! reference to the spectrum analyzer
		ISpectrumAnalyzer mSa;
		//! perform a peak serach
		bool mDoPeakSearch;
		#region METHODS
		public SpecAnalyzerMeas(
			ISpectrumAnalyzer sa,
			string measName,
			double meas, int measDelay_mS, 
			int measNumAverages, 
			bool doPeakSearch, 
			string markerFunction,
			string markerType): base(measName, meas, measDelay_mS, measNumAverages)
		{			
			mSa = sa;				
			//configure the analyzer for the appropriate measurement type
			//used to prevent ext mixer band measurements nearly to top of 
			//internal analyzer range
			if (markerFunction == "Band")
				mSa.SweepNumPoints = 8192;

			mSa.MarkerFunction = markerFunction;
			mSa.MarkerType = markerType;

            sa.MarkerFunction = markerFunction;
            sa.MarkerType = markerType;



			mDoPeakSearch = doPeakSearch;
		}

		//makes measurements until two consecutive measurements are within tol
		public double MakeSettledMeas(double tol, double delay_ms)
		{
			return MakeSettledMeas(tol, delay_ms, false);
		}

		/// <summary>
		/// Takes two readings delay_ms apart, then up to 15 more, stopping once two consecutive
		/// readings differ by at most tol. Example with tol 0.1: readings -10.0 and -10.3 differ by
		/// 0.3, so a third reading of -10.35 is taken, and -10.35 is returned because it is within
		/// 0.05. If the readings never settle, an error is logged and the last reading is still
		/// returned.
		/// </summary>
		public double MakeSettledMeas(double tol, double delay_ms, bool print)
		{
			int i = 0;
			double tempMeas;
			double meas;
			string str;

            string fname = "SpecAnalyzerMeas::makeSettledMeas";

			tempMeas = MakeMeas();
			MiscUtils.sleep((int)delay_ms);
			meas = MakeMeas();

			if (print)
			{
				str = string.Format("{0}{1}\t{2}{3}\n","First SA Reading: ", tempMeas,"Second SA Reading: ",meas);
				LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.DETAILED, str);

			}

			while ((Math.Abs(meas - tempMeas) > tol) && (i < 15))
			{
				i++;
				tempMeas = meas;
				MiscUtils.sleep((int)delay_ms);
				meas = MakeMeas();

				if (print)
				{
					str = string.Format( "{0}{1}{2}{3}\n"," SA Loop ", i, " Reading is: ", meas);
					LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.DETAILED, str);
				}
			}

			if (Math.Abs(meas - tempMeas) > tol)
			{
				string errm = string.Format("{0}\n","Error: Unsettled Spectrum Analyzer reading");
				LoggingUtils.logErrorMessage(fname, errm);
			}

			return meas;
		}
		//implementation of the meas abstract base class
		public override double MakeMeas()
		{
			// 9.9E99 is returned without updating MeasValue when the analyzer reports an
			// unrecognized marker type.
			double meas = 9.9E99;
			string fname = "SpecAnalyzerMeas::makeMeas";

			mSa.TakeSweep();
			mSa.OperationComplete();
			if (mDoPeakSearch)
				mSa.MarkerToPeak();
			mSa.OperationComplete();
			switch (mSa.MarkerType)
			{
				case "Normal":
					meas = mSa.MarkerRead();
					break;
				case "FrequencyCount":
					MiscUtils.sleep(this.MeasDelay_ms);
					mSa.TakeSweep();
					if (mDoPeakSearch)
						mSa.MarkerToPeak();
					meas = mSa.MarkerRead();
					// For FrequencyCount, a reading above 1E9 triggers another sweep, and the
					// result is taken from the marker's X-axis value instead.
					if (meas > 1E9)
					{
						mSa.TakeSweep();
						MiscUtils.sleep(this.MeasDelay_ms);
						meas = mSa.MarkerReadXAxis();
					}
					break;
				default:
					LoggingUtils.logErrorMessage(fname, "Spectrum Analyzer marker type could not be set: Invalid setting value.");
					return (meas);
			}

			MeasValue = meas;
			return meas;
		}
		#endregion
	}
}
