using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        new Host(module);
        ((StandInSourceAdjustment)module.Drivers.GetSubmodule("Source")).AbusLevels["BAND1_DET"] = 1.5;
        TreeView tree = (TreeView)((RecordView)module.Panels["Test Record"]).Controls[0];
        Assert.Equal(new[] { "1   Level Adjustment" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));

        module.Perform(1, new object[0]);
        module.Perform(2, new object[0]);
        Assert.Equal("2   Power Flatness", tree.Nodes["2"].Text);
        Assert.Equal(new[] { 2, 2, 2, 2 }, tree.Nodes["2"].Nodes.Cast<TreeNode>().Select(n => n.ImageIndex));
        TreeNode level = tree.Nodes["1"];
        Assert.Equal(new[] { 2, 0, 2, 0 }, level.Nodes.Cast<TreeNode>().Select(n => n.ImageIndex));

        module.Perform(1, new object[0]);
        Assert.Equal(4, level.Nodes.Count);
    }

    [Fact]
    public void MeasurementPropertiesAreSavedAndRecalled()
    {
        ExampleModule module = new ExampleModule();
        Host host = new Host(module);
        host.Config.Directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(host.Config.Directory);
        using (Form window = new Form())
        {
            MeasurementPropertiesControl control = new MeasurementPropertiesControl();
            control.ParentModule = module;
            window.Controls.Add(control);
            window.Show();
            SplitContainer split = (SplitContainer)control.Controls[0];
            ListView list = (ListView)split.Panel1.Controls[0];
            PropertyGrid grid = (PropertyGrid)split.Panel2.Controls["propertyGrid1"];
            Button save = (Button)split.Panel2.Controls["SaveState"];
            Button recall = (Button)split.Panel2.Controls["RecallState"];
            Assert.Equal(new[] { "Power Flatness" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));

            list.Items[0].Selected = true;
            PowerFlatness op = (PowerFlatness)grid.SelectedObject;
            Assert.Same(list.Items[0].Tag, op);
            op.Limit_dB = 0.25;
            op.UseSplitter = true;
            save.PerformClick();
            string file = Path.Combine(host.Config.Directory, "Power Flatnessserial.csv");
            string[] saved = File.ReadAllLines(file);
            Assert.Contains("Limit_dB,0.25", saved);
            Assert.Contains("UseSplitter,True", saved);
            Assert.Contains("StartFrequency_MHz,1000", saved);
            Assert.DoesNotContain(saved, line => line.StartsWith("OperationName,"));

            op.Limit_dB = 2;
            op.UseSplitter = false;
            recall.PerformClick();
            Assert.Equal(0.25, op.Limit_dB);
            Assert.True(op.UseSplitter);

            File.Delete(file);
            op.Limit_dB = 2;
            recall.PerformClick();
            Assert.Equal(2, op.Limit_dB);
        }
    }
}
