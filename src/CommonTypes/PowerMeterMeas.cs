/*
 * Reads power from an IPowerSensor and returns it only after successive readings agree. MakeMeas
 * takes a first MeasPower reading, picks a range crossover value from the sensor's model number,
 * and may switch the sensor range around it. It then polls ReadPower until two readings differ by
 * no more than the settling tolerance, and throws if they never do. The frequency overloads set
 * the sensor frequency first, and the offset overload subtracts a correction from the result.
 */
using System;

// TM Developer
using Agilent.TMDeveloper.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Utility;

// Gondor
using Agilent.Apa.MfgTools.MfgUtils;

// TM Services
using Agilent.CalTest.ModuleCommon;

// ESD
using Agilent.Etms.MeasurementDrivers.Interfaces;

namespace Agilent.CalTest.Common.CommonTypes
{
    public class PowerMeterMeas : Meas
    {

        private IPowerSensor mInstrument;
        /// <summary>
        /// Only acted on for the listed models; an unlisted model clears it inside MakeMeas, and it
        /// stays cleared for later calls unless set again.
        /// </summary>
        public bool ForceRangeChange { get { return mForceRangeChange; } set { mForceRangeChange = value; } }
        private Boolean mForceRangeChange = false;
        /// <summary>
        /// Overwritten from the model number on every MakeMeas call, so the initial 50 matters only
        /// before the first call.
        /// </summary>
        private double mPowerSensorCrossRange = 50;

        private double mSettlingTolerance_dB;
        private int mSettlingDelay_mS;

        public double SettlingTolerance_dB { get { return mSettlingTolerance_dB; } set { mSettlingTolerance_dB = value; } }
        public int SettlingDelay_mS { get { return mSettlingDelay_mS; } set { mSettlingDelay_mS = value; } }


        /// <summary>
        /// Averaging count is passed to the base as 0, and settling defaults to readings within
        /// 0.01 of each other taken 100 ms apart.
        /// </summary>
        public PowerMeterMeas(IPowerSensor powerMeter, string measName, double meas, Boolean forceRangeChange, int measDelayMsec)
            : base(measName, meas, measDelayMsec, 0)            
        {
            mInstrument = powerMeter;
            mForceRangeChange = forceRangeChange;
            //param: settling, absolute
            mSettlingTolerance_dB = 0.01;
            mSettlingDelay_mS = 100;
        }

        public PowerMeterMeas()
            : base("", 0, 0, 0)            
        {

        }

        public override double MakeMeas()
        {
            double measValue, previousReading; 
            int timeOut = 0;

            //measure
            measValue = mInstrument.MeasPower();

            // The exact match is tested before the Contains checks, so "E9304A,H19" gets 0 rather
            // than the -10 that any other E9304 or E9300A string gets.
            if (mInstrument.ModelNumber == "E9304A,H19")
            {
                mPowerSensorCrossRange = 0;
            }
            else if ((mInstrument.ModelNumber.Contains("E9304")) || (mInstrument.ModelNumber.Contains("E9300A")))
            {
                mPowerSensorCrossRange = -10;
            }
            else if ((mInstrument.ModelNumber == "E4412A") || (mInstrument.ModelNumber == "E4413A"))
            {
                mPowerSensorCrossRange = -14;
            }
            else if ((mInstrument.ModelNumber == "N8481H") || (mInstrument.ModelNumber == "N8482H"))
            {
                mPowerSensorCrossRange = 17;
            }
            else if ((mInstrument.ModelNumber == "N8481B") || (mInstrument.ModelNumber == "N8482B"))
            {
                mPowerSensorCrossRange = 29;
            }
            else if ((mInstrument.ModelNumber == "N8481A") || (mInstrument.ModelNumber == "N8482A"))
            {
                mPowerSensorCrossRange = -1;
            }
            else if ((mInstrument.ModelNumber == "N8485A") || (mInstrument.ModelNumber == "N8487A") || (mInstrument.ModelNumber == "N8488A"))
            {
                mPowerSensorCrossRange = -1;
            }
            else if ((mInstrument.ModelNumber == "N8486AQ") || (mInstrument.ModelNumber == "N8486AR"))
            {
                mPowerSensorCrossRange = -1;
            }
            else if ((mInstrument.ModelNumber == "U2000A") || (mInstrument.ModelNumber == "U2001A") || (mInstrument.ModelNumber == "U2002A") || (mInstrument.ModelNumber == "U2004A"))
            {
                mPowerSensorCrossRange = -7;
            }
            else if ((mInstrument.ModelNumber == "U2000H") || (mInstrument.ModelNumber == "U2001H") || (mInstrument.ModelNumber == "U2002H"))
            {
                mPowerSensorCrossRange = 3;
            }
            else
            {
                mPowerSensorCrossRange = 50;
                mForceRangeChange = false;
            }

            try
            {
                string newRange;
                // Sensor gain range switching
                if (mForceRangeChange)
                {
                    // The first reading must exceed the crossover by more than 0.5: with a U2000A
                    // (crossover -7), a reading of -6.2 selects High, while -6.6 selects Low.
                    if (measValue > (mPowerSensorCrossRange + 0.5))
                    {
                        newRange = "High";
                    }
                    else
                    {
                        newRange = "Low";
                    }

                    // The range is written only when it changes, and a change to High waits 10 s
                    // before settling starts.
                    if (newRange != mInstrument.SensorRange)
                    {
                        if (newRange == "High")
                        {
                            mInstrument.SensorRange = newRange;
                            MiscUtils.sleep(10000);
                        }
                        else
                            mInstrument.SensorRange = newRange;
                    }
                }
                // Each pass compares a fresh ReadPower with the reading before it, the first pass
                // comparing against the MeasPower value. The loop ends when they agree within
                // tolerance or after 20 passes, and passes beyond 15 wait an extra 500 ms.
                do
                {
                    timeOut++;
                    if (timeOut > 15)   // extended timeout time if settling fails
                        MiscUtils.sleep(500);

                    previousReading = measValue;
                    MiscUtils.sleep(mSettlingDelay_mS);
                    measValue = mInstrument.ReadPower();

                    // An overranged reading forces another pass: previousReading becomes 100 times
                    // the pass count, so at pass 3 a reading of 120 is compared with 300, differs
                    // by 180, and the loop repeats after a 5 s wait.
                    if (measValue > 100)
                    {
                        LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Always, "Power meter overranged ... retying");
                        previousReading = 100 * timeOut;
                        MiscUtils.sleep(5000);
                    }

                } while (((Math.Abs(measValue - previousReading) > mSettlingTolerance_dB) && (timeOut < 20)));


                // Throws when the last two readings still differ by more than the tolerance.
                if (Math.Abs(measValue - previousReading) > mSettlingTolerance_dB)
                {
                    throw new Exception("Power Meter Unsettled in PowerMeterMeas.MakeMeas()");
                }           

            }
            catch (Exception ex)
            {
                LoggingUtils.logErrorMessage("PowerMeterMeas.MakeMeas", ex.Message);
                throw ex;
            }

			// MeasValue keeps the raw settled reading even when the offset overload is used.
			MeasValue = measValue;

            return measValue;
        }

        public double MakeMeas(double frequency_MHz)
        {
            mInstrument.Frequency_MHz = frequency_MHz;

            return MakeMeas();
        }

        public double MakeMeas(double frequency_MHz, double offset_dBm)
        {

            // For example, a settled reading of 10.3 with offset_dBm 0.3 returns 10.0.
            return (MakeMeas(frequency_MHz) - offset_dBm);
        }
    }   // PowerMeterMeas class    
}
