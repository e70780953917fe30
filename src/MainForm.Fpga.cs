/*
 * Button handlers on the main form build fixed-layout command frames, send each one through
 * SendPort, and log it as dash-separated hex in listBox_TX while raising the shared tx_cnt counter
 * shown in tb_txcnt. Three frame families appear. Six-byte frames start with 0x55 and end in an
 * XOR check byte. Variable-length frames run from 0xAA to 0xBB and carry an 8-bit additive check
 * byte. Six-byte frames starting with 0x5A use an inverted sum that skips the header. Set handlers
 * parse text boxes with TryParse and stop at a message box before sending if any field fails,
 * while query handlers send a fixed five-byte frame; other members resize the form, append lb_data
 * text to a file, or dispose designer components.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.IO.Ports;
using System.Threading;
#endregion
namespace SerialPortControl
{
	public partial class MainForm : System.Windows.Forms.Form
	{
        #region Private
        /// <summary>
        /// Sends a 0x55-family frame whose two payload bytes carry a big-endian 16-bit switch value
        /// chosen from the combo box text.
        /// </summary>
        private void btn_18mode_crtl_Click(object sender, System.EventArgs e)
        {
            byte[] bData = new byte[6];
            // Starts at 0, so any combo text other than the two matched strings sends the same
            // frame as "关".
            ushort wTemp = 0;

            // Exact string comparison: "开" yields 1 and "关" yields 0.
            if (cb_18mode_crtl.Text == "开") 
                wTemp = 1;
            else if (cb_18mode_crtl.Text == "关") 
                wTemp = 0;


            // Layout is header, command, 0x02 (which equals the number of payload bytes that
            // follow), two payload bytes, then the XOR check byte.
            bData[0] = 0x55;
            bData[1] = 0x29;
            bData[2] = 0x02;
            // Payload is big-endian; with wTemp 1 the bytes are 0x00, 0x01.
            bData[3] = (byte)(wTemp >> 8);
            bData[4] = (byte)wTemp;
            // The check byte is the XOR of every earlier byte: for "开", 0x55^0x29^0x02^0x00^0x01
            // gives 0x7F, and for "关" it gives 0x7E.
            bData[5] = (byte)(bData[0] ^ bData[1] ^ bData[2] ^ bData[3] ^ bData[4]);

            // SendPort runs first, and the log line and counter below are updated only once it
            // returns without throwing.
            this.SendPort(bData);

            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 6));
            // Selecting the last item scrolls the list so the newest frame stays visible.
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;

            // tx_cnt counts frames from every handler in this form, and tb_txcnt mirrors it after
            // each send.
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends two 0x55 frames in sequence: command 0x12 with a zero payload, then after a
        /// one-second pause command 0x02 with payload 0x03E8 (1000). Each frame is logged and
        /// counted separately.
        /// </summary>
        private void btn_text_Click(object sender, System.EventArgs e)
        {
            byte[] bData = new byte[6];
            bData[0] = 0x55;
            bData[1] = 0x12;
            bData[2] = 0x02;
            bData[3] = 0x00;
            bData[4] = 0x00;
            // XOR check for this frame: 0x55^0x12^0x02 gives 0x45.
            bData[5] = (byte)(bData[0] ^ bData[1] ^ bData[2] ^ bData[3] ^ bData[4]);

            this.SendPort(bData);

            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 6));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;

            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();

            // The sleep runs on the UI thread, so the form stops responding for one second and the
            // first log entry may not repaint until the handler ends.
            Thread.Sleep(1000);
            
            // The same buffer is reused; every byte, including the check byte, is overwritten
            // before the second send.
            bData[0] = 0x55;
            bData[1] = 0x02;
            bData[2] = 0x02;
            bData[3] = 0x03;
            bData[4] = 0xe8;
            // 0x55^0x02^0x02^0x03^0xE8 works out to 0xBE.
            bData[5] = (byte)(bData[0] ^ bData[1] ^ bData[2] ^ bData[3] ^ bData[4]);

            this.SendPort(bData);
            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 6));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;

            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// 保存接收数据
        /// </summary>
        private void recv_savefile()
        {
            // The dialog is only configured; the write below uses a fixed file name, and only the
            // dialog's FileName is copied out.
            SaveFileDialog save = new SaveFileDialog();

            //设置文件名为系统时间
            DateTime time = DateTime.Now;
            // The name is the year, two-digit month, two-digit day, a dash, then the two-digit
            // hour, so every save within the same hour produces the same name.
            save.FileName = time.Year.ToString() + time.Month.ToString("00")
                + time.Day.ToString("00") + "-" + time.Hour.ToString("00");
            save.Filter = "(*.txt)|*.txt";
            // fileName is a form field, so the name built here stays available to other members
            // after this method returns.
            fileName = save.FileName;
            
            //保存接收到的数据
            fs = new FileStream("测试记录.txt", FileMode.Open);		//打开保存的文件
            // The stream above uses FileMode.Open with a path relative to the working directory,
            // so the file must already exist or the constructor throws; seeking to the end makes
            // each call append instead of overwrite.
            fs.Seek(0, SeekOrigin.End);		//设置从文件末尾处开始保存文件

            // StreamWriter over a stream defaults to UTF-8, so the appended text is written in
            // that encoding.
            sw = new StreamWriter(fs) ;
            sw.Write(this.lb_data.Text);	//保存文件
            // Closing the writer flushes the text and also closes fs, so the following fs.Close
            // has nothing left to release.
            sw.Close();
            fs.Close();		//关闭文件
        }

        private void savefileToExcel()
        {

        }

        /// <summary>
        /// Switches to the wide parameter layout: it hides the two other panels, moves groupBox3
        /// into gb_conf's spot, and widens the window to 1228 by 732.
        /// </summary>
        private void bt_fpga_para_open_Click(object sender, EventArgs e)
        {
            this.gb_conf.Visible = false;
            this.groupBox5.Visible = false;
            this.groupBox3.Visible = true;
            // Reusing gb_conf's location places groupBox3 where the hidden panel sat, whatever its
            // designer position is.
            this.groupBox3.Location = this.gb_conf.Location;
            this.Size = new Size(1228, 732);
        }

        /// <summary>
        /// Hides all three panels, including groupBox3, and shrinks the window back to 633 wide at
        /// the same 732 height; repeated clicks change nothing further.
        /// </summary>
        private void bt_fpga_para_off_Click(object sender, EventArgs e)
        {
            this.gb_conf.Visible = false;
            this.groupBox5.Visible = false;
            this.groupBox3.Visible = false;
            this.Size = new Size(633, 732);
        }

        /// <summary>
        /// Sends a seven-byte 0xAA frame carrying the text box value as a big-endian 16-bit number.
        /// </summary>
        private void bt_pulse_freq_set_Click(object sender, EventArgs e)
        {
            byte[] bData=new byte[7];
            // TryParse rejects empty text, a minus sign and values above 65535, and the message
            // box then ends the handler before any byte is sent.
            if (!ushort.TryParse(tb_pluse_freq_set.Text, out ushort temp)) { MessageBox.Show("输入数据格式错误"); return; }

            bData[0] = 0xAA;
            bData[1] = 0xA1;           /* 脉冲频率设置指令 */
            // In every 0xAA frame here, the third byte equals the total frame length: 0x07 for
            // these seven bytes.
            bData[2] = 0x07;
            bData[3] = (byte)(temp >> 8);
                   /* 发间数据高8位 */
            bData[4] = (byte)temp;
            // The check byte is the low 8 bits of the sum of all earlier bytes; for input 1000,
            // 0xAA+0xA1+0x07+0x03+0xE8 = 0x23D, which is sent as 0x3D.
            bData[5] = (byte)(bData[0] + bData[1] + bData[2] + bData[3] + bData[4]);
            // Every 0xAA frame ends with 0xBB right after the check byte, and that trailer is
            // never part of the sum.
            bData[6] = 0xBB;

            this.SendPort(bData);
            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 7));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends a six-byte 0xAA frame with a single payload byte.
        /// </summary>
        private void bt_pluse_width_set_Click(object sender, EventArgs e)
        {
            byte[] bData = new byte[6];
            if (!ushort.TryParse(tb_pluse_width_set.Text, out ushort temp)) { MessageBox.Show("输入数据格式错误"); return; }

            bData[0] = 0xAA;
            bData[1] = 0xA2;           /* 脉冲宽度设置指令 */
            bData[2] = 0x06;
            // Only the low byte of the parsed value goes out, so 300 is sent as 0x2C; inputs of
            // 256 and above pass validation but wrap.
            bData[3] = (byte)temp;
            bData[4] = (byte)(bData[0] + bData[1] + bData[2] + bData[3]);
            bData[5] = 0xBB;
            this.SendPort(bData);
            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 6));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends a twelve-byte frame built from four text boxes. Start and end take one byte each,
        /// the threshold takes three big-endian bytes, and the count takes two.
        /// </summary>
        private void bt_short_range_1_set_Click(object sender, EventArgs e)
        {
            byte[] bData = new byte[12];
            if (!ushort.TryParse(tb_shortrange_bld_set.Text, out ushort start)) { MessageBox.Show("输入数据格式错误"); return; }
            if (!ushort.TryParse(tb_shortrange_bld_set1.Text, out ushort end)) { MessageBox.Show("输入数据格式错误"); return; }
            if (!ushort.TryParse(tb_shortrange_stack_num.Text, out ushort num)) { MessageBox.Show("输入数据格式错误"); return; }
            if (!uint.TryParse(tb_shortrange_threshold.Text, out uint vol)) { MessageBox.Show("输入数据格式错误"); return; }

            bData[0] = 0xAA;
            bData[1] = 0xA3;
            bData[2] = 0x0C;
            // Start and end are cut to their low byte, although ushort accepts up to 65535.
            bData[3] = (byte)start;
            bData[4] = (byte)end;
            // The threshold keeps only its low 24 bits: 70000 (0x011170) goes out as 0x01, 0x11,
            // 0x70, and any bits above bit 23 are dropped.
            bData[5] = (byte)(vol >> 16);
            bData[6] = (byte)(vol >> 8);
            /* 发间数据低8位 */
            bData[7] = (byte)vol;
            bData[8] = (byte)(num >> 8);
            bData[9] = (byte)num;
            // The sum of ten bytes is an int; the cast keeps its low 8 bits, so overflow simply
            // wraps.
            bData[10] = (byte)(bData[0] + bData[1] + bData[2] + bData[3] + bData[4] + bData[5] +
                            bData[6] + bData[7] + bData[8] + bData[9]);
            bData[11] = 0xBB;

            this.SendPort(bData);
            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 12));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Same layout and field widths as the first short-range handler; only command byte 0xA4
        /// and the text boxes read differ.
        /// </summary>
        private void bt_short_range_2_set_Click(object sender, EventArgs e)
        {
            byte[] bData = new byte[12];
            if (!ushort.TryParse(tb_shortrange_2_start.Text, out ushort start)) { MessageBox.Show("输入数据格式错误"); return; }
            if (!ushort.TryParse(tb_shortrange_2_off.Text, out ushort end)) { MessageBox.Show("输入数据格式错误"); return; }
            if (!ushort.TryParse(tb_shortrange_stack_num2.Text, out ushort num)) { MessageBox.Show("输入数据格式错误"); return; }
            if (!uint.TryParse(tb_shortrange_threshold2.Text, out uint vol)) { MessageBox.Show("输入数据格式错误"); return; }

            bData[0] = 0xAA;
            bData[1] = 0xA4;
            bData[2] = 0x0C;
            bData[3] = (byte)start;
            bData[4] = (byte)end;
            bData[5] = (byte)(vol >> 16);
            bData[6] = (byte)(vol >> 8);
            /* 发间数据低8位 */
            bData[7] = (byte)vol;
            bData[8] = (byte)(num >> 8);
            bData[9] = (byte)num;
            bData[10] = (byte)(bData[0] + bData[1] + bData[2] + bData[3] + bData[4] + bData[5] +
                            bData[6] + bData[7] + bData[8] + bData[9]);
            bData[11] = 0xBB;

            this.SendPort(bData);
            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 12));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends a fourteen-byte frame. Unlike the short-range frames, start and end each get two
        /// big-endian bytes, which moves the threshold and count two places later.
        /// </summary>
        private void bt_far_range_1_set_Click(object sender, EventArgs e)
        {
            byte[] bData = new byte[14];
            if (!ushort.TryParse(tb_farrange_1_start.Text, out ushort start)) { MessageBox.Show("输入数据格式错误"); return; }
            if (!ushort.TryParse(tb_farrange_1_off.Text, out ushort end)) { MessageBox.Show("输入数据格式错误"); return; }
            if (!ushort.TryParse(tb_farrange_stack_num.Text, out ushort num)) { MessageBox.Show("输入数据格式错误"); return; }
            if (!uint.TryParse(tb_farrange_threshold.Text, out uint vol)) { MessageBox.Show("输入数据格式错误"); return; }

            bData[0] = 0xAA;
            bData[1] = 0xA5;
            bData[2] = 0x0E;

            // For example, start 300 (0x012C) goes out as 0x01, 0x2C.
            bData[3] = (byte)(start >> 8);
            bData[4] = (byte)start;
            bData[5] = (byte)(end >> 8);
            bData[6] = (byte)end;
            bData[7] = (byte)(vol >> 16);
            bData[8] = (byte)(vol >> 8);
            /* 发间数据低8位 */
            bData[9] = (byte)vol;
            bData[10] = (byte)(num >> 8);
            bData[11] = (byte)num;
            // The check byte covers bytes 0 through 11 only.
            bData[12] = (byte)(bData[0] + bData[1] + bData[2] + bData[3] + bData[4] + bData[5] +
                            bData[6] + bData[7] + bData[8] + bData[9] + bData[10] + bData[11]);
            bData[13] = 0xBB;

            this.SendPort(bData);
            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 14));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Same layout as the first far-range handler apart from command byte 0xA6 and the second
        /// set of text boxes.
        /// </summary>
        private void bt_far_range_2_set_Click(object sender, EventArgs e)
        {
            byte[] bData = new byte[14];
            if (!ushort.TryParse(tb_farrange_2_start.Text, out ushort start)) { MessageBox.Show("输入数据格式错误"); return; }
            if (!ushort.TryParse(tb_farrange_2_off.Text, out ushort end)) { MessageBox.Show("输入数据格式错误"); return; }
            if (!ushort.TryParse(tb_farrange_stack_num2.Text, out ushort num)) { MessageBox.Show("输入数据格式错误"); return; }
            if (!uint.TryParse(tb_farrange_threshold2.Text, out uint vol)) { MessageBox.Show("输入数据格式错误"); return; }

            bData[0] = 0xAA;
            bData[1] = 0xA6;
            bData[2] = 0x0E;

            bData[3] = (byte)(start >> 8);
            bData[4] = (byte)start;
            bData[5] = (byte)(end >> 8);
            bData[6] = (byte)end;
            bData[7] = (byte)(vol >> 16);
            bData[8] = (byte)(vol >> 8);
            /* 发间数据低8位 */
            bData[9] = (byte)vol;
            bData[10] = (byte)(num >> 8);
            bData[11] = (byte)num;
            bData[12] = (byte)(bData[0] + bData[1] + bData[2] + bData[3] + bData[4] + bData[5] +
                            bData[6] + bData[7] + bData[8] + bData[9] + bData[10] + bData[11]);
            bData[13] = 0xBB;

            this.SendPort(bData);
            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 14));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

       
        /// <summary>
        /// Sends five single-byte fields. All five inputs must parse before anything is sent, and
        /// each is cut to its low byte, so values from 256 to 65535 pass validation but wrap.
        /// </summary>
        private void bt_echo_width_set_Click(object sender, EventArgs e)
        {
            byte[] bData = new byte[10];
            if (!ushort.TryParse(tb_shortrange_width.Text, out ushort shortrange_width)) { MessageBox.Show("输入数据格式错误"); return; }
            if (!ushort.TryParse(tb_shortrange_width1.Text, out ushort shortrange_width1)) { MessageBox.Show("输入数据格式错误"); return; }
            if (!ushort.TryParse(tb_farrange_width.Text, out ushort farrange_width)) { MessageBox.Show("输入数据格式错误"); return; }
            if (!ushort.TryParse(tb_farrange_width1.Text, out ushort farrange_width1)) { MessageBox.Show("输入数据格式错误"); return; }
            if (!ushort.TryParse(tb_echo_smear_threshold.Text, out ushort echo_smear_thres)) { MessageBox.Show("输入数据格式错误"); return; }

            bData[0] = 0xAA;
            bData[1] = 0xA7;
            bData[2] = 0x0A;
            bData[3] = (byte)(shortrange_width);
            bData[4] = (byte)(shortrange_width1);
            bData[5] = (byte)(farrange_width);
            bData[6] = (byte)farrange_width1;
            bData[7] = (byte)(echo_smear_thres);
            // Sums bytes 0 through 7, and the cast wraps the result to 8 bits.
            bData[8] = (byte)(bData[0] + bData[1] + bData[2] + bData[3] + bData[4] + bData[5] +
                            bData[6] + bData[7]);
            bData[9] = 0xBB;

            this.SendPort(bData);
            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 10));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Same six-byte, one-field layout as the pulse width frame but with command 0xA8; values
        /// above 255 lose their high bits.
        /// </summary>
        private void bt_noise_threshold_set_Click(object sender, EventArgs e)
        {
            byte[] bData = new byte[6];
            if (!ushort.TryParse(tb_noise_threshold_set.Text, out ushort temp)) { MessageBox.Show("输入数据格式错误"); return; }

            bData[0] = 0xAA;
            bData[1] = 0xA8;           /* 接收相关门限设定指令 */
            bData[2] = 0x06;
            bData[3] = (byte)temp;
            bData[4] = (byte)(bData[0] + bData[1] + bData[2] + bData[3]);
            bData[5] = 0xBB;
            this.SendPort(bData);
            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 6));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Query frame with no payload. Its check byte is 0xAA+0xC1+0x05 = 0x170, sent as 0x70, so
        /// the log shows AA-C1-05-70-BB.
        /// </summary>
        private void bt_pulse_freq_find_Click(object sender, EventArgs e)
        {
            byte[] bData = new byte[5];

            bData[0] = 0xAA;
            bData[1] = 0xc1;
            bData[2] = 0x05;
            bData[3] = (byte)(bData[0] + bData[1] + bData[2]);
            bData[4] = 0xBB;

            this.SendPort(bData);
            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 5));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Same five-byte query layout with command 0xC2, which gives check byte 0x71.
        /// </summary>
        private void bt_pluse_width_find_Click(object sender, EventArgs e)
        {
            byte[] bData = new byte[5];
            bData[0] = 0xAA;
            bData[1] = 0xc2;
            bData[2] = 0x05;
            bData[3] = (byte)(bData[0] + bData[1] + bData[2]);
            bData[4] = 0xBB;
            this.SendPort(bData);

            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 5));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Same five-byte query with command 0xC3; the check byte works out to 0x72.
        /// </summary>
        private void bt_short_range_1_find_Click(object sender, EventArgs e)
        {
            byte[] bData = new byte[5];

            bData[0] = 0xAA;
            bData[1] = 0xc3;
            bData[2] = 0x05;
            bData[3] = (byte)(bData[0] + bData[1] + bData[2]);
            bData[4] = 0xBB;

            this.SendPort(bData);
            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 5));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Same five-byte query with command 0xC4; check byte 0x73.
        /// </summary>
        private void bt_short_range_2_find_Click(object sender, EventArgs e)
        {
            byte[] bData = new byte[5];

            bData[0] = 0xAA;
            bData[1] = 0xc4;
            bData[2] = 0x05;
            bData[3] = (byte)(bData[0] + bData[1] + bData[2]);
            bData[4] = 0xBB;

            this.SendPort(bData);
            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 5));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Same five-byte query with command 0xC5; check byte 0x74.
        /// </summary>
        private void bt_far_range_1_find_Click(object sender, EventArgs e)
        {
            byte[] bData = new byte[5];

            bData[0] = 0xAA;
            bData[1] = 0xc5;
            bData[2] = 0x05;
            bData[3] = (byte)(bData[0] + bData[1] + bData[2]);
            bData[4] = 0xBB;

            this.SendPort(bData);
            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 5));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Same five-byte query with command 0xC6; check byte 0x75.
        /// </summary>
        private void bt_far_range_2_find_Click(object sender, EventArgs e)
        {
            byte[] bData = new byte[5];

            bData[0] = 0xAA;
            bData[1] = 0xc6;
            bData[2] = 0x05;
            bData[3] = (byte)(bData[0] + bData[1] + bData[2]);
            bData[4] = 0xBB;
            this.SendPort(bData);
            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 5));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Same five-byte query with command 0xC7; check byte 0x76.
        /// </summary>
        private void bt_echo_width_find_Click(object sender, System.EventArgs e)
        {
            byte[] bData = new byte[5];

            bData[0] = 0xAA;
            bData[1] = 0xc7;
            bData[2] = 0x05;
            bData[3] = (byte)(bData[0] + bData[1] + bData[2]);
            bData[4] = 0xBB;
            this.SendPort(bData);
            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 5));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends the five-byte query frame with command 0xC8; check byte 0x77.
        /// </summary>
        private void bt_noise_threshold_set1_Click(object sender, System.EventArgs e)
        {
            byte[] bData = new byte[5];

            bData[0] = 0xAA;
            bData[1] = 0xc8;
            bData[2] = 0x05;
            bData[3] = (byte)(bData[0] + bData[1] + bData[2]);
            bData[4] = 0xBB;
            this.SendPort(bData);
            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 5));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends an eight-byte frame carrying a 24-bit big-endian value. uint parsing accepts up to
        /// 4294967295, but only the low 24 bits are sent, so 16777216 and above wrap.
        /// </summary>
        private void bt_noise_check_Click(object sender, EventArgs e)
        {
            byte[] bData = new byte[8];
    
            if (!uint.TryParse(tb_noise_check.Text, out uint temp)) { MessageBox.Show("输入数据格式错误"); return; }

            bData[0] = 0xAA;
            bData[1] = 0xD1;           /* 噪声采点指令 */
            bData[2] = 0x08;
            bData[3] = (byte)(temp >> 16);
            bData[4] = (byte)(temp >> 8);
            bData[5] = (byte)(temp);
            bData[6] = (byte)(bData[0] + bData[1] + bData[2] + bData[3] + bData[4] + bData[5]);

            bData[7] = 0xBB;
            this.SendPort(bData);
            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 8));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends a seven-byte frame holding the low byte of the entry and then a fixed zero byte,
        /// followed by the additive check byte and 0xBB.
        /// </summary>
        private void bt_once_measure_inside_Click(object sender, System.EventArgs e)
        {
            byte[] bData = new byte[7];
            if (!ushort.TryParse(tb_once_measure_inside.Text, out ushort temp)) { MessageBox.Show("输入数据格式错误"); return; }
            bData[0] = 0xAA;
            bData[1] = 0xD2;           /* 试验模式： 3，直对近，5，直对中远，6，散射 */
            bData[2] = 0x07;
            bData[3] = (byte)temp;
            bData[4] = 0x00;
            bData[5] = (byte)(bData[0] + bData[1] + bData[2] + bData[3] + bData[4]);

            bData[6] = 0xBB;
            this.SendPort(bData);
            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 7));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Same seven-byte layout with command 0xD3: low byte of the entry, 0x00, the check byte,
        /// then 0xBB.
        /// </summary>
        private void bt_oncerange_debug_Click(object sender, EventArgs e)
        {
            byte[] bData = new byte[7];
            if (!ushort.TryParse(tb_oncerange_debug.Text, out ushort temp)) { MessageBox.Show("输入数据格式错误"); return; }

            bData[0] = 0xAA;
            bData[1] = 0xD3;          
            bData[2] = 0x07;
            bData[3] = (byte)temp;
            bData[4] = 0x00;
            bData[5] = (byte)(bData[0] + bData[1] + bData[2] + bData[3] + bData[4]);

            bData[6] = 0xBB;
            this.SendPort(bData);
            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 7));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends raw ASCII text with no header, length, check byte or trailer, unlike every other
        /// frame here; the log still shows it as hex.
        /// </summary>
        private void bt_enter_debug_Click(object sender, EventArgs e)
        {
            byte[] bData = new byte[9];
            bData[0] = 0x44;     //D
            bData[1] = 0x65;     //e
            bData[2] = 0x62;     //b
            bData[3] = 0x75;     //u
            bData[4] = 0x67;     //g
            bData[5] = 0x4D;     //M
            bData[6] = 0x6F;     //o
            bData[7] = 0x64;     //d
            bData[8] = 0x65;     //e
            this.SendPort(bData);
            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 9));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }
        /// <summary>
        /// Counterpart of the enter handler: nine raw ASCII bytes with no framing.
        /// </summary>
        private void bt_exit_debug_Click(object sender, EventArgs e)
        {
            byte[] bData = new byte[9];
            bData[0] = 0x45;     //E
            bData[1] = 0x78;     //x
            bData[2] = 0x69;     //i
            bData[3] = 0x74;     //t
            bData[4] = 0x44;     //D
            bData[5] = 0x65;     //e
            bData[6] = 0x62;     //b
            bData[7] = 0x75;     //u
            bData[8] = 0x67;     //g
            this.SendPort(bData);
            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 9));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }
        /// <summary>
        /// Sends a 0x5A frame whose payload is fixed at 0x00, 0x00; if the text box fails to parse,
        /// the handler still stops before anything is sent.
        /// </summary>
        private void button4_Click(object sender, System.EventArgs e)
        {
            byte[] bData = new byte[6];
            if (!ushort.TryParse(tb_enlarge_state.Text, out ushort temp)) { MessageBox.Show("输入数据格式错误"); return; }

            bData[0] = 0x5A;
            bData[1] = 0x0C;

            bData[2] = 0x02;
            bData[3] = 0x00;
            bData[4] = 0x00;
            // The check byte is the bitwise NOT of the sum of bytes 1 to 4, leaving out the 0x5A
            // header. Here 0x0C+0x02 = 0x0E, ~ on that int gives a negative value, and the cast
            // keeps its low byte, 0xF1.
            bData[5] = (byte)(~(bData[1] + bData[2] + bData[3] + bData[4]));

            this.SendPort(bData);

            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 6));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;

            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Same as the button4 frame except that byte 3 is 0x01, which changes the check byte to
        /// the low byte of ~0x0F, 0xF0.
        /// </summary>
        private void button5_Click(object sender, System.EventArgs e)
        {
            byte[] bData = new byte[6];
            if (!ushort.TryParse(tb_enlarge_state.Text, out ushort temp)) { MessageBox.Show("输入数据格式错误"); return; }

            bData[0] = 0x5A;
            bData[1] = 0x0C;
            bData[2] = 0x02;
            bData[3] = 0x01;
            bData[4] = 0x00;
            bData[5] = (byte)(~(bData[1] + bData[2] + bData[3] + bData[4]));

            this.SendPort(bData);

            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 6));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;

            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Fixed 0x55 query with command 0xCB and a zero payload; the XOR check is 0x55^0xCB^0x02 =
        /// 0x9C.
        /// </summary>
        private void bt_soft_version_chk_Click(object sender, EventArgs e)
        {
            byte[] bData = new byte[6];
            bData[0] = 0x55;
            bData[1] = 0xCB;
            bData[2] = 0x02;
            bData[3] = 0x00;
            bData[4] = 0x00;
            bData[5] = (byte)(bData[0] ^ bData[1] ^ bData[2] ^ bData[3] ^ bData[4]);

            this.SendPort(bData);

            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 6));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;

            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// A 0x55 frame whose first payload byte is the low byte of the entry and whose second is
        /// always zero; the XOR is taken after both are set.
        /// </summary>
        private void bt_visable_cut_Click(object sender, EventArgs e)
        {
            byte[] bData = new byte[6];
            if (!ushort.TryParse(tb_visable_cut.Text, out ushort temp)) { MessageBox.Show("输入数据格式错误"); return; }

            bData[0] = 0x55;
            bData[1] = 0xF8;
            bData[2] = 0x02;
            bData[3] = (byte)temp;
            bData[4] = 0x00;
            bData[5] = (byte)(bData[0] ^ bData[1] ^ bData[2] ^ bData[3] ^ bData[4]);

            this.SendPort(bData);

            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 6));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;

            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Same one-byte-payload layout as the previous handler, with command 0x22.
        /// </summary>
        private void bt_first_last_aim_cut_Click(object sender, EventArgs e)
        {
            byte[] bData = new byte[6];
            if (!ushort.TryParse(tb_first_last_aim_cut.Text, out ushort temp)) { MessageBox.Show("输入数据格式错误"); return; }

            bData[0] = 0x55;
            bData[1] = 0x22;
            bData[2] = 0x02;
            bData[3] = (byte)temp;
            bData[4] = 0x00;
            bData[5] = (byte)(bData[0] ^ bData[1] ^ bData[2] ^ bData[3] ^ bData[4]);

            this.SendPort(bData);

            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 6));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;

            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Fixed frame with command 0xF9 and a zero payload that needs no input; its XOR check is
        /// 0x55^0xF9^0x02 = 0xAE.
        /// </summary>
        private void bt_stray_light_cal_Click(object sender, EventArgs e)
        {
            byte[] bData = new byte[6];

            bData[0] = 0x55;
            bData[1] = 0xF9;
            bData[2] = 0x02;
            bData[3] = 0x00;
            bData[4] = 0x00;
            bData[5] = (byte)(bData[0] ^ bData[1] ^ bData[2] ^ bData[3] ^ bData[4]);

            this.SendPort(bData);

            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 6));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;

            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Same one-byte-payload 0x55 layout with command 0xFA; inputs above 255 wrap to their low
        /// byte.
        /// </summary>
        private void bt_stray_light_user_Click(object sender, EventArgs e)
        {
            byte[] bData = new byte[6];
            if (!ushort.TryParse(tb_stray_light_user.Text, out ushort temp)) { MessageBox.Show("输入数据格式错误"); return; }
            bData[0] = 0x55;
            bData[1] = 0xFA;
            bData[2] = 0x02;
            bData[3] = (byte)temp;
            bData[4] = 0x00;
            bData[5] = (byte)(bData[0] ^ bData[1] ^ bData[2] ^ bData[3] ^ bData[4]);

            this.SendPort(bData);

            this.listBox_TX.Items.Add(BitConverter.ToString(bData, 0, 6));
            this.listBox_TX.SelectedIndex = this.listBox_TX.Items.Count - 1;

            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Standard form disposal: designer components are released only when disposing is true and
        /// components exist, and then the base Form releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
