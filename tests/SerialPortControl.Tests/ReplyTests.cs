/*
 * Plays the rangefinder: Rig.Reply writes a reply to the pseudo-terminal and waits until tb_rxcnt
 * counts it, then the tests read the boxes the form filled. A reply that passes its check leaves
 * the lb_data entry count unchanged; a failed one adds a "效验错误" line. Cases cover ranging status,
 * voltages, configuration, versions, correction tables, FPGA readings, replies split over two
 * writes, leading junk bytes, and the resetting of ranging boxes.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static SerialPortControl.Tests.Rig;

namespace SerialPortControl.Tests
{
    /// <summary>测距机的应答：计数、效验，并解码到各显示框。</summary>
    public class ReplyTests
    {
        /// <summary>
        /// The tests use lb_data's entry count as the count of checksum errors.
        /// </summary>
        static int Errors() { return UI(() => Get<ListBox>("lb_data").Items.Count); }

        static string Value(string name)
        {
            // A CheckBox reports its Checked state as True or False; any other control reports its
            // Text.
            return UI(() => Get<Control>(name) is CheckBox box ? box.Checked.ToString() : Get<Control>(name).Text);
        }

        /// <summary>
        /// Distances are 24-bit tenths: 00-04-D2 = 1234 shows 123.4 and 01-00-00 = 65536 shows
        /// 6553.6; temperature is a signed byte, F6 → -10; status A5 sets bits 7, 5, 2 and 0 and
        /// also shows as 165. Correction values are shown times 0.00975 (100 → 0.975, -2 →
        /// -0.0195); version bytes 01-02-00 show as 1.2.0.
        /// </summary>
        [Theory]
        [InlineData("55-01-0A-A5-00-04-D2-01-00-00-00-96-F6-4C", "tb_bit7=有主波;tb_bit6=无回波;tb_bit5=激光正常;tb_bit4=超时警告;tb_bit3=无强光;tb_bit2=APD正常;" +
            "tb_bit1=无前目标;tb_bit0=有后目标;tb_enlarge_state1=165;tb_rang1=123.4;tb_rang2=6553.6;tb_apdhv=150;tb_apdtmp=-10")]
        [InlineData("55-02-0A-5A-00-00-0A-00-00-00-00-00-19-14", "tb_bit7=无主波;tb_bit6=有回波;tb_bit5=激光故障;tb_bit4=工作正常;tb_bit3=有强光;tb_bit2=APD错误;" +
            "tb_bit1=有前目标;tb_bit0=无后目标;tb_enlarge_state1=90;tb_rang1=1.0;tb_rang2=0.0;tb_apdhv=0;tb_apdtmp=25")]
        [InlineData("55-03-08-30-32-01-02-78-19-01-F4-CB", "tb_n5v_1=48;tb_n5v=50;tb_bld=258;tb_apdhv=120;tb_apdtmp=25;tb_p5v=500")]
        [InlineData("55-28-13-00-32-01-41-00-14-00-0A-00-C8-00-64-00-3C-04-80-02-01-01-14", "comboBox_lasermodel=50;textBoxhv_init=321;textBoxhbld=20;" +
            "textBoxpluse_num_min=10;textBoxpluse_num_max=200;textBoxrange_num=100;textBoxrange_time=60;comboBox_balud=115200;comboBox_aim_mode=反 向;" +
            "comboBox_protocol=TPG600;is18m=True")]
        [InlineData("55-EB-0A-4C-52-30-31-00-07-56-31-2E-30-D5", "tb_FPGA_version=LR01;tb_MCU_version=V1.0")]
        [InlineData("AA-BB-0F-01-02-00-02-00-03-07-EA-0C-01-7A-BB", "tb_FPGA_version=1.2.0;tb_MCU_version=2.0.3-2026.12.1")]
        [InlineData("55-D1-14-FF-FE-00-64-00-03-00-04-00-05-00-06-00-07-00-08-00-09-FE-D4-DD", "tb_adj1=-0.0195;tb_adj2=0.975;tb_adj10=-2.925")]
        [InlineData("55-D3-12-03-E8-00-02-00-03-00-04-00-05-00-06-00-07-00-08-EA-60-FC", "tb_adjset1=1000;tb_adjset2=2;tb_adjset9=60000")]
        [InlineData("55-F9-02-04-00-AA", "tb_stray_light_cal=采集成功")]
        [InlineData("55-F9-02-00-00-AE", "tb_stray_light_cal=采集失败")]
        [InlineData("AA-B5-0E-01-2C-07-D0-01-86-A0-00-64-FC-BB", "tb_farrange_1_start=300;tb_farrange_1_off=2000;tb_farrange_threshold=100000;tb_farrange_stack_num=100")]
        [InlineData("AA-AA-06-01-5B-BB", "tb_noise_state=1")]
        [InlineData("AA-E1-09-00-01-86-A0-BB-BB", "tb_more_noise_mount=100000")]
        [InlineData("AA-E2-1C-03-00-03-E8-00-07-D0-00-0A-00-14-00-0B-B8-00-0F-A0-00-1E-00-28-01-F4-38-BB", "tb_once_state=3;tb_y1_24bit=1000;" +
            "tb_y2_24bit=2000;tb_x1_16bit=10;tb_x2_16bit=20;tb_y3_24bit=3000;tb_y4_24bit=4000;tb_x3_16bit=30;tb_x4_16bit=40;tb_oncerange_stacktime=500")]
        [InlineData("AA-E3-10-06-04-D2-01-F4-16-2E-02-58-96-F6-98-BB", "tb_once_debug_state=6;tb_distance_24bit=1234;tb_energy_32bit=500;" +
            "tb_distance_24bit_2=5678;tb_energy_32bit_1=600;tb_apdhv=150;tb_apdtmp=-10")]
        [InlineData("55-01-0A-A5-00-09-29-00-2E-E0-00-64-05-74", "tb_rang1=234.5;tb_rang2=1200.0;tb_apdhv=100;tb_apdtmp=5", 8)]
        [InlineData("AA-B5-0E-01-F4-0F-A0-00-C3-50-00-C8-EC-BB", "tb_farrange_1_start=500;tb_farrange_1_off=4000;tb_farrange_threshold=50000;tb_farrange_stack_num=200", 6)]
        public void Reply_IsCountedCheckedAndShown(string reply, string boxes, int split = 0)
        {
            int errors = Errors();
            Reply(reply, split);
            // An unchanged error count means the check byte matched.
            Assert.Equal(errors, Errors());
            // Each pair is rebuilt as name=actual value, so a failing assertion names the box that
            // differed.
            foreach (string box in boxes.Split(';'))
                Assert.Equal(box, box.Split('=')[0] + "=" + Value(box.Split('=')[0]));
        }

        [Fact]
        public void SplitSevenEPacket_IsCheckedOverTheWholePacket()
        {
            Reply("55-01-0A-A5-00-09-29-00-2E-E0-00-64-05-74", 8);  // 0x7E 帧沿用这一包的长度 14 拼接
            int errors = Errors();
            // This frame opens and closes with 7E and also arrives in two writes; no new error
            // means its check was taken over all 14 bytes together.
            Reply("7E-10-00-00-00-05-01-02-03-04-05-06-12-7E", 8);
            Assert.Equal(errors, Errors());
        }

        [Fact]
        public void Backlog_OfAHundredBytesIsDropped_AndTheNextReplyIsShown()
        {
            Open();
            // 120 zero bytes with no header, then a pause so the form reads them before the real
            // reply.
            Write(new byte[120]);
            System.Threading.Thread.Sleep(300);
            Reply("55-06-04-00-00-30-39-5E");
            // 00-00-30-39 = 12345, so this only shows if the junk bytes were discarded.
            Assert.Equal("12345", Text("tb_lsnum"));
        }

        /// <summary>
        /// Both checks are wrong: 55^06^04^00^00^00^05 = 52, not 53; AA+B8+06+0C = 0x174 gives 74,
        /// not 00.
        /// </summary>
        [Theory]
        [InlineData("55-06-04-00-00-00-05-53")]
        [InlineData("AA-B8-06-0C-00-BB")]
        public void WrongCheck_AddsChecksumErrorToLbData(string reply)
        {
            int errors = Errors();
            Reply(reply);
            Assert.Equal(errors + 1, Errors());
            Assert.Equal("效验错误", Text("lb_data"));
        }

        [Fact]
        public void NonRangingReply_ResetsTheRangingBoxesAndStatusTexts()
        {
            Reply("55-01-0A-A5-00-04-D2-01-00-00-00-96-F6-4C");
            // A valid shot-count reply (check 52) following a ranging reply.
            Reply("55-06-04-00-00-00-05-52");
            Assert.Equal("0 0 0", Text("tb_rang1") + " " + Text("tb_rang2") + " " + Text("tb_rang3"));
            Assert.Equal("主波状态 回波状态 激光状态 距离正常 超距状态 APD状态 前目标 后目标 ",
                string.Join(" ", new[] { 7, 6, 5, 4, 3, 2, 1, 0 }.Select(b => Text("tb_bit" + b))));
        }
    }
}
