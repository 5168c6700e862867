// Stand-in for the calibration-test host framework (Agilent.CalTest.ModuleCommon), which cannot be
// had here: a host program is not rebuilt. These are the base classes, service interfaces and types
// that the project uses, doing plainly what their callers expect of them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using Agilent.TMFramework.ComponentModel;

namespace Agilent.CalTest.ModuleCommon
{
    public enum CalTestStatusEnum
    {
        PASS, WARNING, PERFORMANCE_LIMITED, FAIL, MARGINAL, HardwareFailure, NotRun, Adjusted,
        Pass = PASS, Fail = FAIL, Failed = FAIL
    }

    public enum OperationTypeEnum { TestOperation, Measurement }

    public delegate void OperationStateDelegate(int operationID);
    public delegate void ResultPublishedDelegate(int operationID, string statusString);
    public delegate void VoidDelegate();

    /// <summary>Marks a class as the module of one operation of a calibration-test module.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CalTestAlgorithmAttribute : Attribute
    {
        public CalTestAlgorithmAttribute(int operationNumber, string operationName)
            : this(operationNumber, operationName, OperationTypeEnum.TestOperation)
        {
        }

        public CalTestAlgorithmAttribute(int operationNumber, string operationName, OperationTypeEnum operationType)
        {
            OperationNumber = operationNumber;
            OperationName = operationName;
            OperationType = operationType;
        }

        public int OperationNumber { get; private set; }
        public string OperationName { get; private set; }
        public OperationTypeEnum OperationType { get; private set; }
    }

    public interface IStatusService
    {
        event ResultPublishedDelegate ResultPublished;
        /// <summary>The records of an operation, newest last.</summary>
        List<string> GetRecord(int operationID);
        void UpdateConditionStatus(object module, string condition, double datum, double upperLimit, double lowerLimit, CalTestStatusEnum status);
        void UpdateCalTestStatus(object module, CalTestStatusEnum status);
    }

    public interface ISequenceService
    {
        bool AbortRequested { get; set; }
        void CheckOnFail(object caller);
        void CheckOnError(object caller, Exception error);
        /// <summary>Shows the text with up to five buttons; returns the button chosen, counted from 1.</summary>
        int PopupDialogBox(string text, string button1, string button2, string button3, string button4, string button5);
        void SetPercentComplete(object sender, short percent);
    }

    public interface IConfigurationService
    {
        /// <summary>The flag's value, or null when it is not set.</summary>
        string GetFlag(string flagName);
        IEnumerable<string> FlagNames { get; }
        string WorkingDirectory { get; }
    }

    public interface ILoggingService
    {
        void WriteLog(string text);
    }

    public interface IPauseService
    {
        void Check(object caller);
    }

    public interface IEquipmentService
    {
    }

    public interface ISubmoduleService
    {
        object GetSubmodule(string moduleName);
        object GetSubmodule(object requestor, string moduleName);
        object GetSubmodule(object requestor, string moduleName, bool throwException);
        object GetSubmodule(object requestor, string moduleName, Type type);
        object GetSubmodule(object requestor, string moduleName, Type type, bool throwException);
    }

    /// <summary>
    /// The base of a calibration-test module. The host hands it its services with AddHostService and
    /// calls it; the operations are the classes of the derived module's assembly that carry a
    /// CalTestAlgorithmAttribute and that FilterOperations keeps. Components added to the module are
    /// sited in its container, where GetService answers with the host's services first, then with an
    /// added component of the type.
    /// </summary>
    public abstract class CalTestModule : IDisposable
    {
        private readonly Dictionary<Type, object> mHostServices = new Dictionary<Type, object>();
        private readonly ModuleContainer mContainer;

        protected CalTestModule()
        {
            mContainer = new ModuleContainer(this);
        }

#pragma warning disable 0067 // raised by the derived module's Perform
        public virtual event OperationStateDelegate OperationStarted;
        public virtual event OperationStateDelegate OperationComplete;
#pragma warning restore 0067

        public virtual Dictionary<string, Control> Panels
        {
            get { return new Dictionary<string, Control>(); }
        }

        public virtual Dictionary<string, List<string>> ExpectedFlagsAndValues
        {
            get { return new Dictionary<string, List<string>>(); }
        }

        public void AddHostService(Type serviceType, object service)
        {
            mHostServices[serviceType] = service;
        }

        public object GetService(Type serviceType)
        {
            object service;
            if (mHostServices.TryGetValue(serviceType, out service))
                return service;
            foreach (IComponent component in mContainer.Components)
            {
                if (serviceType.IsInstanceOfType(component))
                    return component;
            }
            return null;
        }

        public void Add(IComponent component)
        {
            mContainer.Add(component);
        }

        /// <summary>True to leave the operation out of those the module can create.</summary>
        protected virtual bool FilterOperations(CalTestAlgorithmAttribute info, Type t)
        {
            return false;
        }

        /// <summary>Creates the module of the operation inside the module's container.</summary>
        public virtual object GetCalTestAlgorithm(int operationID)
        {
            foreach (KeyValuePair<Type, CalTestAlgorithmAttribute> operation in Operations())
            {
                if (operation.Value.OperationNumber == operationID)
                {
                    if (operation.Key.GetConstructor(new Type[] { typeof(IContainer) }) != null)
                        return Activator.CreateInstance(operation.Key, mContainer);
                    IComponent module = (IComponent)Activator.CreateInstance(operation.Key);
                    mContainer.Add(module);
                    return module;
                }
            }
            throw new ArgumentException(String.Format("No operation {0} in {1}.", operationID, GetType().Name));
        }

        public virtual List<string> GetOperationDevices(int operationID)
        {
            return new List<string>();
        }

        public virtual List<int> GetOperationsIDs()
        {
            List<int> ids = new List<int>();
            foreach (CalTestAlgorithmAttribute info in Operations().Values)
                ids.Add(info.OperationNumber);
            return ids;
        }

        public List<int> GetOperationIDs(OperationTypeEnum operationType)
        {
            Dictionary<int, OperationTypeEnum> types = new Dictionary<int, OperationTypeEnum>();
            foreach (CalTestAlgorithmAttribute info in Operations().Values)
                types[info.OperationNumber] = info.OperationType;
            return GetOperationsIDs().FindAll(id => types[id] == operationType);
        }

        public string GetOperationName(int operationID)
        {
            foreach (CalTestAlgorithmAttribute info in Operations().Values)
            {
                if (info.OperationNumber == operationID)
                    return info.OperationName;
            }
            return null;
        }

        public abstract CalTestStatusEnum Perform(int operationID, object[] vars);

        public virtual void StartSequence()
        {
        }

        public virtual void Dispose()
        {
            mContainer.Dispose();
        }

        private Dictionary<Type, CalTestAlgorithmAttribute> Operations()
        {
            Dictionary<Type, CalTestAlgorithmAttribute> operations = new Dictionary<Type, CalTestAlgorithmAttribute>();
            foreach (Type type in GetType().Assembly.GetTypes())
            {
                CalTestAlgorithmAttribute info = (CalTestAlgorithmAttribute)Attribute.GetCustomAttribute(type, typeof(CalTestAlgorithmAttribute));
                if (info != null && !type.IsAbstract && !FilterOperations(info, type))
                    operations.Add(type, info);
            }
            return operations;
        }

        private class ModuleContainer : Container
        {
            private readonly CalTestModule mOwner;

            public ModuleContainer(CalTestModule owner)
            {
                mOwner = owner;
            }

            // Components asks for the ContainerFilterService, which only the container answers.
            protected override object GetService(Type service)
            {
                if (service == typeof(ContainerFilterService))
                    return base.GetService(service);
                return mOwner.GetService(service) ?? base.GetService(service);
            }
        }
    }

    /// <summary>
    /// The base of an operation's module: a component that reaches the services of the container it
    /// is sited in.
    /// </summary>
    public abstract class MeasurementModule : Component
    {
        private TmComponentState mState = TmComponentState.Created;

        protected MeasurementModule()
        {
        }

        protected MeasurementModule(IContainer container)
        {
            container.Add(this);
        }

        public TmComponentState State
        {
            get { return mState; }
        }

        protected IPauseService PauseService
        {
            get { return (IPauseService)GetService(typeof(IPauseService)); }
        }

        public void TransitionTo(TmComponentState state)
        {
            mState = state;
        }

        public void Assemble()
        {
            TransitionTo(TmComponentState.Assembled);
        }

        public void Setup()
        {
        }

        public void Cleanup()
        {
            UserCleanup();
            TransitionTo(TmComponentState.CleanedUp);
        }

        public void Clear()
        {
        }

        protected virtual void UserCleanup()
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            TransitionTo(TmComponentState.Disposed);
        }
    }
}
