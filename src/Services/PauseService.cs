using System;
using System.Diagnostics;

using Agilent.TMFramework.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Common;
using Agilent.TMDeveloper.ComponentModel.Services;
using Agilent.CalTest.ModuleCommon;
using Agilent.CalTest.Common.BaseTypes;
using Agilent.CalTest.Common.CommonTypes;

namespace Agilent.CalTest.Common.Services
{
    [System.ComponentModel.DesignerCategory("Code")]
    public partial class PauseService : System.ComponentModel.Component, IPauseService
    {
        private ISequenceService mSequence= null;
        private IConfigurationService mConfiguration;

        public PauseService(ISequenceService sequence, IConfigurationService configuration)
		{
            mSequence = sequence;
            mConfiguration = configuration;
		}

        #region IPauseService Members

        /// <summary>
        /// If the measurement has failed, and the StopOnFail flag is not set, 
        /// this routine will set two flags in TestCondition. 
        /// REPEATCONDITION: forces the calibration algorithm going through 
        /// a particular condition point to repeat the same condition
        /// REPEATTEST: forces the calibration going through a set of condition 
        /// points to repeat
        /// 
        /// measurements will call Pausing.Check() at every measurement. So 
        /// this routine will be called at every measurement.
        /// </summary>
        /// <param name="caller"></param>
        public void Check(object caller)
        {
            // Only TmrMeasurementModule callers are handled; any other caller returns with no
            // action.
            if (caller is TmrMeasurementModule)
            {
                TmrMeasurementModule callerMeasModule = (TmrMeasurementModule)caller;

                if(callerMeasModule.State != ModuleState.StateAborted)
                {
                    // When an abort has already been requested, the next Check throws, which ends
                    // the running test.
                    if (!mSequence.AbortRequested)
                    {
                        // Fail status and a set Error are handled by the sequence service and skip
                        // the prompt below.
                        if (callerMeasModule.Status == PrimaryOutcome.Fail)
                        {
                            mSequence.CheckOnFail(caller);
                        }
                        else if (callerMeasModule.Error != null)
                        {
                            mSequence.CheckOnError(caller, callerMeasModule.Error);
                        }
                        else if (callerMeasModule.TestCondition == null)
                        {
                            //if the caller is not a condition, just return and not do anything
                            return;
                        }
                        else if (!callerMeasModule.TestCondition.ReadyForPrompt)
                        {
                            //if the has not been arrived yet ('ready for prompt'), just return and not do anything
                            return;
                        }
                        else
                        {
                            //default is pass until proven otherwise. 
                            bool pass = true;

                            String operationName = callerMeasModule.OperationName;
                            int operationNumber = callerMeasModule.OperationNumber;


                            // All flags are reset before the prompt so that a choice from an
                            // earlier pause does not carry over.
                            callerMeasModule.TestCondition.RepeatCondition = false;
                            callerMeasModule.TestCondition.RepeatTest = false;
                            callerMeasModule.TestCondition.AbortFlag = false;
                            // ReadyForPrompt is cleared so the same condition is not prompted
                            // twice.
                            callerMeasModule.TestCondition.ReadyForPrompt = false;

                            String debugString = mConfiguration.GetFlag("Interactive Debug"); //Init,Program,Verify,Off
                            DiagnosticFlagsEnum debugFlag;
                            // When the flag is missing, debugging is treated as Off; an unparsable
                            // value throws from Enum.Parse.
                            if (debugString == null)
                                debugFlag = DiagnosticFlagsEnum.Off;
                            else
                                debugFlag = (DiagnosticFlagsEnum)(Enum.Parse(typeof(DiagnosticFlagsEnum), debugString, true));

                            String stopOnFailString = mConfiguration.GetFlag("StopOnFail");
                            bool stopOnFail;
                            if (stopOnFailString == null)
                                stopOnFail = false;
                            else
                                stopOnFail = Convert.ToBoolean(stopOnFailString);

                            // Inclusive range; a NaN datum fails this test.
                            if (!((callerMeasModule.TestCondition.Datum >= callerMeasModule.TestCondition.Lower) &&
                                (callerMeasModule.TestCondition.Datum <= callerMeasModule.TestCondition.Upper)))
                            {
                                pass = false;
                            }

                            //pause.Check would always pass if the condition is not pausing
                            if (!((debugFlag > DiagnosticFlagsEnum.Verify) || (stopOnFail == true)))
                            {
                                return;
                            }

                            //pause.Check would always pass if the condition passed && the condition is not pausing
                            if ((debugFlag <= DiagnosticFlagsEnum.Verify && stopOnFail != false) && (pass))
                            {
                                return;
                            }

                            /////// PAUSE MESSAGE START ///////
                            //if we've survived this far, then the condition must be paused for verification.
                            //set up a message to display at the reference cal screen, and open a message box
                            String condString = String.Format("Test is paused...\n-------------------------------------\n{0:d}  {1}\n{2}\n-------------------------------------\nDatum: ",
                                                   operationNumber, operationName, callerMeasModule.TestCondition.ConditionName);

                            // Tries fewer significant digits, from 6 down to 1, until the padded
                            // text fits in 12 characters.
                            int resultStrLen = 6;
                            String resultStr;
                            do
                            {
                                String format = "{0,-11:g" + resultStrLen + "} ";
                                resultStr = String.Format(format, callerMeasModule.TestCondition.Datum);
                                resultStrLen--;
                            } while (resultStr.Length > 12 && resultStrLen > 0);
                            condString += resultStr + "\n";

                            condString += "Lower Limit: ";
                            resultStrLen = 6;
                            // Same shortening for the limits, which have a 10 character width.
                            do
                            {
                                String format = "{0,-9:g" + resultStrLen + "} ";
                                resultStr = String.Format(format, callerMeasModule.TestCondition.Lower);
                                resultStrLen--;
                            } while (resultStr.Length > 10 && resultStrLen > 0);
                            condString += resultStr + "\n";

                            condString += "Upper Limit: ";
                            resultStrLen = 6;
                            do
                            {
                                String format = "{0,-9:g" + resultStrLen + "} ";
                                resultStr = String.Format(format, callerMeasModule.TestCondition.Upper);
                                resultStrLen--;
                            } while (resultStr.Length > 10 && resultStrLen > 0);
                            condString += resultStr + "\n";

                            if (pass)
                            {
                                condString += "Test Status:  PASS\n";
                            }
                            else
                            {
                                condString += "Test Status:  FAIL\n";
                            }

                            // The return value is the button position counted from 1: 2 is Repeat
                            // Cond, 3 is Repeat Test, 4 is Abort; 1 (Cont) leaves the flags
                            // cleared.
                            switch (mSequence.PopupDialogBox(condString, "Cont", "Repeat Cond", "Repeat Test", "Abort", ""))
                            {
                                case 2:
                                    callerMeasModule.TestCondition.RepeatCondition = true;
                                    break;
                                case 3:
                                    callerMeasModule.TestCondition.RepeatTest = true;
                                    break;
                                case 4:
                                    callerMeasModule.TestCondition.AbortFlag = true;
                                    // Sets the sequence abort flag as well, so the next Check
                                    // throws.
                                    mSequence.AbortRequested = true;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        throw new Exception("Abort requested by user.");
                    }
                }
            }
        }

        #endregion
    }
}
