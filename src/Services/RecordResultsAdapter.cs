using System;
using Agilent.CalTest.ModuleCommon;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;
using Agilent.TMDeveloper.ComponentModel;
using Agilent.Apa.MfgTools.MfgUtils;

namespace Agilent.CalTest.Common.Services
{
    /// <summary>
    /// Collects one test point's conditions, measured value and limits from published result
    /// fields, then reports them to the status service with a pass or fail verdict.
    /// </summary>
    public class RecordResultsAdapter : TmrResultsAdapter
    {

        #region Member Variables
        private bool mTestPointStarted = false;
        private double mDatum = 0;
        private double mUpperLimit = double.PositiveInfinity;
        private double mLowerLimit = double.NegativeInfinity;

        private string mDatumUnits = "";
        private string mConditionString = "";
        #endregion
        
        public RecordResultsAdapter(IStatusService status)
            : base(status)
        {
        }

        /*Using test point begins as markers to reset the recorded data.*/
        public override void ResultsStarted(ResultsManager resultsManager, string resultsFieldPath)
        {
            base.ResultsStarted(resultsManager, resultsFieldPath);
            // Only a test point start resets the stored data, so limits published before the test
            // point completes stay attached to it.
            if (resultsManager.CurrentField.IsKind("TestPoint"))
            {
                mTestPointStarted = true;
                mDatum = 0;
                mUpperLimit = double.PositiveInfinity;
                mLowerLimit = double.NegativeInfinity;

                mDatumUnits = "";
                mConditionString = "";
            }

        }
        /// <summary>
        /// Order matters: limits are only captured while a test point is open, and the test point's
        /// own publish reports and then closes it.
        /// </summary>
        public override void ResultsPublished(ResultsManager resultsManager, string resultsFieldPath, ResultField resultsField)
        {
            // Rewinds the child enumerator so the loops below see every field from the start.
            resultsField.ChildFields.Reset();

            // If the results have been published from a test point, the conditions found and the datum found can be profiled.
            if (resultsField.IsTestPoint)
            {
                // Iterate into the results fields that have been published to get the Measurement Condition Information
                foreach (ResultField dataValue in resultsField.ChildFields)
                {
                    if (dataValue.Parametric == Parametric.Independent)
                    {
                        // Each independent field appends a right-aligned twenty-wide value plus
                        // units, so several conditions concatenate into one string.
                        mConditionString += string.Format("{0,20} {1}", dataValue.Value, dataValue.Units);
                    }
                    else
                    {
                        // If several dependent fields are published, only the last one is kept as
                        // the datum.
                        mDatum = Convert.ToDouble(dataValue.Value);
                        mDatumUnits = dataValue.Units;
                    }
                }

                /*call update measurement conditions here*/
                mStatus.UpdateConditionStatus(Module,mConditionString,mDatum, mUpperLimit, mLowerLimit, MiscUtils.CheckLimits(mDatum, mLowerLimit, mUpperLimit) == true ? CalTestStatusEnum.Pass : CalTestStatusEnum.Fail);
                
                mTestPointStarted = false;
            }

            /*If we have the limits defined test point, we can record them after we have the conditions recorded*/
            else if (resultsField.IsKind("Limit"))
            {
                // Limits arriving outside an open test point are ignored.
                if (mTestPointStarted == true)
                {
                    foreach (ResultField limits in resultsField.ChildFields)
                    {
                        // Any limit whose name contains an upper-case U is taken as the upper
                        // limit; every other child overwrites the lower limit.
                        if (limits.Name.Contains("U"))
                        {
                            mUpperLimit = Convert.ToDouble(limits.Value);
                        }
                        else
                        {
                            mLowerLimit = Convert.ToDouble(limits.Value);
                        }
                    }
                }
            }
        }
    }
}
