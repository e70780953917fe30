/*
 * Checks how panel and clear buttons change the form: opening the FPGA panel hides gb_conf and
 * groupBox5 and shows groupBox3 in gb_conf's place at 1228×732, while closing it hides all three
 * and narrows the window to 633 wide. Clearing empties both lists and restarts both counters.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;
using static SerialPortControl.Tests.Rig;

namespace SerialPortControl.Tests
{
    public class PanelTests
    {
        [Fact]
        public void FpgaPanel_TakesConfPlaceAndOffHidesTheRightSide()
        {
            StartLayout();
            try
            {
                Click("bt_fpga_para_open");
                UI(() =>
                {
                    Assert.False(Get<Control>("gb_conf").Visible);
                    Assert.False(Get<Control>("groupBox5").Visible);
                    Assert.True(Get<Control>("groupBox3").Visible);
                    Assert.Equal(Get<Control>("gb_conf").Location, Get<Control>("groupBox3").Location);
                    Assert.Equal(new Size(1228, 732), Window.Size);
                });
                Click("bt_fpga_para_off");
                UI(() =>
                {
                    Assert.False(Get<Control>("gb_conf").Visible || Get<Control>("groupBox5").Visible || Get<Control>("groupBox3").Visible);
                    Assert.Equal(new Size(633, 732), Window.Size);
                });
            }
            finally
            {
                // Restores the start layout even if an assertion fails, since all tests share one
                // form and later ones expect the configuration groups shown.
                StartLayout();
            }
        }

        [Fact]
        public void Clear_EmptiesBothListsAndBothCounters()
        {
            Sent("bt_stop");
            // The check 53 is wrong (55^06^04^00^00^00^05 = 52), so this reply adds an error line
            // and both lists have entries to clear.
            Reply("55-06-04-00-00-00-05-53");
            Click("btn_clr");
            UI(() =>
            {
                Assert.Empty(Get<ListBox>("lb_data").Items);
                Assert.Empty(Get<ListBox>("listBox_TX").Items);
            });
            Assert.Equal("0 0", Text("tb_txcnt") + " " + Text("tb_rxcnt"));
            // After clearing, the transmit count restarts from zero, so one more frame shows 1.
            Sent("bt_stop");
            Assert.Equal("1", Text("tb_txcnt"));
        }
    }
}
