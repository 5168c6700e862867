using System;
using System.Collections.Generic;
using System.ComponentModel;
using Agilent.TMDeveloper.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Utility;

namespace Agilent.CalTest.Common.Services
{
    /// <summary>
    /// Runtime context/component for conducting test plans/variation plans.
    /// </summary>
    [DesignerCategory("Code")]
    public class RunInfoService : Component, IRunInfoService
    {
        #region Constructors
        /// <summary>
        /// Constructor.  Progress is reported to the given sequence component.
        /// </summary>
        /// <param name="sequence"></param>
        public RunInfoService(Agilent.CalTest.ModuleCommon.ISequenceService sequence)
        {
            // Progress is reported through the sequence component passed in here.
            mProgressBarInfo = new ProgressBarInfo(sequence);
            // Starts at the root combined with an empty segment, so the stored path can end in a
            // separator. That is why every getter below trims it.
            mCurrentFieldPath = LocatorManipulator.CombineLocators(LocatorManipulator.LocatorRoot, "");
            // Root and current start out equal, so the first RootFieldPath assignment finds no
            // relative part to carry over.
            mRootFieldPath = mCurrentFieldPath;
        }
        #endregion

        #region IRunInfoService members

        /// <summary>
        /// Sets up for process diagnostics progress bar
        /// </summary>
        public void InitializeProgressBarInfo()
        {
            // Only the running total is reset. The step size from the last SetIncrements call
            // stays in effect.
            mProgressBarInfo.CurrentProgress = 0;

        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="timingKind"></param>
        /// <param name="timeSpan"></param>
        public void AccumulateTiming(string timingKind, TimeSpan timeSpan)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Current locator in story/narative field tree.
        /// </summary>
        public string CurrentFieldPath
        {
            get
            {
                // The stored value may end in a separator. Callers always get it without one.
                return mCurrentFieldPath.TrimEnd(LocatorManipulator.LocatorSeparator);
            }
            set
            {
                // A value that is the root or lies under it is taken whole. A relative value goes
                // under the root. An absolute value outside the root keeps only its final entry,
                // placed under the root.
                if ((value + LocatorManipulator.LocatorSeparator).StartsWith(this.RootFieldPath + LocatorManipulator.LocatorSeparator))
                {
                    mCurrentFieldPath = value;
                }
                else
                {
                    mCurrentFieldPath = LocatorManipulator.IsRelativeLocator(value) ?
                        LocatorManipulator.CombineLocators(this.RootFieldPath, value)
                        :
                        LocatorManipulator.CombineLocators(this.RootFieldPath, LocatorManipulator.GetFinalValue(value));
                }
            }
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="timingKind"></param>
        public void EndTiming(string timingKind)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Remove last entry from field path.
        /// </summary>
        /// <returns></returns>
        public String Pop()
        {
            // At the root Pop does nothing and returns the root, so extra pops cannot climb above
            // it.
            if (CurrentFieldPath == this.RootFieldPath)
                return CurrentFieldPath;

            string parentPath = LocatorManipulator.RemoveLast(CurrentFieldPath);
            // Removing the only entry leaves an empty string, so fall back to LocatorRoot.
            mCurrentFieldPath = parentPath == string.Empty ?
                LocatorManipulator.LocatorRoot : parentPath;

            return mCurrentFieldPath.TrimEnd(LocatorManipulator.LocatorSeparator);
        }

        /// <summary>
        /// Access to progress bar.
        /// </summary>
        public IProgressBarInfo ProgressBarInfo
        {
            get { return mProgressBarInfo; }
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public void PublishTracking()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Adjust location in field tree.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="isIndex"></param>
        /// <returns></returns>
        public string Push(string value, bool isIndex)
        {
            // Same whole-path rule as the CurrentFieldPath setter. Here, though, other values go
            // under the current path rather than the root.
            if ((value + LocatorManipulator.LocatorSeparator).StartsWith(RootFieldPath + LocatorManipulator.LocatorSeparator))
            {
                mCurrentFieldPath = value;
            }
            else
            {
                // isIndex picks the index form of combining instead of adding a plain child entry.
                mCurrentFieldPath = isIndex ? LocatorManipulator.CombineIndex(CurrentFieldPath, value)
                    : LocatorManipulator.CombineLocators(CurrentFieldPath, value);
            }
            return mCurrentFieldPath.TrimEnd(LocatorManipulator.LocatorSeparator);
        }

        /// <summary>
        /// Backwards compatibility for code that only has strings.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string Push(string value)
        {
            // No root check is made here; the value is always added under the current path.
            mCurrentFieldPath = LocatorManipulator.CombineLocators(CurrentFieldPath, value);
            return mCurrentFieldPath.TrimEnd(LocatorManipulator.LocatorSeparator);
        }
        
        /// <summary>
        /// Root location in story/narative field tree.
        /// </summary>
        public string RootFieldPath
        {
            set
            {
                string relativeCurrentPath = string.Empty;
                if (mCurrentFieldPath != mRootFieldPath)  // if no difference, the relative is empty string
                {
                    // Takes the part of the current path below the old root, skipping the root and
                    // one separator. For example, a root of 5 characters and a current path of 11
                    // leave the last 5 characters. This assumes the current path starts with the
                    // root.
                    relativeCurrentPath = mCurrentFieldPath.Remove(0, mRootFieldPath.Length + 1);
                }
                // A relative root is anchored at LocatorRoot.
                mRootFieldPath = LocatorManipulator.IsRelativeLocator(value) ?
                    LocatorManipulator.CombineLocators(LocatorManipulator.LocatorRoot, value)
                    : value;
                // Re-bases the current path under the new root, so changing the root keeps the
                // relative position.
                mCurrentFieldPath = relativeCurrentPath != string.Empty ?
                    LocatorManipulator.CombineLocators(mRootFieldPath, relativeCurrentPath)
                    : mRootFieldPath;
            }
            get
            {
                return mRootFieldPath.TrimEnd(LocatorManipulator.LocatorSeparator);
            }
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public Guid RunId
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="timingKind"></param>
        public void StartTiming(string timingKind)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="requestor"></param>
        /// <param name="component"></param>
        public void TrackComponent(object requestor, object component)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="requestor"></param>
        /// <param name="connection"></param>
        public void TrackConnection(object requestor, object connection)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="requestor"></param>
        /// <param name="data"></param>
        public void TrackData(object requestor, object data)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="requestor"></param>
        /// <param name="equipment"></param>
        public void TrackEquipment(object requestor, object equipment)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Instance variable block
        string mCurrentFieldPath;
        ProgressBarInfo mProgressBarInfo;
        string mRootFieldPath;
        #endregion
    }

    /// <summary>
    /// Step progress, reported to the sequence component as percent complete.
    /// </summary>
    class ProgressBarInfo : Component, IProgressBarInfo
    {
        double mCurrentProgress;
        /// <summary>
        /// Current percentage for progress bar.
        /// </summary>
        public double CurrentProgress
        {
            get { return mCurrentProgress; }
            set { mCurrentProgress = value; }
        }
        Agilent.CalTest.ModuleCommon.ISequenceService mSequence;
        double mStepSize;
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sequence"></param>
        public ProgressBarInfo(Agilent.CalTest.ModuleCommon.ISequenceService sequence)
        {
            mSequence = sequence;
            mCurrentProgress = 0;
            // Until SetIncrements is called, each Step adds 1 percent.
            mStepSize = 1;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="categoryName"></param>
        /// <param name="relativeValue"></param>
        /// <param name="autoTimer"></param>
        /// <returns></returns>
        public bool AddCategory(string categoryName, int relativeValue, bool autoTimer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="categoryName"></param>
        /// <param name="relativeValue"></param>
        /// <returns></returns>
        public bool AddCategory(string categoryName, int relativeValue)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="baseName"></param>
        public void BeginAddCategory(string baseName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="clearType"></param>
        public void Clear(ProgressClear clearType)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="categoryName"></param>
        public void Complete(string categoryName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="baseName"></param>
        public void EndAddCategory(string baseName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Inccorectly named, since you do not specify the number of increments to take.
        /// Works like new ProgressBar control, and SetRange method.
        /// </summary>
        /// <param name="absoluteSize"></param>
        /// <param name="statusString"></param>
        /// <param name="autoTimer"></param>
        /// <param name="relativeSize"></param>
        public void SetIncrements(int absoluteSize, string statusString, bool autoTimer, int relativeSize)
        {
            // Gives percent per step, relativeSize / absoluteSize. For example, 40 steps over 100
            // give 2.5 per step, reaching 100 after 40 steps. Double division by an absoluteSize
            // of 0 gives infinity, not an exception. statusString and autoTimer are ignored.
            mStepSize = Convert.ToDouble(relativeSize) / Convert.ToDouble(absoluteSize);
        }

        /// <summary>
        /// Inccorectly named, since you do not specify the number of increments to take.
        /// Works like new ProgressBar control, and SetRange method.
        /// </summary>
        /// <param name="absoluteSize"></param>
        /// <param name="statusString"></param>
        public void SetIncrements(int absoluteSize, string statusString)
        {
            // A relative size of 100 means the steps span the whole bar.
            SetIncrements(absoluteSize, statusString, false, 100);
        }

        /// <summary>
        /// Inccorectly named, since you do not specify the number of increments to take.
        /// Works like new ProgressBar control, and SetRange method.
        /// </summary>
        /// <param name="absoluteSize"></param>
        /// <param name="statusString"></param>
        /// <param name="autoTimer"></param>
        public void SetIncrements(int absoluteSize, string statusString, bool autoTimer)
        {
            SetIncrements(absoluteSize, statusString, autoTimer, 100);
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="categoryName"></param>
        /// <param name="relativeSize"></param>
        public void Start(string categoryName, int relativeSize)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="categoryName"></param>
        public void Start(string categoryName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="statusString"></param>
        public void Status(string statusString)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Step view forward, with status display.
        /// </summary>
        /// <param name="statusString"></param>
        public void Step(string statusString)
        {
            // The status text is ignored.
            Step();
        }

        /// <summary>
        /// Step view forward.
        /// </summary>
        public void Step()
        {
            mCurrentProgress += mStepSize;
            // mCurrentProgress keeps growing past 100. Only the reported value is clamped before
            // the conversion to Int16, which rounds any fraction.
            mSequence.SetPercentComplete(this, Convert.ToInt16(Math.Min(100, mCurrentProgress)));
        }
    }
}
