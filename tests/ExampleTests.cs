/*
 * Drives the example module through its two panels: the test record tree as operations run, and
 * the measurement properties control as it saves an operation's properties to a csv file in the
 * configured directory and recalls them. Each test builds a Host first, so the module has its
 * configuration, logging, status and sequence services before any panel or operation uses them.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Agilent.CalTest.Common;
using Agilent.CalTest.Common.Controls;
using Agilent.CalTest.Example;
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Xunit;

public class ExampleTests
{
    [Fact]
    public void TheTestRecordPanelShowsEachOperationsRecords()
    {
        ExampleModule module = new ExampleModule();
        // Only the constructor matters here, since it registers the host's services with the
        // module.
        new Host(module);
        ((StandInSourceAdjustment)module.Drivers.GetSubmodule("Source")).AbusLevels["BAND1_DET"] = 1.5;
        TreeView tree = (TreeView)((RecordView)module.Panels["Test Record"]).Controls[0];
        // Node text is the id, three spaces and the name, and before any run only operation 1 has
        // a node.
        Assert.Equal(new[] { "1   Level Adjustment" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));

        module.Perform(1, new object[0]);
        module.Perform(2, new object[0]);
        Assert.Equal("2   Power Flatness", tree.Nodes["2"].Text);
        // Operation 2's four records all carry image 2, while operation 1's alternate 2, 0, 2, 0.
        Assert.Equal(new[] { 2, 2, 2, 2 }, tree.Nodes["2"].Nodes.Cast<TreeNode>().Select(n => n.ImageIndex));
        TreeNode level = tree.Nodes["1"];
        Assert.Equal(new[] { 2, 0, 2, 0 }, level.Nodes.Cast<TreeNode>().Select(n => n.ImageIndex));

        module.Perform(1, new object[0]);
        // A second run of operation 1 still leaves four children, so its records are replaced
        // rather than added to.
        Assert.Equal(4, level.Nodes.Count);
    }

    /// <summary>Shows the module's measurement properties control in a window, saving to a new folder.</summary>
    private static SplitContainer ShowProperties(Form window, Host host)
    {
        // Each call gets a new random folder, so a file saved by one test is never recalled by
        // another.
        host.Config.Directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(host.Config.Directory);
        MeasurementPropertiesControl control = new MeasurementPropertiesControl();
        control.ParentModule = host.Module;
        window.Controls.Add(control);
        window.Show();
        return (SplitContainer)control.Controls[0];
    }

    [Fact]
    public void MeasurementPropertiesAreSavedAndRecalled()
    {
        Host host = new Host(new ExampleModule());
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        // Under de-DE the decimal separator is a comma, yet the file must hold 0.25, so the values
        // are expected to be saved culture-invariant; the finally block puts the culture back.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            using (Form window = new Form())
            {
                SplitContainer split = ShowProperties(window, host);
                ListView list = (ListView)split.Panel1.Controls[0];
                PropertyGrid grid = (PropertyGrid)split.Panel2.Controls["propertyGrid1"];
                Button save = (Button)split.Panel2.Controls["SaveState"];
                Button recall = (Button)split.Panel2.Controls["RecallState"];
                Assert.Equal(new[] { "Power Flatness" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
                Assert.False(save.Enabled);
                // Both buttons stay disabled until an operation is selected.
                Assert.False(recall.Enabled);

                list.Items[0].Selected = true;
                // Selecting an item puts the operation held in its Tag into the grid.
                PowerFlatness op = (PowerFlatness)grid.SelectedObject;
                Assert.Same(list.Items[0].Tag, op);
                op.Limit_dB = 0.25;
                op.UseSplitter = true;
                save.PerformClick();
                // The file name is the operation name followed directly by serial.csv.
                string file = Path.Combine(host.Config.Directory, "Power Flatnessserial.csv");
                string[] saved = File.ReadAllLines(file);
                Assert.Contains("Limit_dB,0.25", saved);
                Assert.Contains("UseSplitter,True", saved);
                Assert.Contains("StartFrequency_MHz,1000", saved);
                // There is one Name,value line per property, unchanged defaults included, but none
                // for OperationName.
                Assert.DoesNotContain(saved, line => line.StartsWith("OperationName,"));

                op.Limit_dB = 2;
                op.UseSplitter = false;
                recall.PerformClick();
                Assert.Equal(0.25, op.Limit_dB);
                Assert.True(op.UseSplitter);

                File.Delete(file);
                op.Limit_dB = 2;
                recall.PerformClick();
                // With the file gone, recall is not an error and leaves Limit_dB as it was.
                Assert.Equal(2, op.Limit_dB);
            }
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void RecallSetsWholeNumberProperties()
    {
        using (Form window = new Form())
        {
            SplitContainer split = ShowProperties(window, new Host());
            ((ListView)split.Panel1.Controls[0]).Items[0].Selected = true;
            FlagsOp op = (FlagsOp)((PropertyGrid)split.Panel2.Controls["propertyGrid1"]).SelectedObject;
            ((Button)split.Panel2.Controls["SaveState"]).PerformClick();
            // Count was saved at its default of 3, so recall must parse it back into an int.
            op.Count = 1;
            ((Button)split.Panel2.Controls["RecallState"]).PerformClick();
            Assert.Equal(3, op.Count);
        }
    }
}
