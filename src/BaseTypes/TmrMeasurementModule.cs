using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Agilent.TMFramework.ComponentModel;
using Agilent.TMDeveloper.ComponentModel;
using Agilent.CalTest.ModuleCommon;
using Agilent.Gondor.Base;
using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.CalTest.Common.CommonTypes;

namespace Agilent.CalTest.Common.BaseTypes
{
    [DesignerCategory("Code")]
    public abstract class TmrMeasurementModule : MeasurementModule
    {
        #region Fields

        private IProgressBarInfo mProgressBarInfo;

        /// <summary>
        /// Arrays opened for writing are cached by name. The modified entry holds the same list
        /// instance that GetCalArray returned, so edits made by the caller are seen here without a
        /// separate store call.
        /// </summary>
        private Dictionary<string, List<double>> mOriginalCalArrays = new Dictionary<string, List<double>>();
        /// <summary>
        /// Keys here match mOriginalCalArrays, except where CommitModifiedArrayToDut has removed an
        /// array from both.
        /// </summary>
        private Dictionary<string, List<double>> mModifiedCalArrays = new Dictionary<string, List<double>>();
        /// <summary>
        /// Names already written to the device. CommitModifiedArraysToDut skips them so cleanup
        /// does not write them again.
        /// </summary>
        private List<string> mAlreadyCommittedArrays = new List<string>();

        private CalTestAlgorithmAttribute mCalTestAttribute;

        private PrimaryOutcome mStatus;

        private ConditionResult mTestCondition;

        /// <summary>
        /// Once set, this stays true until UserCleanup clears it, so every later AbortRequested
        /// check reports an abort.
        /// </summary>
        protected bool mHasAborted = false;

        private IGrapher mGraphingService = null;

        private Exception mError = null;

        private bool mReturnImmediatelyUponFailure = false;

        /// <summary>
        /// Defaults to true. The base class never reads it, and it matters only to a subclass that
        /// adds its own check.
        /// </summary>
        private bool mIsHouseStdConnectedToSA = true;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Defaults to true, so a run that does not pass or warn writes the original arrays back
        /// during cleanup.
        /// </summary>
        private bool mRestoreOriginalDataOnAbortOrFail = true;

        public TmrMeasurementModule(IContainer container)
            : base(container)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Caches the first CalTestAlgorithmAttribute, inherited ones included. If the class has
        /// none, mCalTestAttribute stays null and OperationName and OperationNumber throw a
        /// NullReferenceException.
        /// </summary>
        private void InitializeComponent()
        {

                System.Attribute[] calTestAttribArray = Attribute.GetCustomAttributes(this.GetType(), typeof(CalTestAlgorithmAttribute), true);

                if (calTestAttribArray.Length > 0)
                {
                    mCalTestAttribute = (CalTestAlgorithmAttribute)calTestAttribArray[0];
                }
        }

        public TmrMeasurementModule()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// The module moves into the TestExecution state before the subclass's UserRun does any
        /// work.
        /// </summary>
        public PrimaryOutcome Run(Object[] passParameters)
        {
            TransitionTo(TmComponentState.TestExecution);

            return UserRun(passParameters);
        }

        #region Protected Methods

        /// <summary>
        /// Run calls someone else's run method do the work, then we encapsulate it with actions.
        /// </summary>
        /// <param name="passParameters">The parameters a module is called with.</param>
        /// <returns>The measurement returns PASS, FAIL, and ABORT.</returns>
        public abstract PrimaryOutcome UserRun(Object[] passParameters);

        protected abstract void WriteCalArray(string calArrayName, List<double> array);

        protected abstract List<double> GetCalArray(string calArrayName);

        protected abstract void SetCalArraySize(string calArrayName, int size);

        protected abstract int GetCalArraySize(string calArrayName);

        protected abstract void PersistCalArrays();

        protected abstract void ApplyCalArrays();

        #endregion


        #region Protected Properties

        /// <summary>
        /// The progress info is looked up once and then cached. IRunInfoService must be available
        /// on first use, or the lookup fails on a null service.
        /// </summary>
        protected IProgressBarInfo ProgressBarInfo
        {
            get
            {
                if (mProgressBarInfo == null)
                {
                    IRunInfoService infoService = (IRunInfoService)GetService(typeof(IRunInfoService));

                    mProgressBarInfo = infoService.ProgressBarInfo;
                }
                return mProgressBarInfo;
            }
        }

        /// <summary>
        /// Not cached: each access calls GetService again.
        /// </summary>
        protected IResultsService ResultsService
        {
            get
            {
                return (IResultsService)GetService(typeof(IResultsService));
            }
        }

        /// <summary>
        /// Resolved once. A DoNothingGraphingService stands in when no IGrapher is provided, so
        /// callers never have to check for null.
        /// </summary>
        protected IGrapher GraphingService
        {
            get
            {
                if (mGraphingService == null)
                {
                    //  Try getting the Grapher Service (from the automation layer, Mfg or Calibration):
                    mGraphingService = (IGrapher)GetService(typeof(IGrapher));
                    if (mGraphingService == null)
                        //  If the automation layer Grapher didn't work, go with the
                        //  do-nothing analysis version (that is, do nothing):
                        mGraphingService = new DoNothingGraphingService();
                }

                return mGraphingService;
            }
        }

        #endregion

        #region Public Properties

        [Browsable(false)]
        public string OperationName
        {
            get
            {
                return mCalTestAttribute.OperationName;
            }
        }

        [Browsable(false)]
        public virtual int OperationNumber
        {
            get
            {
                return mCalTestAttribute.OperationNumber;
            }
        }

        /// <summary>
        /// Obsolete with use of the 'TestCondition' Object
        /// </summary>
        [Browsable(false)]
        [Obsolete("Being replaced with use of the 'TestCondition' class")]
        public Exception Error
        {
            get { return mError; }
            protected set { mError = value; }
        }

        [Browsable(false)]
        public PrimaryOutcome Status
        {
            get { return mStatus; }
            set { mStatus = value; }
        }

        [Browsable(false)]
        public ConditionResult TestCondition
        {
            get { return mTestCondition; }
            set { mTestCondition = value; }
        }

        [Browsable(false)]
        public bool ReturnImmediatelyUponFailure
        {
            get { return mReturnImmediatelyUponFailure; }
            set { mReturnImmediatelyUponFailure = value; }
        }

        /// <summary>
        /// When set to false, this will instruct the adjustment(s) to not check if the House Std. Exp Out is
        /// connected to the SA;  This Property doesn't have any operational value unless
        /// this component has added such a check.
        /// </summary>
        [Browsable(false)]
        public bool IsHouseStdConnectedToSA
        {
            get { return mIsHouseStdConnectedToSA; }
            set { mIsHouseStdConnectedToSA = value; }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Property returns whether an abort has been requested.
        /// </summary>
        protected bool AbortRequested
        {
            get
            {
                // PauseService.Check signals an abort by throwing. Any exception is treated as an
                // abort.
                if (!mHasAborted)
                {
                    try
                    {
                        PauseService.Check(this);
                        return false;
                    }
                    catch
                    {
                        mHasAborted = true;
                        mStatus = PrimaryOutcome.Abort;
                        return true;
                    }
                }
                else
                {
                    // Status is forced back to Abort on every check, even if code set it to
                    // something else after the abort.
                    mStatus = PrimaryOutcome.Abort;
                    return true;
                }
            }
        }

        /// <summary>
        /// Order matters: the chosen arrays are written first, then persisted and applied. The
        /// array caches and the abort flag are reset last so the module can be run again.
        /// </summary>
        protected override void UserCleanup()
        {
            bool storeArrays = ShouldCalArraysBeStored();

            if (storeArrays)    // Store Arrays on this DUT for future use.
                CommitModifiedArraysToDut();
            else
                CommitOriginalArraysToDut();    // Leave the original values on the DUT

            PersistCalArrays();
            ApplyCalArrays();
            mOriginalCalArrays.Clear();
            mModifiedCalArrays.Clear();
            mAlreadyCommittedArrays.Clear();
            mHasAborted = false;

            base.UserCleanup();
        }

        /// <summary>
        /// Allow the user to decide if cal arrays should be peristed.  For example, don't store
        /// the new cal arrays if the measurement fails.  This logic may be adjustment specific.
        /// </summary>
        /// <returns>the status of if the cal arrays should be stored.</returns>
        protected virtual bool ShouldCalArraysBeStored()
        {
            bool result = true;

            switch (Status)
            {
                case PrimaryOutcome.Pass:
                case PrimaryOutcome.Warn:
                    result = true;
                    break;

                default:
                    if (RestoreOriginalDataOnAbortOrFail)
                    {
                        LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.alwaysShow, "*******    Writing original arrays because the adjustment failed.  *******");
                        result = false;
                    }
                    break;
            }

            return result;
        }

        protected void UpdateFrequencyIndexedResult(string arrayName, double frequency_MHz, double value, string valueUnits)
        {
            UpdateFrequencyIndexedResult(arrayName, frequency_MHz, value, valueUnits, double.PositiveInfinity, double.NegativeInfinity);
        }

        protected void UpdateIndexedResult(string arrayName, int calArrayIndex, double value, string valueUnits)
        {
            UpdateIndexedResult(arrayName, calArrayIndex, value, valueUnits, double.PositiveInfinity, double.NegativeInfinity);
        }

        /// <summary>
        /// Open is called twice and Publish is called twice. The first Publish closes the Limit
        /// record and the second closes CalPoint, so both calls are needed. The default limits of
        /// +inf and -inf never reject a value.
        /// </summary>
        protected virtual void UpdateIndexedResult(string arrayName, int calArrayIndex, double value, string valueUnits, double uL, double lL)
        {
            ResultsService.Open(this, "CalPoint", "TestPoint");
                ResultsService.AddValue(this, "ArrayName", arrayName, new PropertyKindAttribute(PropertyKinds.Condition));
                ResultsService.AddValue(this, "Index", calArrayIndex, new PropertyKindAttribute(PropertyKinds.Condition));
                ResultsService.AddValue(this, "Datum", value, new PropertyKindAttribute(PropertyKinds.Numeric), new UnitsAttribute(valueUnits));
            ResultsService.Open(this, "Limit", "Limit");
                ResultsService.AddValue(this, "UL", uL, valueUnits);
                ResultsService.AddValue(this, "LL", lL, valueUnits);
            ResultsService.Publish(this);
            ResultsService.Publish(this);
        }

        protected virtual void UpdateFrequencyIndexedResult(string arrayName, double frequency_MHz, double value, string valueUnits, double uL, double lL)
        {
            ResultsService.Open(this, "CalPoint", "TestPoint");
                ResultsService.AddValue(this, "ArrayName", arrayName, new PropertyKindAttribute(PropertyKinds.Condition));
                ResultsService.AddValue(this, "Frequency", frequency_MHz, new PropertyKindAttribute(PropertyKinds.Condition), new UnitsAttribute("MHz"));
                ResultsService.AddValue(this, "Datum", value, new PropertyKindAttribute(PropertyKinds.Numeric), new UnitsAttribute(valueUnits));
            ResultsService.Open(this, "Limit", "Limit");
                ResultsService.AddValue(this, "UL", uL, valueUnits);
                ResultsService.AddValue(this, "LL", lL, valueUnits);
            ResultsService.Publish(this);
            ResultsService.Publish(this);
        }

        /// <summary>
        /// The condition is split on ';' and each field becomes CondFieldN. A trailing "(units)" is
        /// split off as units. For example, "Power(dBm)" gives the value "Power" with units "dBm".
        /// A field without parentheses is added unchanged.
        /// </summary>
        protected virtual void UpdateTestResult(string condition, double value, string valueUnits, double uL, double lL)
        {
            string pattern = @"(\(.*\)\Z)";
            ResultsService.Open(this, "TestPoint", "TestPoint");

            string[] condstr = condition.Split(';');
            for (int i = 0; i < condstr.Length; i++) 
            {
                Match m = System.Text.RegularExpressions.Regex.Match(condstr[i], pattern);
                if (m.Success)
                {
                    string calpname = condstr[i].Substring(0, m.Index);
                    string units = m.Value.Substring(1, m.Value.Length - 2);
                    ResultsService.AddValue(this, "CondField" + i, calpname, new PropertyKindAttribute(PropertyKinds.Condition), new UnitsAttribute(units));
                }
                else
                {
                    ResultsService.AddValue(this, "CondField" + i, condstr[i], new PropertyKindAttribute(PropertyKinds.Condition));
                }
            }

            ResultsService.AddValue(this, "Datum", value, new PropertyKindAttribute(PropertyKinds.Numeric), new UnitsAttribute(valueUnits));
            ResultsService.Open(this, "Limit", "Limit");
            ResultsService.AddValue(this, "UL", uL, valueUnits);
            ResultsService.AddValue(this, "LL", lL, valueUnits);
            ResultsService.Publish(this);
            ResultsService.Publish(this);
        }

        /// <summary>
        /// Update the status based on a pass status.  This method also enables you update the status without overriding
        /// a previous failure.
        /// </summary>
        /// <param name="passStatus">Did the test pass?</param>
        protected void UpdateStatus(bool passStatus)
        {
            if (passStatus && (Status != PrimaryOutcome.Fail))
                Status = PrimaryOutcome.Pass;
            else
                Status = PrimaryOutcome.Fail;

        }

        protected void SetProgressBarTotalSteps(int numSteps)
        {
            SetProgressBarStepsForPercentage(numSteps, 100);
        }

        protected void SetProgressBarStepsForPercentage(int numSteps, int percentage)
        {
            // The percentage is capped at 100. For example, 150 is passed on as 100.
            ProgressBarInfo.SetIncrements(numSteps, "Aligning", false, System.Math.Min(100, percentage));
        }

        protected void SetProgressBarStepsForPercentage(int numSteps, string status, int percentage)
        {
            ProgressBarInfo.SetIncrements(numSteps, status, false, System.Math.Min(100, percentage));
        }

        protected void IncrementProgress()
        {
            ProgressBarInfo.Step();
        }

        protected void IncrementProgress(string msg)
        {
            ProgressBarInfo.Step(msg);
        }

        /// <summary>
        /// Only the first open of an array takes a copy of the original. Reopening an array keeps
        /// the first original and replaces only the modified list. A first open also clears the
        /// array's committed mark so that cleanup writes it again.
        /// </summary>
        protected List<double> GetCalArrayForReadWrite(string calArrayName)
        {
            List<double> calArray = GetCalArray(calArrayName);

            if (!mModifiedCalArrays.ContainsKey(calArrayName))
            {
                // If this is a new array, then cache the previously stored original array.
                mModifiedCalArrays.Add(calArrayName, calArray);

                // Make a copy of the original cal Array.
                List<double> origArray = new List<double>(calArray.ToArray());

                mOriginalCalArrays.Add(calArrayName, origArray);

                // Remove this array from the list of already committed arrays.
                // We don't need to remove it from the original and modified arrays
                // because the UserCleanup() should automatically handle that.
                if (mAlreadyCommittedArrays.Contains(calArrayName))
                    mAlreadyCommittedArrays.Remove(calArrayName);
            }
            else
                mModifiedCalArrays[calArrayName] = calArray;

            return calArray;
        }

        protected List<double> GetCalArrayForRead(string calArrayName)
        {
            return GetCalArray(calArrayName);
        }

        /// <summary>
        /// If an abort, fail occurs, or UserCleanup() is not called, the original code will automatically restore the
        /// cal arrays to the DUT to ensure that a bad Cal doesn't get restored.
        /// </summary>
        public bool RestoreOriginalDataOnAbortOrFail
        {
            get { return mRestoreOriginalDataOnAbortOrFail; }
            set { mRestoreOriginalDataOnAbortOrFail = value; }
        }

        /// <summary>
        /// Each array is resized first when the device size differs from the list count, and then
        /// written. Arrays written earlier are skipped.
        /// </summary>
        protected void CommitModifiedArraysToDut()
        {
            foreach (string calArrayName in mModifiedCalArrays.Keys)
            {
                if (!mAlreadyCommittedArrays.Contains(calArrayName))
                {
                    // Set the Cal Array Size to the new size.
                    if (GetCalArraySize(calArrayName) != (mModifiedCalArrays[calArrayName].Count))
                    {
                        SetCalArraySize(calArrayName, mModifiedCalArrays[calArrayName].Count);
                    }

                    WriteCalArray(calArrayName, mModifiedCalArrays[calArrayName]);
                    mAlreadyCommittedArrays.Add(calArrayName);
                }
            }
        }

        /// <summary>
        /// Every original array is written back, even ones already committed. This undoes earlier
        /// in-run writes on failure.
        /// </summary>
        protected void CommitOriginalArraysToDut()
        {
            foreach (string calArrayName in mOriginalCalArrays.Keys)
            {
                // Set the Cal Array Size to the new size.
                if (GetCalArraySize(calArrayName) != (mOriginalCalArrays[calArrayName].Count))
                {
                    SetCalArraySize(calArrayName, mOriginalCalArrays[calArrayName].Count);
                }

                WriteCalArray(calArrayName, mOriginalCalArrays[calArrayName]);
            }
        }

        /// <summary>
        /// On pass, the array is written and then dropped from both caches. Cleanup will therefore
        /// neither restore nor rewrite it, and it must be reopened before it can be written again.
        /// </summary>
        protected void CommitModifiedArrayToDut(bool passStatus, string calArrayName)
        {
            if (passStatus)
            {
                if (mModifiedCalArrays.ContainsKey(calArrayName))
                {
                    // Set the Cal Array Size to the new size.
                    if (GetCalArraySize(calArrayName) != (mModifiedCalArrays[calArrayName].Count))
                    {
                        SetCalArraySize(calArrayName, mModifiedCalArrays[calArrayName].Count);
                    }

                    WriteCalArray(calArrayName, mModifiedCalArrays[calArrayName]);
                    mModifiedCalArrays.Remove(calArrayName);
                    mOriginalCalArrays.Remove(calArrayName);
                    if (!mAlreadyCommittedArrays.Contains(calArrayName))
                        mAlreadyCommittedArrays.Add(calArrayName);
                }
                else throw new Exception(String.Format("Can't write '{0}' array because it was not read with write permissions or has already been stored and needs to be re-opened.", calArrayName));
            }
            else
            {
                LoggingUtils.logErrorMessage("WriteModifiedArraysToDut", "Didn't write arrays because the adjustment will fail.");
            }
        }


        /// <summary>
        /// Unlike CommitModifiedArrayToDut, the caches are kept, so cleanup can still restore the
        /// original value on failure.
        /// </summary>
        protected void WriteModifiedArrayToDut(string calArrayName)
        {
            if (mModifiedCalArrays.ContainsKey(calArrayName))
            {
                // Set the Cal Array Size to the new size.
                if (GetCalArraySize(calArrayName) != (mModifiedCalArrays[calArrayName].Count))
                {
                    SetCalArraySize(calArrayName, mModifiedCalArrays[calArrayName].Count);
                }

                WriteCalArray(calArrayName, mModifiedCalArrays[calArrayName]);
                if (!mAlreadyCommittedArrays.Contains(calArrayName))
                    mAlreadyCommittedArrays.Add(calArrayName);
            }
            else throw new Exception(String.Format("Can't write '{0}' array because it was not read with write permissions or has already been stored and needs to be re-opened.", calArrayName));
        }

        /// <summary>
        /// Clearing both caches makes cleanup leave every written array alone. Nothing changes when
        /// passStatus is false.
        /// </summary>
        protected void CommitPreviouslyWrittenArraysByClearingArrayCache(bool passStatus)
        {
            if (passStatus)
            {
                mModifiedCalArrays.Clear();
                mOriginalCalArrays.Clear();
            }
        }

        /// <summary>
        /// Busy-waits while polling for an abort. Ticks are 100 ns, so TicksPerMillisecond is 10000.
        /// For example, 2,500,000 ticks is 250 ms. A time_ms of zero or less returns right away
        /// with abort false.
        /// </summary>
        protected void Sleep(int time_ms, out bool abort)
        {
            long time1 = System.DateTime.Now.Ticks;
            long timeDelt = 0;
            try
            {
                abort = false;
                while (timeDelt < time_ms && !abort)        // for timing intervals of less than 250 ms, we can't
                {                                           // solely rely on the abort which is in messageQueue
                    PauseService.Check(this);
                    timeDelt = (System.DateTime.Now.Ticks - time1) / TimeSpan.TicksPerMillisecond;
                }
            }
            catch
            {
                abort = true;
            }
        }

        #endregion
    }
}
