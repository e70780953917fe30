/*
 * Clicks each command button of the real MainForm through Rig and compares the bytes reaching the
 * pseudo-terminal with an expected hex frame. Frames starting 55 hold a command, a data length
 * byte, the data and a last byte equal to the XOR of all bytes before it. Frames starting AA hold
 * a command, the total frame length, data, a byte equal to the low byte of the sum of all bytes
 * before it, and a closing BB. Inputs are typed into boxes as "name=value" pairs, and Rig.Sent
 * also checks listBox_TX and tb_txcnt. Bad input must raise a message box and send nothing.
 */
using Xunit;
using static SerialPortControl.Tests.Rig;

namespace SerialPortControl.Tests
{
    /// <summary>每个按钮发出的帧：线路上的字节、listBox_TX 与 tb_txcnt。</summary>
    public class CommandTests
    {
        /// <summary>
        /// The start layout shows the right-hand configuration groups, whose buttons would not
        /// respond to PerformClick while hidden.
        /// </summary>
        static void Check(string button, string boxes, string frame)
        {
            StartLayout();
            Assert.Equal(frame, Sent(button, boxes));
        }

        /// <summary>
        /// bt_cycle adds tb_freq_set as one byte after the gain state: 10 becomes 0A, and
        /// 55^02^02^03^0A gives the check 5C; button1 sends 00 in that place.
        /// </summary>
        [Theory]
        [InlineData("button1", "tb_enlarge_state=3", "55-01-02-03-00-55")]
        [InlineData("bt_cycle", "tb_enlarge_state=3;tb_freq_set=10", "55-02-02-03-0A-5C")]
        public void Ranging(string button, string boxes, string frame) { Check(button, boxes, frame); }

        [Fact]
        public void RangingTest_SendsApdOffThenContinuousRanging()
        {
            // With frames = 2 the wire bytes are compared with the last two listBox_TX entries and
            // tb_txcnt must rise by two: an APD-off frame (command 12), then a ranging frame
            // (command 02).
            Assert.Equal("55-12-02-00-00-45-55-02-02-03-E8-BE", Sent("btn_text", "", 2));
        }

        /// <summary>
        /// Queries carry two zero data bytes, so the check is 55^cmd^02; for command 03 that is 54.
        /// </summary>
        [Theory]
        [InlineData("btn_cj_cnf_check", "55-03-02-00-00-54")]
        [InlineData("btn_laser_num_chk", "55-06-02-00-00-51")]
        [InlineData("bt_hvchk", "55-09-02-00-00-5E")]
        [InlineData("bt_n5v", "55-0A-02-00-00-5D")]
        [InlineData("bt_hbldchk", "55-0D-02-00-00-5A")]
        [InlineData("bt_pluschk", "55-0E-02-00-00-59")]
        [InlineData("btn_worktime_chk", "55-21-02-00-00-76")]
        [InlineData("button3", "55-25-02-00-00-72")]
        [InlineData("btn_range_aim_chk", "55-27-02-00-00-70")]
        [InlineData("btn_conf_chk", "55-28-02-00-00-7F")]
        [InlineData("btn_chk_id", "55-EB-02-00-00-BC")]
        [InlineData("bt_soft_version_chk", "55-CB-02-00-00-9C")]
        [InlineData("bt_stray_light_cal", "55-F9-02-00-00-AE")]
        public void Queries(string button, string frame) { Check(button, "", frame); }

        /// <summary>
        /// 16-bit values go high byte first (258 → 01-02, 321 → 01-41); the baud rate is sent
        /// divided by 100 (115200 / 100 = 1152 = 04-80); 开 maps to 1 and 关 to 0;
        /// first_last_aim_cut, visable_cut and stray_light_user put the value in the first data
        /// byte and 00 in the second.
        /// </summary>
        [Theory]
        [InlineData("btn_cj_cnf_set", "tb_bld=258", "55-04-02-01-02-50")]
        [InlineData("bt_hvinit", "tb_hvinit=321", "55-07-02-01-41-10")]
        [InlineData("bt_hbld", "tb_hbld=20", "55-0B-02-00-14-48")]
        [InlineData("bt_pluse_min", "tb_pluse_min=10", "55-0C-02-00-0A-51")]
        [InlineData("bt_pluse_max", "tb_pluse_max=200", "55-13-02-00-C8-8C")]
        [InlineData("btn_lrpluset", "tb_lrpluset=100", "55-1B-02-00-64-28")]
        [InlineData("btn_worktime_setting", "tb_worktime=60", "55-20-02-00-3C-4B")]
        [InlineData("bt_first_last_aim_cut", "tb_first_last_aim_cut=2", "55-22-02-02-00-77")]
        [InlineData("btn_tpg", "tb_tpg=50", "55-23-02-00-32-46")]
        [InlineData("btn_baud_setring", "cb_set_baud=115200", "55-26-02-04-80-F5")]
        [InlineData("btn_18mode_crtl", "cb_18mode_crtl=开", "55-29-02-00-01-7F")]
        [InlineData("btn_18mode_crtl", "cb_18mode_crtl=关", "55-29-02-00-00-7E")]
        [InlineData("bt_visable_cut", "tb_visable_cut=5", "55-F8-02-05-00-AA")]
        [InlineData("bt_stray_light_user", "tb_stray_light_user=7", "55-FA-02-07-00-AA")]
        public void Settings(string button, string boxes, string frame) { Check(button, boxes, frame); }

        /// <summary>
        /// The sent byte is not the index: cb_range_aim indexes 0, 1, 2 give 01, 00, 10, and
        /// cb_protocol indexes give 01, 03, 04.
        /// </summary>
        [Theory]
        [InlineData("cb_range_aim", 0, "btn_aim_seting", "55-22-02-00-01-74")]
        [InlineData("cb_range_aim", 1, "btn_aim_seting", "55-22-02-00-00-75")]
        [InlineData("cb_range_aim", 2, "btn_aim_seting", "55-22-02-00-10-65")]
        [InlineData("cb_protocol", 0, "btn_protocol", "55-24-02-00-01-72")]
        [InlineData("cb_protocol", 1, "btn_protocol", "55-24-02-00-03-70")]
        [InlineData("cb_protocol", 2, "btn_protocol", "55-24-02-00-04-77")]
        public void AimAndProtocol_SendTheValueOfTheChosenItem(string combo, int index, string button, string frame)
        {
            UI(() => { Get<System.Windows.Forms.ComboBox>(combo).SelectedIndex = index; });
            Check(button, "", frame);
        }

        /// <summary>
        /// btn_reboot and btn_updata put the same command 1C frame on the wire.
        /// </summary>
        [Theory]
        [InlineData("btn_apdon", "55-11-02-00-00-46")]
        [InlineData("btn_apdoff", "55-12-02-00-00-45")]
        [InlineData("btn_laser_num_clr", "55-1A-02-00-00-4D")]
        [InlineData("btn_reboot", "55-1C-02-00-00-4B")]
        [InlineData("btn_updata", "55-1C-02-00-00-4B")]
        public void DeviceActions(string button, string frame) { Check(button, "", frame); }

        /// <summary>
        /// The hardware id goes as the ASCII bytes of its text with the text length as the length
        /// byte (LR01 → 04, 4C-52-30-31); the numbers go as 16 bits high byte first, 513 → 02-01,
        /// 1027 → 04-03.
        /// </summary>
        [Theory]
        [InlineData("bt_hardware_id", "tb_hardware_id=LR01", "55-E3-04-4C-52-30-31-AD")]
        [InlineData("bt_hardware_num", "tb_hardware_num=513", "55-E4-02-02-01-B0")]
        [InlineData("bt_software_id", "tb_software_id=1027", "55-E6-02-04-03-B6")]
        [InlineData("bt_apd_num", "tb_apd_num=7", "55-E7-02-00-07-B7")]
        [InlineData("bt_laser_num", "tb_laser_num=8", "55-E8-02-00-08-B7")]
        [InlineData("bt_reserve_num", "tb_reserve_num=9", "55-E9-02-00-09-B7")]
        public void ProductionNumbers(string button, string boxes, string frame) { Check(button, boxes, frame); }

        /// <summary>
        /// button2 sends ten signed 16-bit values, 20 bytes (length 14), in two's complement: -2 →
        /// FF-FE, -300 → FE-D4; button6 sends nine unsigned ones, 18 bytes (length 12), so 60000
        /// fits as EA-60.
        /// </summary>
        [Theory]
        [InlineData("button2", "tb_adj1=-2;tb_adj2=100;tb_adj3=3;tb_adj4=4;tb_adj5=5;tb_adj6=6;tb_adj7=7;tb_adj8=8;tb_adj9=9;tb_adj10=-300",
            "55-D0-14-FF-FE-00-64-00-03-00-04-00-05-00-06-00-07-00-08-00-09-FE-D4-DC")]
        [InlineData("btn_correct_data", "", "55-D1-02-00-00-86")]
        [InlineData("button6", "tb_adjset1=1000;tb_adjset2=2;tb_adjset3=3;tb_adjset4=4;tb_adjset5=5;tb_adjset6=6;tb_adjset7=7;tb_adjset8=8;tb_adjset9=60000",
            "55-D2-12-03-E8-00-02-00-03-00-04-00-05-00-06-00-07-00-08-EA-60-FD")]
        [InlineData("btn_rang_corr_seting", "", "55-D3-02-00-00-84")]
        public void CorrectionTables(string button, string boxes, string frame) { Check(button, boxes, frame); }

        /// <summary>
        /// The length byte counts the whole frame (07 for two data bytes), and the check is the low
        /// byte of the sum: AA+A1+07+04+D2 = 0x228 → 28. Thresholds and the noise count take three
        /// bytes (70000 → 01-11-70, 100000 → 01-86-A0), far-range start, off and stack number two
        /// bytes; find buttons send no data.
        /// </summary>
        [Theory]
        [InlineData("bt_pulse_freq_set", "tb_pluse_freq_set=1234", "AA-A1-07-04-D2-28-BB")]
        [InlineData("bt_pluse_width_set", "tb_pluse_width_set=20", "AA-A2-06-14-66-BB")]
        [InlineData("bt_short_range_1_set", "tb_shortrange_bld_set=1;tb_shortrange_bld_set1=2;tb_shortrange_threshold=70000;tb_shortrange_stack_num=30",
            "AA-A3-0C-01-02-01-11-70-00-1E-FC-BB")]
        [InlineData("bt_short_range_2_set", "tb_shortrange_2_start=3;tb_shortrange_2_off=4;tb_shortrange_threshold2=80000;tb_shortrange_stack_num2=40",
            "AA-A4-0C-03-04-01-38-80-00-28-42-BB")]
        [InlineData("bt_far_range_1_set", "tb_farrange_1_start=300;tb_farrange_1_off=2000;tb_farrange_threshold=100000;tb_farrange_stack_num=100",
            "AA-A5-0E-01-2C-07-D0-01-86-A0-00-64-EC-BB")]
        [InlineData("bt_far_range_2_set", "tb_farrange_2_start=400;tb_farrange_2_off=3000;tb_farrange_threshold2=200000;tb_farrange_stack_num2=50",
            "AA-A6-0E-01-90-0B-B8-03-0D-40-00-32-34-BB")]
        [InlineData("bt_echo_width_set", "tb_shortrange_width=5;tb_shortrange_width1=6;tb_farrange_width=7;tb_farrange_width1=8;tb_echo_smear_threshold=9",
            "AA-A7-0A-05-06-07-08-09-7E-BB")]
        [InlineData("bt_noise_threshold_set", "tb_noise_threshold_set=12", "AA-A8-06-0C-64-BB")]
        [InlineData("bt_pulse_freq_find", "", "AA-C1-05-70-BB")]
        [InlineData("bt_pluse_width_find", "", "AA-C2-05-71-BB")]
        [InlineData("bt_short_range_1_find", "", "AA-C3-05-72-BB")]
        [InlineData("bt_short_range_2_find", "", "AA-C4-05-73-BB")]
        [InlineData("bt_far_range_1_find", "", "AA-C5-05-74-BB")]
        [InlineData("bt_far_range_2_find", "", "AA-C6-05-75-BB")]
        [InlineData("bt_echo_width_find", "", "AA-C7-05-76-BB")]
        [InlineData("bt_noise_threshold_set1", "", "AA-C8-05-77-BB")]
        [InlineData("bt_noise_check", "tb_noise_check=100000", "AA-D1-08-01-86-A0-AA-BB")]
        [InlineData("bt_once_measure_inside", "tb_once_measure_inside=5", "AA-D2-07-05-00-88-BB")]
        [InlineData("bt_oncerange_debug", "tb_oncerange_debug=6", "AA-D3-07-06-00-8A-BB")]
        public void FpgaParameters(string button, string boxes, string frame)
        {
            StartLayout();
            // The FPGA group starts hidden, so it must be opened before its buttons respond to
            // PerformClick.
            Click("bt_fpga_para_open");
            Assert.Equal(frame, Sent(button, boxes));
        }

        /// <summary>
        /// Refused inputs: a two-character hardware id, a frequency of 70000, a fractional
        /// correction value, a non-numeric baud rate and an empty FPGA field.
        /// </summary>
        [Theory]
        [InlineData("bt_hardware_id", "tb_hardware_id=AB", false)]
        [InlineData("bt_cycle", "tb_enlarge_state=3;tb_freq_set=70000", false)]
        [InlineData("button2", "tb_adj1=0.975", false)]
        [InlineData("btn_baud_setring", "cb_set_baud=abc", false)]
        [InlineData("bt_pulse_freq_set", "tb_pluse_freq_set=", true)]
        public void BadInput_ShowsAMessageAndSendsNothing(string button, string boxes, bool fpga)
        {
            StartLayout();
            // Only the FPGA row needs its panel opened first.
            if (fpga) Click("bt_fpga_para_open");
            Refused(button, boxes);
        }

        /// <summary>
        /// The debug buttons send bare byte strings with no 55 or AA header and no check byte;
        /// button4 and button5 send 5A frames differing only in the first data byte, 00 or 01.
        /// </summary>
        [Theory]
        [InlineData("bt_enter_debug", "44-65-62-75-67-4D-6F-64-65")]
        [InlineData("bt_exit_debug", "45-78-69-74-44-65-62-75-67")]
        [InlineData("button4", "5A-0C-02-00-00-F1")]
        [InlineData("button5", "5A-0C-02-01-00-F0")]
        public void DebugAnd5A(string button, string frame) { Check(button, "", frame); }
    }
}
