/*
 * Shows a tree of test operations from a CalTestModule, with one top-level node per operation ID
 * and a child node for each status record published for it. Setting ParentModule subscribes to the
 * module's OperationStarted event and its status service's ResultPublished event, then builds
 * nodes for the test operations already known. Starting an operation resets its node to the NotRun
 * icon with no children. Each published result appends the latest record and takes its icon from
 * the status name found in the text, and both handlers re-enter through Invoke when raised off the
 * UI thread.
 */
using System;
using Agilent.CalTest.ModuleCommon;
using System.Windows.Forms;

namespace Agilent.CalTest.Common.Controls
{
    /// <summary>
    /// Quick and dirty user control for displaying run-time story/narative tree.
    ///  Nodes will be added or removed as events are published, so display is always
    /// current.
    ///  Not a good solution for multi-threaded use...
    /// </summary>
    public partial class RecordView : UserControl
    {
        CalTestModule mParent;
        IStatusService mStatus;

        /// <summary>
        /// Have to instantiate the object then attach the desired module, since the
        /// Visual studio designer has trouble with interface types as properties.
        /// </summary>
        public RecordView()
        {
            InitializeComponent();            
        }

        /// <summary>
        /// Think assignment will require Dispose of existing object first.  Seemed better
        /// than Dispose in object then check against null each event beinging published.
        /// But this doesn't feel very robust.
        /// </summary>
        public CalTestModule ParentModule
        {
            set
            {
                // Assigning the same module again does nothing, so handlers are not subscribed
                // twice. The old handlers are removed while mStatus still refers to the old
                // module's service, before it is replaced.
                if (this.mParent != value)
                {
                    if (this.mParent != null)
                    {
                        mStatus.ResultPublished -= new ResultPublishedDelegate(ResultPublished);
                        mParent.OperationStarted -= new OperationStateDelegate(mParent_OperationStarted);
                    }
                    this.mParent = value;
                    if (this.mParent != null)
                    {
                        mParent.OperationStarted += new OperationStateDelegate(mParent_OperationStarted);
                        mStatus = (IStatusService)mParent.GetService(typeof(IStatusService));
                        mStatus.ResultPublished += new ResultPublishedDelegate(ResultPublished);
                        // Only TestOperation IDs are preloaded; other operations get a node when
                        // they start.
                        foreach (int opID in mParent.GetOperationIDs(OperationTypeEnum.TestOperation))
                        {
                            BuildNodeForOperation(opID);
                        }	    
                    }                   
                }
            }
        }

        /// <summary>
        /// Failed and HardwareFailure map to the Failed image, NotRun and Adjusted map to NotRun,
        /// and every other status maps to Pass.
        /// </summary>
        int GetImageIndex(CalTestStatusEnum status)
        {
            switch (status)
            {
                case CalTestStatusEnum.Failed:
                case CalTestStatusEnum.HardwareFailure:
                    return imageList1.Images.IndexOfKey("Failed.ico");
                case CalTestStatusEnum.NotRun:
                case CalTestStatusEnum.Adjusted:
                    return imageList1.Images.IndexOfKey("NotRun.ico");
                default:
                    return imageList1.Images.IndexOfKey("Pass.ico");
            }
        }

        void mParent_OperationStarted(int operationID)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new OperationStateDelegate(mParent_OperationStarted), operationID);
                return;
            }
            BuildNodeForOperation(operationID);       
        }

        void BuildNodeForOperation(int operationID)
        {
            // Operation 7 named Gain gets the text "7   Gain" under the key "7"; only the key is
            // used to find the node again.
            string operationNodeText = operationID.ToString() + "   " + mParent.GetOperationName(operationID);
            TreeNode operationNode;
            if (!treeView1.Nodes.ContainsKey(operationID.ToString()))
            {
                treeView1.Nodes.Add(operationID.ToString(), operationNodeText);
                operationNode = treeView1.Nodes[operationID.ToString()];
            }
            else
            {
                operationNode = treeView1.Nodes[operationID.ToString()];
            }
            operationNode.ImageIndex = GetImageIndex(CalTestStatusEnum.NotRun);
            operationNode.SelectedImageIndex = operationNode.ImageIndex;
            // A restarted operation reuses its node, so clearing the children drops the records of
            // its earlier run.
            operationNode.Nodes.Clear();
        }

        void ResultPublished(int operationID, string statusString)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new ResultPublishedDelegate(ResultPublished), operationID, statusString);
                return;
            }
            string operationNodeText = operationID.ToString() + "   " + mParent.GetOperationName(operationID);
            TreeNode operationNode = treeView1.Nodes[operationID.ToString()];
            // Only the last entry of the operation's record list is added, giving one child per
            // published result.
            string record = mStatus.GetRecord(operationID)[
                mStatus.GetRecord(operationID).Count - 1];
            operationNode.Nodes.Add(record, record);
            TreeNode recordNode = operationNode.Nodes[record];
            // Statuses are tried in Enum.GetValues order, and the first name found anywhere in the
            // record text sets the icon; a record with no match keeps the tree's default image
            // index 0, the Failed.ico entry.
            foreach (CalTestStatusEnum status in Enum.GetValues(typeof(CalTestStatusEnum)))
            {
                if (record.Contains(status.ToString()))
                {
                    recordNode.ImageIndex = GetImageIndex(status);
                    recordNode.SelectedImageIndex = recordNode.ImageIndex;
                    break;
                }
            }            
        }

    }
}
