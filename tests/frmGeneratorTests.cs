/*
 * Drives frmGenerator through real message loops to check three things: its tabs, the path files
 * it writes, and the messages it shows when no script can be read. Each test gets a fresh random
 * temporary folder as its working directory, and the save dialog's remembered folder is cleared,
 * so scripts written under drive-named subfolders and the saved output both land there. Dispose
 * restores the old directory and deletes the folder. Generate checks items, picks a tab and clicks
 * the form's single top-level button, while a timer answers each dialog that opens and records
 * message box text into messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace OPCWatchEm.Tests
{
    public class frmGeneratorTests : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can put the working directory back after the test.
        /// </summary>
        private readonly string home = Environment.CurrentDirectory;
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// Filled by the timer in Generate with each message box text, in the order the boxes
        /// appeared.
        /// </summary>
        private readonly List<string> messages = new List<string>();

        public frmGeneratorTests()
        {
            Directory.CreateDirectory(folder);
            // Relative paths now resolve inside the temporary folder, so drive-named folders such
            // as "C:" made here are the ones the tests expect the form to read.
            Environment.CurrentDirectory = folder;
            ForgetLastFolder();
        }

        public void Dispose()
        {
            ForgetLastFolder();
            Environment.CurrentDirectory = home;
            // Recursive delete, because tests leave script folders and output files behind.
            Directory.Delete(folder, true);
        }

        // Mono's file dialog opens in the folder it last saved to, kept in ~/.mono/mwf_config; forgotten,
        // it opens in the working directory as on a first start, and no deleted test folder is kept.
        private static void ForgetLastFolder()
        {
            // The config type is internal, so it is found by name and its static method is invoked
            // with a null target.
            typeof(Form).Assembly.GetType("System.Windows.Forms.MWFConfig").GetMethod("RemoveAllClassValues")
                .Invoke(null, new object[] { "FileDialog" });
        }

        [Fact]
        public void StartShowsGeneratePathsWithItsThreeTabs()
        {
            frmGenerator form = new frmGenerator();
            string title = null;
            string tabs = null;
            form.Shown += (sender, e) =>
            {
                title = form.Text;
                TabControl tcGenerator = form.Controls.OfType<TabControl>().Single();
                tabs = string.Join(" | ", tcGenerator.TabPages.Cast<TabPage>().Select(tab => tab.Text + ": "
                    + string.Join(",", tab.Controls.OfType<CheckedListBox>().Single().Items.Cast<string>())));
                form.Close();
            };
            // Application.Run blocks until the Shown handler closes the form, so title and tabs
            // are set by the time the asserts run.
            Application.Run(form);

            Assert.Equal("Generate Paths", title);
            Assert.Equal("Controller: OInteg,NVM/OInteg,NVM/ColdStrtSrc,FreMem,FreTim,SNum,SwRev,HwRev,Redu/PAvail"
                + " | Workstation: OInteg,SwRev,FreDisk,FreMem,NTPStatus,NTPServer,NTPOffset"
                + " | CIOC: OInteg,FreMem,FreTim,SNum,SwRev,HwRev,Pri24VSupply,Sec24VSupply", tabs);
        }

        [Fact]
        public void GenerateWritesEachDeviceWithTheCheckedItemsOfItsTab()
        {
            WriteScript("C", "REM sample", "NODE NAME='WS1' TYPE=WS", "NODE NAME='CTRL1' TYPE=CTRL",
                "NODE NAME='CIOC1' TYPE=CIOC", "NODE NAME='PK1' TYPE=PKCTRL", "NODE NAME='SIS1' TYPE=SISCTRL", "END");

            // Controller items are expected for CTRL, PKCTRL and SISCTRL nodes and Workstation
            // items for WS, each upper-cased with ".CV" appended. CIOC1 gets nothing because no
            // CIOC item is checked. The file name joins the selected tab's checked items, with
            // slashes turned into dashes.
            Generate("Save", 0, "Controller/NVM/ColdStrtSrc", "Controller/Redu/PAvail", "Workstation/SwRev");

            Assert.Empty(messages);
            Assert.Equal(new[] { "CTRL1/NVM/COLDSTRTSRC.CV", "CTRL1/REDU/PAVAIL.CV", "PK1/NVM/COLDSTRTSRC.CV",
                "PK1/REDU/PAVAIL.CV", "SIS1/NVM/COLDSTRTSRC.CV", "SIS1/REDU/PAVAIL.CV", "WS1/SWREV.CV" },
                File.ReadAllLines(Path.Combine(folder, "Paths-NVM-ColdStrtSrc-Redu-PAvail.txt")));
        }

        [Fact]
        public void GenerateReadsTheDDriveCopyBeforeTheCDriveCopy()
        {
            WriteScript("D", "NODE NAME='CIOC4' TYPE=CIOC");
            WriteScript("C", "NODE NAME='CIOC3' TYPE=CIOC");

            // With tab 2 selected and only OInteg checked, the expected file is Paths-OInteg.txt.
            Generate("Save", 2, "CIOC/OInteg");

            Assert.Equal(new[] { "CIOC4/OINTEG.CV" }, File.ReadAllLines(Path.Combine(folder, "Paths-OInteg.txt")));
        }

        [Fact]
        public void GenerateWithNoReadableScriptSaysSoAndCancelWritesNothing()
        {
            // The D: download folder exists but holds no DT.SCR, and there is no C: copy at all.
            Directory.CreateDirectory(Path.Combine(folder, "D:", "DeltaV", "DVDATA", "download"));

            Generate("Cancel", 0, "Controller/OInteg");
            // A C: copy held open with no sharing fails to read with a plain IOException.
            WriteScript("C", "NODE NAME='CTRL1' TYPE=CTRL");
            using (File.Open(Path.Combine(folder, "C:", "DeltaV", "DVDATA", "download", "DT.SCR"), FileMode.Open,
                FileAccess.Read, FileShare.None))
                Generate("Cancel", 0, "Controller/OInteg");

            // One message for each Generate call.
            Assert.Equal(new[] { "Could not locate DT.SCR.", "Could not locate DT.SCR." }, messages);
            // Cancel was pressed both times, so no output file may appear.
            Assert.Empty(Directory.GetFiles(folder));
        }

        private void WriteScript(string drive, params string[] lines)
        {
            string download = Path.Combine(folder, drive + ":", "DeltaV", "DVDATA", "download");
            Directory.CreateDirectory(download);
            // Lines end in CRLF, including the last one.
            File.WriteAllText(Path.Combine(download, "DT.SCR"), string.Join("\r\n", lines) + "\r\n");
        }

        // Checks "Tab/Item" entries, selects a tab, presses Generate and answers the save dialog with the
        // button named by answer; message boxes are read and closed with OK.
        private void Generate(string answer, int selectedTab, params string[] checks)
        {
            frmGenerator form = new frmGenerator();
            TabControl tcGenerator = form.Controls.OfType<TabControl>().Single();
            foreach (string check in checks)
            {
                // The tab is found by its text followed by a slash; Single throws if no tab or
                // more than one tab matches.
                TabPage tab = tcGenerator.TabPages.Cast<TabPage>().Single(page => check.StartsWith(page.Text + "/"));
                CheckedListBox list = tab.Controls.OfType<CheckedListBox>().Single();
                list.SetItemChecked(list.Items.IndexOf(check.Substring(tab.Text.Length + 1)), true);
            }
            tcGenerator.SelectedIndex = selectedTab;

            // A Windows Forms timer ticks on the UI thread, and modal dialogs pump messages, so
            // ticks still run while PerformClick waits inside a dialog.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                // ToList takes a snapshot first, because clicking a button closes forms and
                // changes OpenForms.
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(open => open != form && open.Visible).ToList())
                {
                    // Mono's message box draws its text itself, holding it only in this field.
                    FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text != null)
                        messages.Add((string)text.GetValue(dialog));
                    // Message boxes get OK; any other dialog, such as the save dialog, gets the
                    // button named by answer.
                    FindButton(dialog, text != null ? "OK" : answer).PerformClick();
                }
            };
            form.Shown += (sender, e) =>
            {
                // The timer must start before the click, since the click does not return until
                // every dialog it opens is closed.
                timer.Start();
                form.Controls.OfType<Button>().Single().PerformClick();
                timer.Stop();
                form.Close();
            };
            Application.Run(form);
        }

        private static Button FindButton(Control parent, string text)
        {
            foreach (Control control in parent.Controls)
            {
                Button button = control as Button ?? FindButton(control, text);
                // Ampersands are stripped so mnemonic captions such as "&Save" match plain text;
                // the search goes depth first and returns null when nothing matches.
                if (button != null && button.Text.Replace("&", "") == text)
                    return button;
            }
            return null;
        }
    }
}
