/*
 * Checks the form just after start and the basic port controls: the start layout, the port search
 * list, opening the pseudo-terminal at a chosen baud rate and closing it again, the stop frame,
 * and the decoding of a shot-count reply.
 */
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static SerialPortControl.Tests.Rig;

namespace SerialPortControl.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_OpensTheFormWithConfAndProductionShownAndFpgaHidden()
        {
            UI(() =>
            {
                Assert.IsType<MainForm>(Window);
                Assert.True(Window.Visible);
                Assert.Equal(new System.Drawing.Size(1228, 732), Window.Size);
                Assert.True(Get<Control>("gb_conf").Visible);
                Assert.True(Get<Control>("groupBox5").Visible);
                Assert.False(Get<Control>("groupBox3").Visible);
            });
        }

        [Fact]
        public void SearchPorts_ListsThePortsOfThisMachineInCbPortnum()
        {
            Click("btn_ssuart");
            string[] ports = SerialPort.GetPortNames();
            Assert.Equal(ports, UI(() => Get<ComboBox>("cb_portnum").Items.Cast<string>().ToArray()));
            // With no ports found the combo shows 未检测到串口, otherwise the first port name.
            Assert.Equal(ports.Length > 0 ? ports[0] : "未检测到串口", Text("cb_portnum"));
        }

        [Fact]
        public void Port_OpensAtTheChosenBaudAndClosesOnTheNextClick()
        {
            SerialPort port = Get<SerialPort>("serialPort1");
            // Closes the port if an earlier test left it open, so the chosen name and baud take
            // effect on the next click.
            if (UI(() => port.IsOpen)) Click("btn_open");
            Set("cb_portnum", SlavePath);
            Set("cb_baud", "57600");
            Click("btn_open");
            Assert.True(UI(() => port.IsOpen));
            Assert.Equal(SlavePath, UI(() => port.PortName));
            Assert.Equal(57600, UI(() => port.BaudRate));
            Assert.Equal("关闭串口", Text("btn_open"));
            Click("btn_open");
            Assert.False(UI(() => port.IsOpen));
            Assert.Equal("打开串口", Text("btn_open"));
        }

        [Fact]
        public void Stop_SendsItsFrameListedAndCounted()
        {
            // Stop carries no data, so the check is 55^00^02^00^00 = 57.
            Assert.Equal("55-00-02-00-00-57", Sent("bt_stop"));
        }

        [Fact]
        public void ShotCountReply_ShowsInLsnum()
        {
            Reply("55-06-04-00-01-02-03-57");
            // The shot count's four data bytes are read high byte first: 00-01-02-03 = 66051.
            Assert.Equal((0x010203).ToString(), Text("tb_lsnum"));
        }
    }
}
