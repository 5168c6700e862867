/*
 * Holds one condition's measured datum with its lower and upper limits, plus four flags that steer
 * the test flow. The name, datum and limits are fixed at construction. ReadyForPrompt and the
 * repeat and abort flags are writable, so PauseService.Check can read and reset them and record
 * the operator's choice.
 */
using System;

namespace Agilent.CalTest.Common.CommonTypes
{
    /// <summary>
    /// class for condition results
    /// </summary>
    public class ConditionResult
    {
        private String mConditionName;
        private double mDatum;
        private double mLower;
        private double mUpper;
        private bool mReadyForPrompt;
        /// <summary>
        /// The three outcome flags start false, and only ReadyForPrompt is supplied by the caller.
        /// </summary>
        private bool mRepeatCondition = false;
        private bool mRepeatTest = false;
        private bool mAbortFlag = false;

        /// <summary>
        /// PauseService counts Datum as a pass when it lies in [Lower, Upper], with both ends
        /// included; for example, a Datum of 5 with limits 0 and 5 passes.
        /// </summary>
        public ConditionResult(String conditionName, double datum, double lower, double upper, bool readyForPrompt)
        {
            mConditionName = conditionName;
            mDatum = datum;
            mLower = lower;
            mUpper = upper;
            mReadyForPrompt = readyForPrompt;
        }

        public String ConditionName
        {
            get { return mConditionName; }
        }

        public double Datum
        {
            get { return mDatum; }
        }

        public double Lower
        {
            get { return mLower; }
        }

        public double Upper
        {
            get { return mUpper; }
        }

        public bool ReadyForPrompt
        {
            get { return mReadyForPrompt; }
            set { mReadyForPrompt = value; }
        }

        public bool RepeatCondition
        {
            get { return mRepeatCondition; }
            set { mRepeatCondition = value; }
        }

        public bool RepeatTest
        {
            get { return mRepeatTest; }
            set { mRepeatTest = value; }
        }

        public bool AbortFlag
        {
            get { return mAbortFlag; }
            set { mAbortFlag = value; }
        }
    }
}
