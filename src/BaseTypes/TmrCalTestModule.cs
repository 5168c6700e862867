/*
 * Runs numbered measurement operations as an abstract calibration test module. Measurement modules
 * are cached by operation ID, and configuration flags are copied onto their same-named properties
 * through reflection. Perform then drives each module through Assemble, Open, Setup, Run, status
 * update, Publish, Cleanup, Clear and Dispose, and maps the run outcome to a CalTestStatusEnum.
 * The services it depends on (configuration, pause, run info, logging and results) are each
 * created or looked up on first access and kept in fields. The pause, run-info and subclass
 * sub-module services are added to the container once, either by StartSequence or by the first
 * Perform.
 */
namespace Agilent.CalTest.Common.BaseTypes
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using System.Reflection;
	using System.Diagnostics;

	using Agilent.CalTest.ModuleCommon;
	using Agilent.CalTest.Common.Services;
	using Agilent.CalTest.Common.Controls;

	using Agilent.TMDeveloper.ComponentModel;
	using Agilent.TMDeveloper.ComponentModel.Services.Runtime;
	using Agilent.TMDeveloper.ComponentModel.Utility;
	using Agilent.TMFramework.ComponentModel;

	using Agilent.Apa.MfgTools.MfgUtils;

	[System.ComponentModel.DesignerCategory("Code")]
	public abstract class TmrCalTestModule : CalTestModule
	{
		#region FIELDS
		/// <summary>
		/// Supplied by each concrete subclass and added to the container together with the pause
		/// and run-info services by AddTmrServicesToContainer.
		/// </summary>
		protected abstract SubModuleService			SubModuleService	{ get; }
		/// <summary>
		/// Cache of measurement modules keyed by operation ID. GetCalTestAlgorithm replaces an
		/// entry only once its module reports Disposed, and Dispose releases every module still
		/// held.
		/// </summary>
		protected Dictionary<int, TmrMeasurementModule> mAlgorithms = new Dictionary<int, TmrMeasurementModule>();

		private IConfigurationService				mConfigurationService = null;
        private PauseService						mPauseService = null;
        private RunInfoService						mRunInfoService = null;
        private ILoggingService						mLoggingService = null;
        /// <summary>
        /// Set by AddTmrServicesToContainer so that the three services go into the container at
        /// most once per instance.
        /// </summary>
        private bool								mTmrServicesAdded = false;
		/// <summary>
		/// The default RecordResultsAdapter, built on first access to ResultsAdapters and kept in
		/// that list.
		/// </summary>
		private TmrResultsAdapter					mResultsAdapter = null;
		private List<TmrResultsAdapter>				mResultsAdapters = null;
        private IResultsService						mResultsService = null;
		private Dictionary<string, Control>			mPanels = null;
        private Dictionary<string, List<string>>	mExpectedFlagsAndValues = null;
		#endregion

        #region EVENTS
        /// <summary>
        /// Both events are raised by Perform around each operation, with the operation ID as the
        /// argument.
        /// </summary>
        public override event OperationStateDelegate OperationStarted;
        public override event OperationStateDelegate OperationComplete;
        #endregion

        public TmrCalTestModule()
        {
        }

        #region PROPERTIES

        protected virtual IConfigurationService ConfigurationService
        {
            get
            {
                if (mConfigurationService == null)
                {
                    // If the lookup returns null, the field stays null and the lookup is repeated
                    // on the next access.
                    mConfigurationService = GetService(typeof(IConfigurationService)) as IConfigurationService;
                }
                return mConfigurationService;
            }
        }

        protected virtual PauseService PauseService
        {
            get
            {
                if (mPauseService == null)
                {
                    // Built once from the sequence and configuration services; Dispose disposes it
                    // only if it was created.
                    mPauseService = new PauseService(GetService(typeof(ISequenceService)) as ISequenceService, GetService(typeof(IConfigurationService)) as IConfigurationService);
                }
                return mPauseService;
            }
        }

        protected RunInfoService RunInfoService
        {
            get
            {
                if (mRunInfoService == null)
                {
                    mRunInfoService = new RunInfoService(GetService(typeof(ISequenceService)) as ISequenceService);
                }
                return mRunInfoService;
            }
        }

        protected ILoggingService LoggingService
        {
            get
            {
                if (mLoggingService == null)
                {
                    mLoggingService = GetService(typeof(ILoggingService)) as ILoggingService;
                    // Trace.Listeners is a process-wide collection, so the first access removes
                    // every existing listener. After that, Trace output goes only through
                    // LoggerTraceListener, which writes LogInfo objects to this logging service
                    // filtered by the LogVerbosity flag.
                    Trace.Listeners.Clear();
                    Trace.Listeners.Add(new LoggerTraceListener(mLoggingService, ConfigurationService));
                }
                return mLoggingService;
            }
        }

		protected virtual List<TmrResultsAdapter> ResultsAdapters
		{
			get
			{
				// Every access makes sure the default adapter is in the list, so overrides and
				// callers can add adapters to the returned list without losing the default one.
				if (mResultsAdapters == null)
				{
					mResultsAdapters = new List<TmrResultsAdapter>();
				}

				// If the "default" adapter object has not been created, create it
				if (mResultsAdapter == null)
				{
					mResultsAdapter = new RecordResultsAdapter(GetService(typeof(IStatusService)) as IStatusService);
				}

				// Add the "default" adapter object (if needed)
				if (!mResultsAdapters.Contains(mResultsAdapter))
				{
					mResultsAdapters.Add(mResultsAdapter);
				}

				return mResultsAdapters;
			}
		}

		protected virtual IResultsService ResultsService
		{
			get
			{
				if (mResultsService == null)
				{
					// Built once: only the adapters in ResultsAdapters at this moment are copied
					// into the manager, and IndexOf skips any duplicates. Adapters added later are
					// not picked up.
					mResultsService = new ResultsManager();
					
					foreach (TmrResultsAdapter adapter in ResultsAdapters)
					{
						if (((ResultsManager)mResultsService).Adapters.IndexOf(adapter) < 0)
						{
							((ResultsManager)mResultsService).Adapters.Add(adapter);
						}
					}

					// The manager is also added to the module's container, after its adapters have
					// been attached.
					Add((ResultsManager)mResultsService);
				}

				return mResultsService;
			}
		}

		public override Dictionary<string, Control>	Panels
		{
			get
			{
                // Built once with a single "Test Record" RecordView, which is given this module as
                // its parent so it can show this module's records.
                if (mPanels == null)
                {
                    mPanels = new Dictionary<string, Control>();

                    // Add test record panel
                    RecordView recordView = new RecordView();
                    recordView.ParentModule = this;
                    mPanels.Add("Test Record", recordView);
                }
                return mPanels;
			}

		}
		
        public override Dictionary<string, List<string>> ExpectedFlagsAndValues
        {
            get
            {
                // Starts empty; this class adds nothing to it, so any entries come from callers or
                // subclasses.
                if (mExpectedFlagsAndValues == null)
                {
                    mExpectedFlagsAndValues = new Dictionary<string, List<string>>();
                }
                return mExpectedFlagsAndValues;
            }
        }

		/// <summary>
		/// Operations are not filtered.
		/// </summary>
		/// <param name="info">An instance of the operation attribute</param>
		/// <param name="t">The Type of object this attribute is attached to</param>
		/// <returns>Always returns false</returns> 
		protected override bool	FilterOperations(CalTestAlgorithmAttribute info, Type t)
		{
            return false;
		}

        public override object GetCalTestAlgorithm(int operationID)
        {
            // A cached module is reused across calls. Perform disposes the module after every run,
            // so the next call for that ID finds it Disposed and asks the base class for a new
            // instance.
            if (mAlgorithms.ContainsKey(operationID) == false)
                mAlgorithms.Add(operationID, (TmrMeasurementModule)base.GetCalTestAlgorithm(operationID));
            else if (mAlgorithms[operationID].State == TmComponentState.Disposed)
                mAlgorithms[operationID] = (TmrMeasurementModule)base.GetCalTestAlgorithm(operationID);

            TmrMeasurementModule module = mAlgorithms[operationID];

            //Compile the list of attributes that module requires. 
            // This will tell us the names and signifigance of operation flags
            List<ResourceDescriptor> attributes = ResourceAnalyzer.GetResources(module);

            //Compile the list of operation flags and values for this operation.
            //  - By default attributes that aren't here must have default values
            //  - Shared flags get set 
            List<string> flagNamesAndValues = new List<string>();
            // For each configuration flag, a public property of the same name on the module
            // receives the flag's string value. Enums are parsed ignoring case and IConvertible
            // types go through Convert.ChangeType with the current culture. For example, flag
            // Mode="fast" sets an enum property Mode to its member Fast. Flags with no matching
            // property are skipped.
            foreach (String flagName in ConfigurationService.FlagNames)
            {
                try
                {
                    // Get the PropertyInfo for this flag; conversion
                    // exceptions land in the catch block where they are safely ignored
                    PropertyInfo pi = module.GetType().GetProperty(flagName);
                    if (pi != null)
                    {
                        if (typeof(Enum).IsAssignableFrom(pi.PropertyType))
                        {
                            // Perform enum conversion
                            pi.SetValue(module, Enum.Parse(pi.PropertyType, ConfigurationService.GetFlag(flagName), true), null);
                        }
                        else if (typeof(IConvertible).IsAssignableFrom(pi.PropertyType))
                        {
                            // Perform primitive type conversion
                            pi.SetValue(module, Convert.ChangeType(ConfigurationService.GetFlag(flagName), pi.PropertyType), null);
                        }
                        else
                        {
                            // There is no TypeConverter available, unable to set flag
                            String errm = String.Format("{0} is of a type that can't be parsed from a string into an instance of that type", pi.Name);
                            LoggingUtils.logErrorMessage("GetOperationDevices", errm);
                        }
                    }
                }
                catch { }
            }
            
            return module;
        }

        public override List<string> GetOperationDevices(int operationID)
        {
            // Going through GetCalTestAlgorithm applies the current flags first, so IsEnabled
            // judges each resource against up-to-date property values.
            TmrMeasurementModule operation = (TmrMeasurementModule)GetCalTestAlgorithm(operationID);

            //Compile the list of attributes that module requires. 
            // This will tell us the names and signifigance of operation flags
            List<ResourceDescriptor> attributes = ResourceAnalyzer.GetResources(operation);

            // Build list of enabled operations
            List<string> operationDevices = new List<string>();
            // Returns the acquisition names of the enabled resources, in the order the analyzer
            // lists them; the list is empty when none are enabled.
            foreach (ResourceDescriptor resource in attributes)
            {
                if (resource.IsEnabled(operation))
                    operationDevices.Add(resource.AcquisitionName);
            }
            return operationDevices;
        }

        /// <summary>
        /// Retrieves the operation ID's of all the operations.
        /// </summary>
        /// <returns>A collection of OperationInfo objects.
        /// </returns>
        public override List<int> GetOperationsIDs()
        {
            List<int> operations = base.GetOperationsIDs();
            // Sorted ascending in place, so callers see the IDs in numeric order whatever order
            // the base class returned.
            operations.Sort();
            return operations;
        }
        #endregion

        #region METHODS

        public override CalTestStatusEnum Perform(int operationID, object[] vars)
        {
            LoggingService.WriteLog(String.Format("Performing Operation {0}\n", operationID));
            // Starts as FAIL so that an exception thrown before the inner try returns FAIL.
            CalTestStatusEnum retCode = CalTestStatusEnum.FAIL;
            bool added = false;

            try
            {
                // Covers a Perform with no earlier StartSequence; otherwise the guard makes this a
                // no-op.
                if (mTmrServicesAdded == false)
                    AddTmrServicesToContainer();

                TmrMeasurementModule module = (TmrMeasurementModule)GetCalTestAlgorithm(operationID);
                RunInfoService.InitializeProgressBarInfo();

                // Every adapter is pointed at this run's module before results are opened and
                // published.
                foreach (TmrResultsAdapter adapter in ResultsAdapters)
                {
                    adapter.Module = module;
                }

                if (OperationStarted != null)
                {
                    OperationStarted(operationID);
                }
                try
                {
                    module.Assemble();
                    // Set only after Assemble returns, so Cleanup in the finally block runs only
                    // for modules that were assembled.
                    added = true;
                    this.WriteLogfileHeader(module);

                    // Open and validate results
                    // The replace should never occur for bench because the measurement modules are adding together, but just in case we have it 
                    ResultsService.Open(module, module.OperationName.Replace("/", "|"), "Measurement", null);

                    // Specify any operation level results
                    module.Setup();

                    // Perform the operation
                    retCode = ConvertStatus(module.Run(vars));
                }
                catch (Exception e)
                {
                    String errm = String.Format("Operation {0} aborted. Exception Details:", operationID);
                    LogException(e, errm);
                    // Any exception from Assemble, Open, Setup or Run yields WARNING, and the
                    // module is marked Aborted so that the status update and Publish record an
                    // aborted outcome.
                    retCode = CalTestStatusEnum.WARNING;
                    module.Status = PrimaryOutcome.Aborted;
                }
                finally
                {
                    // Update the test record before cleaning up
                    try
                    {
                        (this.GetService(typeof(IStatusService)) as IStatusService).UpdateCalTestStatus(module, retCode);
                        // Publishing happens after the status update and before Cleanup and Clear,
                        // while the module still holds its results.
                        ResultsService.Publish(module);

                        if (added)
                        {
                            module.Cleanup();
                        }

                        module.Clear();
                    }
                    catch (Exception e)
                    {
                        // Failures in the status update, publish or cleanup are logged and not
                        // rethrown, so the footer, Dispose and OperationComplete still run.
                        RecursivelyLogInnerExceptions(e);
                    }

                    this.WriteLogfileFooter(module, retCode);
                    // Disposing here is what makes the next GetCalTestAlgorithm call for this ID
                    // build a fresh module.
                    module.Dispose();
                    if (OperationComplete != null)
                    {
                        OperationComplete(operationID);
                    }
                }

            }
            catch (Exception e)
            {
                // Failures before the inner try (service setup, module creation) leave retCode as
                // FAIL.
                String errm = String.Format("Operation {0} could not be run. Exeption Details:", operationID);
                LogException(e, errm);
            }
            return retCode;
        }

        /// <summary>
        /// Writes the caller's context line, then the exception chain.
        /// </summary>
        private static void LogException(Exception ex, string errm)
        {
            LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.STANDARD, errm);
            RecursivelyLogInnerExceptions(ex);
        }

        /// <summary>
        /// Logs each message from outermost to innermost, with the stack trace of the innermost
        /// exception only. Example: a wrapper with one inner exception logs the outer message,
        /// "Inner Exception:", the inner message and then the inner stack trace.
        /// </summary>
        private static void RecursivelyLogInnerExceptions(Exception ex)
        {
            LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.STANDARD, ex.Message);

            if (ex.InnerException != null)
            {
                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.STANDARD, "Inner Exception:");
                RecursivelyLogInnerExceptions(ex.InnerException);
            }
            else
            {
                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.STANDARD, ex.StackTrace);
            }
        }

        private CalTestStatusEnum ConvertStatus(PrimaryOutcome outcome)
        {
            CalTestStatusEnum retCode = CalTestStatusEnum.PASS;
            // Inconclusive, NonCritical and Aborted become WARNING; Limited and Optimized become
            // PERFORMANCE_LIMITED. Any outcome not listed falls to the default and counts as PASS.
            switch (outcome)
            {
                case PrimaryOutcome.Inconclusive:
                case PrimaryOutcome.NonCritical:
                case PrimaryOutcome.Aborted:
                    retCode = CalTestStatusEnum.WARNING;
                    break;
                case PrimaryOutcome.Passed:
                    retCode = CalTestStatusEnum.PASS;
                    break;
                case PrimaryOutcome.Limited:
                case PrimaryOutcome.Optimized:
                    retCode = CalTestStatusEnum.PERFORMANCE_LIMITED;
                    break;
                case PrimaryOutcome.Failed:
                    retCode = CalTestStatusEnum.FAIL;
                    break;
                case PrimaryOutcome.Marginal:
                    retCode = CalTestStatusEnum.MARGINAL;
                    break;
                default:
                    retCode = CalTestStatusEnum.PASS;
                    break;
            }

            return retCode;
        }

        protected virtual void AddTmrServicesToContainer()
        {
            if (!mTmrServicesAdded)
            {
                // The pause, sub-module and run-info services are added in this order.
                Add(this.PauseService);
                Add(this.SubModuleService);                
                Add(this.RunInfoService);
                mTmrServicesAdded = true;
            }
        }

		public override void Dispose()
		{
			// The base class is disposed first, then every cached module, then the pause and
			// run-info services if they were ever created.
			base.Dispose();
            
            foreach (TmrMeasurementModule module in mAlgorithms.Values)
            {
                module.Dispose();
            }

            if (mPauseService != null)
                mPauseService.Dispose();

            if (mRunInfoService != null)
                mRunInfoService.Dispose();
		}

        /// <summary>
        /// Empty hook that Perform calls right after Assemble succeeds and before results are
        /// opened.
        /// </summary>
        public virtual void WriteLogfileHeader(TmrMeasurementModule measurement)
        {
        }

        /// <summary>
        /// Empty hook that Perform calls after cleanup with the final status, including for aborted
        /// runs.
        /// </summary>
        public virtual void WriteLogfileFooter(TmrMeasurementModule measurement, CalTestStatusEnum outcome)
        {
        }

        public override void StartSequence()
        {
            base.StartSequence();
            AddTmrServicesToContainer();
            // Each sequence starts with the run-info field path reset to its root.
            RunInfoService.CurrentFieldPath = RunInfoService.RootFieldPath;
        }
		#endregion
	}
}
