using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Agilent.CalTest.ModuleCommon;
using Agilent.CalTest.Common.BaseTypes;
using Agilent.TMDeveloper.ComponentModel.Services;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Common;
using System.Reflection;
using System.IO;
using System.Globalization;

namespace Agilent.CalTest.Common
{
    /// <summary>
    /// Control to replace the PowerSensorCalibration Form
    /// The control consists of a list of measurements,
    /// a property grid, and save and recall buttons
    /// The list of measurements will be populated by
    /// the measurement operations of the parent module.
    /// The property grid will populated based on the
    /// measurement selected in the measurement list.
    /// </summary>
    public class MeasurementPropertiesControl : UserControl
    {
        /// <summary>
        /// The list holds one item per measurement operation of the parent module; each item's Tag
        /// carries the algorithm object shown in the grid.
        /// </summary>
        private SplitContainer splitContainer1;
        private ListView listView1;
        private PropertyGrid propertyGrid1;
        private Button SaveState;
        private Button RecallState;

        /// <summary>
        /// Public field; the save and recall handlers shown here build their path from the
        /// configuration working directory instead of reading this value.
        /// </summary>
        public string mPropFilePath;
        private CalTestModule mParent; 

        private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Initializes a new instance of the MeasurementPropertiesControl class.
		/// </summary>
		public MeasurementPropertiesControl()
		{
            // Call the InitializeComponent() method to create the child controls.
            InitializeComponent(); 
            //subscribe for proeprty change so save and recall button status is set properly
            propertyGrid1.SelectedObjectsChanged += new EventHandler(propertyGrid1_SelectedObjectsChanged); 
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.splitContainer1 = new SplitContainer();
            this.listView1 = new ListView();
            this.RecallState = new Button();
            this.SaveState = new Button();
            this.propertyGrid1 = new PropertyGrid();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Location = new Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.listView1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.RecallState);
            this.splitContainer1.Panel2.Controls.Add(this.SaveState);
            this.splitContainer1.Panel2.Controls.Add(this.propertyGrid1);
            this.splitContainer1.Size = new Size(472, 403);
            this.splitContainer1.SplitterDistance = 157;
            this.splitContainer1.TabIndex = 0;
            // 
            // listView1
            // 
            this.listView1.Dock = DockStyle.Fill;
            this.listView1.Location = new Point(0, 0);
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.ShowGroups = false;
            this.listView1.Size = new Size(157, 403);
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = View.List;
            this.listView1.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(this.listView1_ItemSelectionChanged);
            // 
            // RecallState
            // 
            this.RecallState.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.RecallState.BackColor = SystemColors.GradientActiveCaption;
            this.RecallState.Location = new Point(149, 349);
            this.RecallState.Name = "RecallState";
            this.RecallState.Size = new Size(66, 41);
            this.RecallState.TabIndex = 2;
            this.RecallState.Text = "RECALL";
            this.RecallState.Enabled = false;
            this.RecallState.UseVisualStyleBackColor = false;
            this.RecallState.Click += new EventHandler(this.RecallState_Click);
            // 
            // SaveState
            // 
            this.SaveState.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.SaveState.BackColor = SystemColors.GradientActiveCaption;
            this.SaveState.Location = new Point(247, 352);
            this.SaveState.Name = "SaveState";
            this.SaveState.Size = new Size(47, 38);
            this.SaveState.TabIndex = 1;
            this.SaveState.Text = "SAVE";
            this.SaveState.Enabled = false;
            this.SaveState.UseVisualStyleBackColor = false;
            this.SaveState.Click += new EventHandler(this.SaveState_Click);
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Dock = DockStyle.Fill;
            this.propertyGrid1.Location = new Point(0, 0);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Size = new Size(311, 403);
            this.propertyGrid1.TabIndex = 0;
            // 
            // MeasurementPropertiesControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "MeasurementPropertiesControl";
            this.Size = new Size(472, 403);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// carries out the save and recall buttons enable/disable logic 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void propertyGrid1_SelectedObjectsChanged(object sender, EventArgs e)
        {
            //verify status of the buttons
            if (this.propertyGrid1.SelectedObject == null)
            {
                // With nothing selected both buttons are disabled, because their handlers cast and
                // dereference the selected object without a null check.
                this.RecallState.Enabled = false;
                this.SaveState.Enabled = false;
            }
            else
            {
                this.RecallState.Enabled = true;
                this.SaveState.Enabled = true;
            }
        }

        /// <summary>
        /// sets the parent pointer for the control; if the parent 
        /// is set to non-empty, then the control recreates itself,
        /// and subscribes for OperationComplete events
        /// </summary>
        public CalTestModule ParentModule
        {
            // Write-only property. Assigning the module already held does nothing; assigning
            // another drops the old module's subscription, and null keeps the current list.
            set 
            {
                if (mParent != value)
                {
                    if (mParent != null)
                        mParent.OperationComplete -= new OperationStateDelegate(mParent_OperationComplete);
                    mParent = value;
                    if (mParent != null)
                    {
                        RecreateControl();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the list from the parent's measurement operations. Precondition: mParent is not
        /// null, since the loop dereferences it without a check.
        /// </summary>
        private void RecreateControl()
        {
            // Callers such as OperationComplete may run on a worker thread, so the rebuild is
            // marshalled to the UI thread before any control is touched.
            if (listView1.InvokeRequired)
            {
                // The following method calls RecreateControl() on the main UI thread
                // with no parameters
                listView1.Invoke(new VoidDelegate(RecreateControl));
            }
            else
            {
                // remove older subscriptions
                if (mParent != null) 
                    mParent.OperationComplete -=new OperationStateDelegate(mParent_OperationComplete);

                // Clearing the grid selection first fires SelectedObjectsChanged, which disables
                // Save and Recall until a new item is picked.
                this.listView1.Items.Clear();
                this.propertyGrid1.SelectedObject = null;
                this.propertyGrid1.Refresh();

                //create a list of measurement names and insert to
                //the list view
                foreach (int opID in mParent.GetOperationIDs(OperationTypeEnum.Measurement))
                {
                    // Name and Text both hold the operation name, so the name can also serve as a
                    // key for Items lookups.
                    ListViewItem item = new ListViewItem();
                    item.Name = mParent.GetOperationName(opID);
                    item.Text = mParent.GetOperationName(opID);
                    item.Tag = mParent.GetCalTestAlgorithm(opID);
                    listView1.Items.Add(item);
                }
  
                //set the property grid to null
                this.propertyGrid1.SelectedObject = null;
                //subscribe for OperationComplete events of this cal test module instance
                mParent.OperationComplete += new OperationStateDelegate(mParent_OperationComplete);
            }
        }

        /// <summary>
        /// handles the OperationComplete events from the 
        /// configurator, and recreates the control
        /// </summary>
        /// <param name="operationID"></param>
        private void mParent_OperationComplete(int operationID)
        {
            // Any completed operation rebuilds the whole list and drops the grid selection, so
            // edits not yet saved to file are lost from view.
            RecreateControl();
        }


        /// <summary>
        /// Deselection also raises this event; because only a non-null Tag is checked, the grid
        /// keeps showing the last selected item.
        /// </summary>
        private void listView1_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if ((e.Item!=null)&&(e.Item.Tag != null))
            {
                //set the Items's tag to the property grid
                this.propertyGrid1.SelectedObject = e.Item.Tag;
            }
        }

        /// <summary>
        /// Recall reads "&lt;WorkingDirectory&gt;\&lt;OperationName&gt;serial.csv", one
        /// "PropertyName,Value" pair per line, as written by SaveState_Click.
        /// </summary>
        private void RecallState_Click(object sender, EventArgs e)
        {
            TmrMeasurementModule tmp = (TmrMeasurementModule)this.propertyGrid1.SelectedObject;
            IConfigurationService config = (IConfigurationService)mParent.GetService(typeof (IConfigurationService));

            //recall policy:::
            //1) if no file, then do nothing
            //2) Read states from file ... please note that the file HAS to be in the specified format and
            //   any error on this and everything stops from there ...

            if (File.Exists(config.WorkingDirectory + "\\" + tmp.OperationName + "serial.csv"))
            {
                StreamReader sr = new StreamReader(config.WorkingDirectory + "\\" + tmp.OperationName + "serial.csv");

                string nextStateLine;
                string[] cells;
                PropertyInfo prop;

                // The first line that fails to parse, names an unknown property, or holds an
                // unconvertible value ends the recall; lines already applied stay applied.
                try
                {
                    do
                    {
                        nextStateLine = sr.ReadLine();
                        cells = nextStateLine.Split(new char[] { ',' }, 2);

                        prop = this.propertyGrid1.SelectedObject.GetType().GetProperty(cells[0]);
                        // Read-only properties in the file are skipped silently.
                        if (prop.CanWrite)
                        {
                            if (prop.PropertyType.IsEnum)
                            {
                                // Enum names are matched without regard to case.
                                prop.SetValue(this.propertyGrid1.SelectedObject, Enum.Parse(prop.PropertyType, cells[1], true), null);
                            }
                            else if (prop.PropertyType == typeof(bool))
                            {
                                prop.SetValue(this.propertyGrid1.SelectedObject, Convert.ToBoolean(cells[1]), null);
                            }
                            else if (prop.PropertyType.IsValueType)
                            {
                                // Every other value type is converted to the property's own type.
                                prop.SetValue(this.propertyGrid1.SelectedObject, Convert.ChangeType(cells[1], prop.PropertyType, CultureInfo.InvariantCulture), null);
                            }
                            else if (prop.PropertyType == typeof(string))
                                prop.SetValue(this.propertyGrid1.SelectedObject, cells[1], null);
                        }

                    } while (!sr.EndOfStream);
                    sr.Close();
                }
                catch
                {
                    //recall failed
                    sr.Close();
                }

                // The grid caches displayed values, so it is refreshed after properties are set
                // through reflection.
                this.propertyGrid1.Refresh(); //and make new changes visible
            }
        }

        /// <summary>
        /// Save writes every writable property marked with a Browsable attribute, whatever its
        /// value, as "Name,Value"; properties whose value is null are left out.
        /// </summary>
        private void SaveState_Click(object sender, EventArgs e)
        {
            TmrMeasurementModule tmp = (TmrMeasurementModule)this.propertyGrid1.SelectedObject;
            IConfigurationService config = (IConfigurationService)mParent.GetService(typeof (IConfigurationService));

            //save policy
            //1)write all properties into the file:name.csv
            FileStream fs = new FileStream(config.WorkingDirectory + "\\" + tmp.OperationName + "serial.csv", FileMode.OpenOrCreate);
            // OpenOrCreate keeps old bytes, so truncating is needed to avoid leftover lines from a
            // longer earlier file.
            fs.SetLength(0); //overwrite all stuff in filestream
            fs.Position = 0;

            StreamWriter sw = new StreamWriter(fs);

            PropertyInfo[] props = tmp.GetType().GetProperties();

            foreach (PropertyInfo prop in props)
            {
                if (prop.GetCustomAttributes(typeof(BrowsableAttribute), false).Length > 0 && prop.CanWrite)
                {
                    if (prop.GetValue(tmp, null) != null)
                        sw.WriteLine(prop.Name + "," + Convert.ToString(prop.GetValue(tmp, null), CultureInfo.InvariantCulture)); //column format!!!!
                }
            }
            //2) flush filestream and close it

            sw.Flush();
            // Closing the writer also closes the underlying FileStream.
            sw.Close();
        }

    }
}
