// Stand-in for the test-and-measurement component model (Agilent.TMFramework.ComponentModel and
// Agilent.TMDeveloper.ComponentModel with its Services, Runtime, Utility and Common namespaces),
// which cannot be had here: outcomes and states, results recording, run information, locators and
// the resources a module declares, with the members that the project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Agilent.TMDeveloper.ComponentModel.Utility;

namespace Agilent.TMFramework.ComponentModel
{
    /// <summary>The outcome of a module. A new module's outcome is Inconclusive: neither a pass nor a fail.</summary>
    public enum PrimaryOutcome
    {
        Inconclusive, Passed, Failed, Aborted, Warn, NonCritical, Limited, Optimized, Marginal,
        Pass = Passed, Fail = Failed, Abort = Aborted
    }

    public enum TmComponentState { Created, Assembled, TestExecution, CleanedUp, Aborted, Disposed }
}

namespace Agilent.TMDeveloper.ComponentModel.Common
{
    using Agilent.TMFramework.ComponentModel;

    public static class ModuleState
    {
        public const TmComponentState StateAborted = TmComponentState.Aborted;
    }
}

namespace Agilent.TMDeveloper.ComponentModel.Services
{
    // The project imports this namespace and uses nothing from it; an assembly cannot carry an
    // empty namespace.
    internal interface IServicesNamespace
    {
    }
}

namespace Agilent.TMDeveloper.ComponentModel
{
    public enum PropertyKinds { Condition, Numeric }

    /// <summary>How a value relates to its record: a condition it was taken at, or what was measured.</summary>
    public enum Parametric { None, Independent, Dependent }

    [AttributeUsage(AttributeTargets.All)]
    public class PropertyKindAttribute : Attribute
    {
        public PropertyKindAttribute(PropertyKinds kind)
        {
            Kind = kind;
        }

        public PropertyKinds Kind { get; private set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class UnitsAttribute : Attribute
    {
        public UnitsAttribute(string units)
        {
            Units = units;
        }

        public string Units { get; private set; }
    }

    /// <summary>
    /// A record of results (its values are its ChildFields) or one value of a record.
    /// </summary>
    public class ResultField
    {
        private readonly string mKind;
        private readonly ResultFieldEnumerator mChildFields = new ResultFieldEnumerator();

        public ResultField(string name, string kind, object value, string units, Parametric parametric)
        {
            Name = name;
            mKind = kind;
            Value = value;
            Units = units;
            Parametric = parametric;
        }

        public string Name { get; private set; }
        public object Value { get; private set; }
        public string Units { get; private set; }
        public Parametric Parametric { get; private set; }
        public ResultFieldEnumerator ChildFields { get { return mChildFields; } }
        public bool IsTestPoint { get { return IsKind("TestPoint"); } }

        public bool IsKind(string kind)
        {
            return mKind == kind;
        }
    }

    /// <summary>The values of a record, enumerated from where the last Reset left them.</summary>
    public class ResultFieldEnumerator : IEnumerable, IEnumerator
    {
        private readonly List<ResultField> mFields = new List<ResultField>();
        private int mIndex = -1;

        public void Add(ResultField field)
        {
            mFields.Add(field);
        }

        public IEnumerator GetEnumerator()
        {
            return this;
        }

        public object Current { get { return mFields[mIndex]; } }

        public bool MoveNext()
        {
            return ++mIndex < mFields.Count;
        }

        public void Reset()
        {
            mIndex = -1;
        }
    }

    public interface IResultsService
    {
        void Open(object requestor, string name, string kind, params Attribute[] attributes);
        void AddValue(object requestor, string name, object value, params Attribute[] attributes);
        void AddValue(object requestor, string name, object value, string units);
        void Publish(object requestor);
    }

    /// <summary>Told of each record that the results manager starts and publishes.</summary>
    public abstract class ResultsAdapter
    {
        public virtual void ResultsStarted(ResultsManager resultsManager, string resultsFieldPath)
        {
        }

        public virtual void ResultsPublished(ResultsManager resultsManager, string resultsFieldPath, ResultField resultsField)
        {
        }
    }

    /// <summary>
    /// Records results as a tree: Open starts a record under the current one, AddValue adds a value
    /// to the current record, Publish closes it. The adapters are told of each start and publish.
    /// </summary>
    public class ResultsManager : Component, IResultsService
    {
        private readonly List<ResultsAdapter> mAdapters = new List<ResultsAdapter>();
        private readonly Stack<KeyValuePair<string, ResultField>> mOpen = new Stack<KeyValuePair<string, ResultField>>();

        public List<ResultsAdapter> Adapters { get { return mAdapters; } }

        /// <summary>The record opened last and not yet published; null when none is open.</summary>
        public ResultField CurrentField
        {
            get { return mOpen.Count == 0 ? null : mOpen.Peek().Value; }
        }

        private string CurrentPath
        {
            get { return mOpen.Count == 0 ? LocatorManipulator.LocatorRoot : mOpen.Peek().Key; }
        }

        public void Open(object requestor, string name, string kind, params Attribute[] attributes)
        {
            string path = LocatorManipulator.CombineLocators(CurrentPath, name);
            mOpen.Push(new KeyValuePair<string, ResultField>(path, new ResultField(name, kind, null, "", Parametric.None)));
            foreach (ResultsAdapter adapter in mAdapters)
                adapter.ResultsStarted(this, path);
        }

        public void AddValue(object requestor, string name, object value, params Attribute[] attributes)
        {
            string units = "";
            Parametric parametric = Parametric.None;
            foreach (Attribute attribute in attributes ?? new Attribute[0])
            {
                if (attribute is UnitsAttribute)
                    units = ((UnitsAttribute)attribute).Units;
                else if (attribute is PropertyKindAttribute)
                    parametric = ((PropertyKindAttribute)attribute).Kind == PropertyKinds.Condition ? Parametric.Independent : Parametric.Dependent;
            }
            CurrentField.ChildFields.Add(new ResultField(name, "Value", value, units, parametric));
        }

        public void AddValue(object requestor, string name, object value, string units)
        {
            AddValue(requestor, name, value, new UnitsAttribute(units));
        }

        public void Publish(object requestor)
        {
            KeyValuePair<string, ResultField> record = mOpen.Pop();
            foreach (ResultsAdapter adapter in mAdapters)
                adapter.ResultsPublished(this, record.Key, record.Value);
        }
    }

    public enum ProgressClear
    {
    }

    public interface IProgressBarInfo
    {
        void SetIncrements(int absoluteSize, string statusString, bool autoTimer, int relativeSize);
        void Step();
        void Step(string statusString);
    }

    public interface IRunInfoService
    {
        IProgressBarInfo ProgressBarInfo { get; }
    }
}

namespace Agilent.TMDeveloper.ComponentModel.Utility
{
    /// <summary>
    /// A locator is a path of entries joined by the separator under the root, as in
    /// "/Results/Band/Point[3]"; a locator that does not start with the separator is relative.
    /// </summary>
    public static class LocatorManipulator
    {
        public const string LocatorRoot = "/Results";
        public const char LocatorSeparator = '/';

        /// <summary>The second locator as an entry below the first; an empty one adds nothing.</summary>
        public static string CombineLocators(string locator, string relativeLocator)
        {
            if (relativeLocator == string.Empty)
                return locator;
            return locator.TrimEnd(LocatorSeparator) + LocatorSeparator + relativeLocator.TrimStart(LocatorSeparator);
        }

        /// <summary>The locator with an index on its last entry.</summary>
        public static string CombineIndex(string locator, string index)
        {
            return locator.TrimEnd(LocatorSeparator) + "[" + index + "]";
        }

        public static bool IsRelativeLocator(string locator)
        {
            return !locator.StartsWith(LocatorSeparator.ToString());
        }

        /// <summary>The last entry of the locator.</summary>
        public static string GetFinalValue(string locator)
        {
            string trimmed = locator.TrimEnd(LocatorSeparator);
            return trimmed.Substring(trimmed.LastIndexOf(LocatorSeparator) + 1);
        }

        /// <summary>The locator less its last entry, or less the index on its last entry.</summary>
        public static string RemoveLast(string locator)
        {
            string trimmed = locator.TrimEnd(LocatorSeparator);
            int cut = trimmed.EndsWith("]") ? trimmed.LastIndexOf('[') : trimmed.LastIndexOf(LocatorSeparator);
            return cut < 0 ? string.Empty : trimmed.Substring(0, cut);
        }
    }
}

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
    /// <summary>
    /// Declares that a module needs a resource, acquired under the name given; EnabledBy names a
    /// bool property of the module that says whether the resource is needed (always, when unset).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class ResourceAttribute : Attribute
    {
        public ResourceAttribute(string acquisitionName)
        {
            AcquisitionName = acquisitionName;
        }

        public string AcquisitionName { get; private set; }
        public string EnabledBy { get; set; }
    }

    public class ResourceDescriptor
    {
        private readonly ResourceAttribute mDeclaration;

        public ResourceDescriptor(ResourceAttribute declaration)
        {
            mDeclaration = declaration;
        }

        public string AcquisitionName { get { return mDeclaration.AcquisitionName; } }

        /// <summary>Whether the module, in its present state, needs the resource.</summary>
        public bool IsEnabled(object module)
        {
            if (mDeclaration.EnabledBy == null)
                return true;
            return (bool)module.GetType().GetProperty(mDeclaration.EnabledBy).GetValue(module, null);
        }
    }

    public static class ResourceAnalyzer
    {
        /// <summary>The resources that the module's class declares.</summary>
        public static List<ResourceDescriptor> GetResources(object module)
        {
            List<ResourceDescriptor> resources = new List<ResourceDescriptor>();
            foreach (ResourceAttribute declaration in module.GetType().GetCustomAttributes(typeof(ResourceAttribute), true))
                resources.Add(new ResourceDescriptor(declaration));
            return resources;
        }
    }
}
