using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace OPCWatchEm.Tests
{
    public class frmGeneratorTests
    {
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
            Application.Run(form);

            Assert.Equal("Generate Paths", title);
            Assert.Equal("Controller: OInteg,NVM/OInteg,NVM/ColdStrtSrc,FreMem,FreTim,SNum,SwRev,HwRev,Redu/PAvail"
                + " | Workstation: OInteg,SwRev,FreDisk,FreMem,NTPStatus,NTPServer,NTPOffset"
                + " | CIOC: OInteg,FreMem,FreTim,SNum,SwRev,HwRev,Pri24VSupply,Sec24VSupply", tabs);
        }
    }
}
