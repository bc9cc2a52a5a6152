/*
 * Reads a DT.SCR download script, from the D: drive or else the C: drive, and collects the names
 * of nodes whose lines declare a controller, workstation or CIOC type. When Generate is clicked,
 * it writes a text file with one line per node and checked parameter, in the form NAME/PARAM.CV.
 * Each node type takes its parameters from its own tab's checked list. The tabs are found by index
 * 0, 1 and 2, so the tab order set in InitializeComponent must match the controller, workstation
 * and CIOC lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace OPCWatchEm
{
    public class frmGenerator : Form
    {
	    #region Generator
	    public frmGenerator()
	    {
		    InitializeComponent();
	    }


        private void cbCtrlFreTim_CheckedChanged(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Parses the script, asks for a file name, then builds and writes the path list. A parse
        /// failure, such as a matching line with too few characters, throws out of this handler
        /// before the dialog opens.
        /// </summary>
        private void btnGenerateAll_Click(object sender, EventArgs e)
        {
            List<string> controllers = new List<string>();
            List<string> workstations = new List<string>();
            List<string> cIOCs = new List<string>();
            List<string> paths = new List<string>();

            string document = null;
            try
            {
                // FileNotFoundException and DirectoryNotFoundException derive from IOException, so
                // they must be caught before it. Any of the three sends control to the C: path. A
                // second failure there shows a message and leaves document null.
                document = File.ReadAllText("D:\\DeltaV\\DVDATA\\download\\DT.SCR");
            }
            catch (System.IO.FileNotFoundException)
            {
                try
                {
                    document = File.ReadAllText("C:\\DeltaV\\DVDATA\\download\\DT.SCR");
                }
                catch (System.IO.FileNotFoundException)
                {
                    MessageBox.Show("Could not locate DT.SCR.");
                }
                catch (System.IO.DirectoryNotFoundException)
                {
                    MessageBox.Show("Could not locate DT.SCR.");
                }
                catch (System.IO.IOException)
                {
                    MessageBox.Show("Could not locate DT.SCR.");
                }
            }
            catch (System.IO.DirectoryNotFoundException)
            {
                try {
                    document = File.ReadAllText("C:\\DeltaV\\DVDATA\\download\\DT.SCR");
                }
                catch (System.IO.FileNotFoundException)
                {
                    MessageBox.Show("Could not locate DT.SCR.");
                }
                catch (System.IO.DirectoryNotFoundException)
                {
                    MessageBox.Show("Could not locate DT.SCR.");
                }
                catch (System.IO.IOException)
                {
                    MessageBox.Show("Could not locate DT.SCR.");
                }
            }
            catch (System.IO.IOException)
            {
                try {
                    document = File.ReadAllText("C:\\DeltaV\\DVDATA\\download\\DT.SCR");
                }
                catch (System.IO.FileNotFoundException)
                {
                    MessageBox.Show("Could not locate DT.SCR.");
                }
                catch (System.IO.DirectoryNotFoundException)
                {
                    MessageBox.Show("Could not locate DT.SCR.");
                }
                catch (System.IO.IOException)
                {
                    MessageBox.Show("Could not locate DT.SCR.");
                }
            }

            // With no document, all three lists stay empty, but the dialog still opens and an
            // empty file can be written.
            if(document!=null)
            { 
                // A device line reads e.g. NODE NAME='CTRL1' TYPE=CTRL: its name stands between the
                // first and second '=', before the 5 characters " TYPE".
                string[] splitDoc = document.Split(new char[] { '\n' });
                string retVal = null;
                foreach (string line in splitDoc)
                {
                    if (line != null)
                    {
                        // These are substring tests, so a type that merely starts with these
                        // letters also counts, for example TYPE=CTRLX. The three tests are
                        // separate ifs, so one line could be added to more than one list.
                        if(line.Contains("TYPE=CTRL") || line.Contains("TYPE=PKCTRL") || line.Contains("TYPE=SISCTRL"))
                        {
                            // Takes the text between the first and second '=' on a matching
                            // line, then drops its last 5 characters, which must be " TYPE"; a
                            // line whose text there is under 5 characters throws here.
                            retVal = line.Split(new char[] { '=' })[1];
                            retVal = retVal.Remove(retVal.Length - 5);
                            // Trace: "'CTRL1' TYPE" loses five characters to give "'CTRL1'", then
                            // the quotes are trimmed to give CTRL1.
                            retVal = retVal.Trim(new char[] { '\'' });
                            retVal = retVal.Trim();
                            controllers.Add(retVal);
                        }
                        if(line.Contains("TYPE=WS"))
                        {
                            retVal = line.Split(new char[] { '=' })[1];
                            retVal = retVal.Remove(retVal.Length - 5);
                            retVal = retVal.Trim(new char[] { '\'' });
                            retVal = retVal.Trim();
                            workstations.Add(retVal);
                        }
                        if(line.Contains("TYPE=CIOC"))
                        {
                            retVal = line.Split(new char[] { '=' })[1];
                            retVal = retVal.Remove(retVal.Length - 5);
                            retVal = retVal.Trim(new char[] { '\'' });
                            retVal = retVal.Trim();
                            cIOCs.Add(retVal);
                        }
                    }
                }
            }

            fdGenerator.Filter = "Text (*.txt)|*.txt";
            fdGenerator.FileName = "Paths";

	        // Name file based off of the items checked on the selected tab
	        foreach(string name in tcGenerator.SelectedTab.Controls.OfType<CheckedListBox>().Single().CheckedItems)
		        fdGenerator.FileName += "-" + name.Replace ('/', '-');
	        // Single() throws unless the selected tab holds exactly one CheckedListBox. With the
	        // Controller tab selected and NVM/OInteg and FreMem checked, the name becomes
	        // Paths-NVM-OInteg-FreMem.txt, because '/' is replaced so it doesn't act as a folder
	        // separator.
	        fdGenerator.FileName += ".txt";

	        // On Cancel, nothing is written and the parsed names are dropped.
	        if (fdGenerator.ShowDialog() == DialogResult.OK)
	        {
		        if (controllers != null)
		        {
                    // SelectTab changes SelectedTab, so that page's checked items are read. As a
                    // side effect, the form is left showing the CIOC tab afterwards.
                    tcGenerator.SelectTab(0);
			        foreach(string ctrl in controllers)
			        {
				        foreach(string checkedIt in tcGenerator.SelectedTab.Controls.OfType<CheckedListBox>().Single().CheckedItems)
				        {
					        // Only the parameter is upper-cased, and the node name keeps the case
					        // it had in the file. Lines come node by node. For CTRL1 and CTRL2
					        // with FreMem and NVM/OInteg checked, the output is CTRL1/FREMEM.CV,
					        // CTRL1/NVM/OINTEG.CV, CTRL2/FREMEM.CV, CTRL2/NVM/OINTEG.CV.
					        paths.Add(ctrl + "/" + checkedIt.ToUpper() + ".CV");
				        }
			        }
                }
            
                if (workstations != null)
                {
                    tcGenerator.SelectTab(1);
                    foreach (string workstation in workstations)
                    {
                        foreach (string checkedIt in tcGenerator.SelectedTab.Controls.OfType<CheckedListBox>().Single().CheckedItems)
                        {
                            paths.Add(workstation + "/" + checkedIt.ToUpper() + ".CV");
                        }
                    }
                }

                if (cIOCs != null)
                {
                    tcGenerator.SelectTab(2);
                    foreach (string cIOC in cIOCs)
                    {
                        foreach (string checkedIt in tcGenerator.SelectedTab.Controls.OfType<CheckedListBox>().Single().CheckedItems)
                        {
                            paths.Add(cIOC + "/" + checkedIt.ToUpper() + ".CV");
                        }
                    }
                }

                // WriteAllLines replaces any existing file at the chosen path.
                File.WriteAllLines(fdGenerator.FileName, paths);
	        }
        }

	    /// <summary>
	    /// InitializeComponent never assigns components, so the check is skipped and base.Dispose
	    /// releases the child controls.
	    /// </summary>
	    protected override void Dispose(bool disposing)
	    {
		    if (disposing && (components != null))
		    {
			    components.Dispose();
		    }
		    base.Dispose(disposing);
	    }

        private System.Windows.Forms.TabControl tcGenerator;
	    private System.Windows.Forms.TabPage tabController;
	    private System.Windows.Forms.TabPage tabWorkstation;
	    private System.Windows.Forms.SaveFileDialog fdGenerator;
	    private System.Windows.Forms.Button btnGenerateAll;
        private System.Windows.Forms.CheckedListBox cLBWorkstation;
        private System.Windows.Forms.CheckedListBox cLBController;
        private System.Windows.Forms.TabPage tpCIOC;
        private System.Windows.Forms.CheckedListBox cLBCIOC;
        private System.ComponentModel.IContainer components = null;
	    #endregion

        /// <summary>
        /// Adding the tab pages to tcGenerator in this order sets the indices 0, 1 and 2 that the
        /// click handler selects. The item strings become the parameter part of each written path.
        /// </summary>
        private void InitializeComponent()
        {
	        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmGenerator));
	        this.tcGenerator = new System.Windows.Forms.TabControl();
	        this.tabController = new System.Windows.Forms.TabPage();
	        this.cLBController = new System.Windows.Forms.CheckedListBox();
	        this.tabWorkstation = new System.Windows.Forms.TabPage();
	        this.cLBWorkstation = new System.Windows.Forms.CheckedListBox();
	        this.tpCIOC = new System.Windows.Forms.TabPage();
	        this.cLBCIOC = new System.Windows.Forms.CheckedListBox();
	        this.fdGenerator = new System.Windows.Forms.SaveFileDialog();
	        this.btnGenerateAll = new System.Windows.Forms.Button();
	        this.tcGenerator.SuspendLayout();
	        this.tabController.SuspendLayout();
	        this.tabWorkstation.SuspendLayout();
	        this.tpCIOC.SuspendLayout();
	        this.SuspendLayout();
	        // 
	        // tcGenerator
	        // 
	        this.tcGenerator.Controls.Add(this.tabController);
	        this.tcGenerator.Controls.Add(this.tabWorkstation);
	        this.tcGenerator.Controls.Add(this.tpCIOC);
	        this.tcGenerator.Location = new System.Drawing.Point(13, 42);
	        this.tcGenerator.Name = "tcGenerator";
	        this.tcGenerator.SelectedIndex = 0;
	        this.tcGenerator.Size = new System.Drawing.Size(284, 258);
	        this.tcGenerator.TabIndex = 0;
	        // 
	        // tabController
	        // 
	        this.tabController.Controls.Add(this.cLBController);
	        this.tabController.Location = new System.Drawing.Point(4, 22);
	        this.tabController.Name = "tabController";
	        this.tabController.Padding = new System.Windows.Forms.Padding(3);
	        this.tabController.Size = new System.Drawing.Size(276, 232);
	        this.tabController.TabIndex = 0;
	        this.tabController.Text = "Controller";
	        this.tabController.UseVisualStyleBackColor = true;
	        // 
	        // cLBController
	        // 
	        this.cLBController.CheckOnClick = true;
	        this.cLBController.Dock = System.Windows.Forms.DockStyle.Fill;
	        this.cLBController.FormattingEnabled = true;
	        this.cLBController.Items.AddRange(new object[] {
            "OInteg",
            "NVM/OInteg",
            "NVM/ColdStrtSrc",
            "FreMem",
            "FreTim",
            "SNum",
            "SwRev",
            "HwRev",
            "Redu/PAvail"});
	        this.cLBController.Location = new System.Drawing.Point(3, 3);
	        this.cLBController.Name = "cLBController";
	        this.cLBController.Size = new System.Drawing.Size(270, 226);
	        this.cLBController.TabIndex = 9;
	        // 
	        // tabWorkstation
	        // 
	        this.tabWorkstation.Controls.Add(this.cLBWorkstation);
	        this.tabWorkstation.Location = new System.Drawing.Point(4, 22);
	        this.tabWorkstation.Name = "tabWorkstation";
	        this.tabWorkstation.Padding = new System.Windows.Forms.Padding(3);
	        this.tabWorkstation.Size = new System.Drawing.Size(276, 232);
	        this.tabWorkstation.TabIndex = 1;
	        this.tabWorkstation.Text = "Workstation";
	        this.tabWorkstation.UseVisualStyleBackColor = true;
	        // 
	        // cLBWorkstation
	        // 
	        this.cLBWorkstation.CheckOnClick = true;
	        this.cLBWorkstation.Dock = System.Windows.Forms.DockStyle.Fill;
	        this.cLBWorkstation.FormattingEnabled = true;
	        this.cLBWorkstation.Items.AddRange(new object[] {
            "OInteg",
            "SwRev",
            "FreDisk",
            "FreMem",
            "NTPStatus",
            "NTPServer",
            "NTPOffset"});
	        this.cLBWorkstation.Location = new System.Drawing.Point(3, 3);
	        this.cLBWorkstation.Name = "cLBWorkstation";
	        this.cLBWorkstation.Size = new System.Drawing.Size(270, 226);
	        this.cLBWorkstation.TabIndex = 7;
	        // 
	        // tpCIOC
	        // 
	        this.tpCIOC.Controls.Add(this.cLBCIOC);
	        this.tpCIOC.Location = new System.Drawing.Point(4, 22);
	        this.tpCIOC.Name = "tpCIOC";
	        this.tpCIOC.Padding = new System.Windows.Forms.Padding(3);
	        this.tpCIOC.Size = new System.Drawing.Size(276, 232);
	        this.tpCIOC.TabIndex = 2;
	        this.tpCIOC.Text = "CIOC";
	        this.tpCIOC.UseVisualStyleBackColor = true;
	        // 
	        // cLBCIOC
	        // 
	        this.cLBCIOC.CheckOnClick = true;
	        this.cLBCIOC.Dock = System.Windows.Forms.DockStyle.Fill;
	        this.cLBCIOC.FormattingEnabled = true;
	        this.cLBCIOC.Items.AddRange(new object[] {
            "OInteg",
            "FreMem",
            "FreTim",
            "SNum",
            "SwRev",
            "HwRev",
            "Pri24VSupply",
            "Sec24VSupply"});
	        this.cLBCIOC.Location = new System.Drawing.Point(3, 3);
	        this.cLBCIOC.Name = "cLBCIOC";
	        this.cLBCIOC.Size = new System.Drawing.Size(270, 226);
	        this.cLBCIOC.TabIndex = 8;
	        // 
	        // btnGenerateAll
	        // 
	        this.btnGenerateAll.Location = new System.Drawing.Point(17, 13);
	        this.btnGenerateAll.Name = "btnGenerateAll";
	        this.btnGenerateAll.Size = new System.Drawing.Size(75, 23);
	        this.btnGenerateAll.TabIndex = 1;
	        this.btnGenerateAll.Text = "Generate";
	        this.btnGenerateAll.UseVisualStyleBackColor = true;
	        this.btnGenerateAll.Click += new System.EventHandler(this.btnGenerateAll_Click);
	        // 
	        // frmGenerator
	        // 
	        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
	        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
	        this.ClientSize = new System.Drawing.Size(309, 312);
	        this.Controls.Add(this.btnGenerateAll);
	        this.Controls.Add(this.tcGenerator);
	        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
	        this.Name = "frmGenerator";
	        this.Text = "Generate Paths";
	        this.tcGenerator.ResumeLayout(false);
	        this.tabController.ResumeLayout(false);
	        this.tabWorkstation.ResumeLayout(false);
	        this.tpCIOC.ResumeLayout(false);
	        this.ResumeLayout(false);

        }

    }
}
