/*
 * Builds fixed-format command frames from the form's text boxes and combo boxes and writes them to
 * the serial link through SendPort, one frame per button click. Every frame starts with 0x55, then
 * a command code, then a byte giving the payload length, then the payload, and ends with an XOR of
 * all bytes before it, so each frame's total length is its length byte plus four. After sending, a
 * handler appends the frame as hyphenated hex to listBox_TX, selects that newest entry and
 * increments the shared tx_cnt counter shown in tb_txcnt. Where a handler reads numeric fields, it
 * parses them before filling the frame, and a parse failure shows the format-error message and
 * returns without sending or counting.
 */
namespace SerialPortControl
{
	using System;
	using System.Windows.Forms;
	using System.Threading;
	using System.IO.Ports;
    
    public partial  class MainForm : System.Windows.Forms.Form
    {

        /// <summary>
        /// Resets both on-screen logs and both frame counters together, so tb_txcnt and tb_rxcnt
        /// restart from zero alongside the now empty lists. Only the display and the counters
        /// change; nothing is sent.
        /// </summary>
        private void btn_clr_Click(object sender, EventArgs e)
        {
            lb_data.Items.Clear();
            listBox_TX.Items.Clear();
            tx_cnt = 0;
            rx_cnt = 0;
            // The boxes are set to "0" directly rather than from the counters; both counters were
            // just zeroed, so the two agree.
            tb_txcnt.Text = "0";
            tb_rxcnt.Text = "0";
        }

        /// <summary>
        /// Sends command code 0x00 with two zero payload bytes. With an empty payload the checksum
        /// reduces to 0x55 ^ 0x02 ^ code, so this frame is 55-00-02-00-00-57.
        /// </summary>
        private void bt_stop_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];

            cmd[0] = 0x55;
            cmd[1] = 0x00;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3]=0x00;
            cmd[4]=0x00;
            // The checksum must be the last byte written, after every payload byte, because it
            // folds in all five bytes before it. A receiver can check the frame by XOR-ing all six
            // bytes and expecting zero.
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3]^cmd[4]);

            // The frame is logged and counted only after SendPort returns, so if SendPort throws,
            // neither listBox_TX nor tx_cnt changes.
            SendPort(cmd);
            // BitConverter.ToString renders the bytes as uppercase hex pairs joined by hyphens.
            // The count 6 must match the frame length: a smaller count logs a truncated frame, and
            // a larger one throws.
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            // Selecting the last index keeps the most recently sent frame highlighted and scrolled
            // into view.
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            // tx_cnt counts frames, not bytes, and is the same counter that btn_clr_Click resets.
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends code 0x02 with two one-byte values: the low byte of tb_enlarge_state in cmd[3] and
        /// the low byte of tb_freq_set in cmd[4]. Both boxes accept 0 to 65535, but the casts drop
        /// the high byte, so 300 goes out as 0x2C. With a state of 1 and a frequency of 10, the
        /// frame is 55-02-02-01-0A-5E.
        /// </summary>
        private void bt_cycle_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            ushort system_state ;  
            // freq_set is parsed first. A bad value in either box shows the format error and
            // returns before any frame byte is set.
            if (!ushort.TryParse(tb_freq_set.Text, out ushort freq_set)) { MessageBox.Show("输入数据格式错误"); return; }

            if (!ushort.TryParse(tb_enlarge_state.Text, out system_state)) { MessageBox.Show("输入数据格式错误"); return; }
            cmd[0] = 0x55;
            cmd[1] = 0x02;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = (byte)(system_state);
            cmd[4] = (byte)(freq_set);
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2]  ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends code 0x01 with only the low byte of tb_enlarge_state and a zero second payload
        /// byte; tb_freq_set is not read here. For a state of 2, the frame is 55-01-02-02-00-54.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            ushort system_state ;
            if (!ushort.TryParse(tb_enlarge_state.Text, out system_state)) { MessageBox.Show("输入数据格式错误"); return; }

            cmd[0] = 0x55;
            cmd[1] = 0x01;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = (byte)(system_state);
            cmd[4] = 0;
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2]^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends code 0x03 with no data, always as the fixed frame 55-03-02-00-00-54.
        /// </summary>
        private void btn_cj_cnf_check_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            cmd[0] = 0x55;
            cmd[1] = 0x03;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = 0x00;
            cmd[4] = 0x00;
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends the full 16-bit value from tb_bld under code 0x04, high byte first. For 1000
        /// (0x03E8), the payload is 03 E8 and the frame is 55-04-02-03-E8-B8.
        /// </summary>
        private void btn_cj_cnf_set_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            ushort cj_cnf;
            if (!ushort.TryParse(tb_bld.Text, out cj_cnf)) { MessageBox.Show("输入数据格式错误"); return; }

            cmd[0] = 0x55;
            cmd[1] = 0x04;//命令头
            cmd[2] = 0x02;//命令长度
            // The shift and the mask split the value big-endian. Swapping cmd[3] and cmd[4] would
            // change the byte order the device receives, yet the checksum would still match,
            // because XOR does not depend on order.
            cmd[3] = (byte)(cj_cnf >> 8);
            cmd[4] = (byte)(cj_cnf & 0xff);
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }
        
        /// <summary>
        /// Sends ten signed 16-bit values from tb_adj1 through tb_adj10 under code 0xD0. Each value
        /// is sent in two's complement, high byte then low byte, giving 20 payload bytes in a
        /// 24-byte frame. For -2 the pair is FF FE; for 300 it is 01 2C.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[24];

            // Every box is validated before any value is used, so one bad entry aborts the whole
            // frame. It also ensures the Int16.Parse calls below cannot throw on bad format or
            // range.
            foreach (TextBox tb_adj in new TextBox[] { tb_adj1, tb_adj2, tb_adj3, tb_adj4, tb_adj5, tb_adj6, tb_adj7, tb_adj8, tb_adj9, tb_adj10 })
            {
                if (!Int16.TryParse(tb_adj.Text, out short adj)) { MessageBox.Show("输入数据格式错误"); return; }
            }
            // Int16.Parse yields -32768 to 32767, and widening to int extends the sign. A negative
            // value therefore has all its upper bits set, and (byte)(x >> 8) still yields its
            // two's-complement high byte.
            int adj1 = Int16.Parse(tb_adj1.Text);
            if ((adj1 & 0x8000) == 0x8000)
                adj1 |= 0x8000;
            else
                adj1 &= 0x7fff;

            int adj2 = Int16.Parse(tb_adj2.Text);
            if ((adj2 & 0x8000) == 0x8000)
                adj2 |= 0x8000;
            else
                adj2 &= 0x7fff;

            int adj3 = Int16.Parse(tb_adj3.Text);
            if ((adj3 & 0x8000) == 0x8000)
                adj3 |= 0x8000;
            else
                adj3 &= 0x7fff;

            int adj4 = Int16.Parse(tb_adj4.Text);
            if ((adj4 & 0x8000) == 0x8000)
                adj4 |= 0x8000;
            else
                adj4 &= 0x7fff;

            int adj5 = Int16.Parse(tb_adj5.Text);
            if ((adj5 & 0x8000) == 0x8000)
                adj5 |= 0x8000;
            else
                adj5 &= 0x7fff;

            int adj6 = Int16.Parse(tb_adj6.Text);
            if ((adj6 & 0x8000) == 0x8000)
                adj6 |= 0x8000;
            else
                adj6 &= 0x7fff;

            int adj7 = Int16.Parse(tb_adj7.Text);
            if ((adj7 & 0x8000) == 0x8000)
                adj7 |= 0x8000;
            else
                adj7 &= 0x7fff;

            int adj8 = Int16.Parse(tb_adj8.Text);
            if ((adj8 & 0x8000) == 0x8000)
                adj8 |= 0x8000;
            else
                adj8 &= 0x7fff;

            int adj9 = Int16.Parse(tb_adj9.Text);
            if ((adj9 & 0x8000) == 0x8000)
                adj9 |= 0x8000;
            else
                adj9 &= 0x7fff;

            int adj10 = Int16.Parse(tb_adj10.Text);
            if ((adj10 & 0x8000) == 0x8000)
                adj10 |= 0x8000;
            else
                adj10 &= 0x7fff;


            // Each of the ten values takes two bytes, so the frame is 3 header bytes, 20 payload
            // bytes and one checksum.
            cmd[0] = 0x55;
            cmd[1] = 0xd0;//命令头
            cmd[2] = 20;//命令长度
            // Values are placed in box order, tb_adj1 through tb_adj10, at offsets 3 to 22, each
            // high byte before its low byte.
            cmd[3] = (byte)(adj1>>8);
            cmd[4] = (byte)(adj1);
            cmd[5] = (byte)(adj2>>8);
            cmd[6] = (byte)(adj2 );
            cmd[7] = (byte)(adj3>>8);
            cmd[8] = (byte)(adj3 );
            cmd[9] = (byte)(adj4>>8);
            cmd[10] = (byte)(adj4 );
            cmd[11] = (byte)(adj5>>8);
            cmd[12] = (byte)(adj5 );
            cmd[13] = (byte)(adj6>>8);
            cmd[14] = (byte)(adj6 );
            cmd[15] = (byte)(adj7>>8);
            cmd[16] = (byte)(adj7 );
            cmd[17] = (byte)(adj8>>8);
            cmd[18] = (byte)(adj8 );
            cmd[19] = (byte)(adj9>>8);
            cmd[20] = (byte)(adj9 );
            cmd[21] = (byte)(adj10>>8);
            cmd[22] = (byte)(adj10 );
            // The checksum folds in all 23 preceding bytes. Adding or moving a field means
            // changing this XOR chain, the array size and cmd[2] together.
            cmd[23] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4] ^ cmd[5] ^ cmd[6] ^ cmd[7] ^ cmd[8] ^ cmd[9] ^ cmd[10] ^ cmd[11] ^ cmd[12] ^ cmd[13] ^ cmd[14] ^ cmd[15] ^ cmd[16] ^ cmd[17] ^ cmd[18] ^ cmd[19] ^ cmd[20] ^ cmd[21] ^ cmd[22]);

            SendPort(cmd);
            // The length 24 covers the whole frame, checksum included.
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 24));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
            // Blocks the UI thread for 10 ms after the log update, so the form handles no other
            // input until this click finishes.
            Thread.Sleep(10);
        }
        
        /// <summary>
        /// Sends code 0x06 with no data; the frame is always 55-06-02-00-00-51.
        /// </summary>
        private void btn_laser_num_chk_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            cmd[0] = 0x55;
            cmd[1] = 0x06;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = 0x00;
            cmd[4] = 0x00;
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends tb_hvinit as an unsigned 16-bit value, big-endian, under code 0x07. For 500
        /// (0x01F4), the frame is 55-07-02-01-F4-A5.
        /// </summary>
        private void bt_hvinit_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            ushort hvinit;
            // ushort.TryParse rejects negatives, values above 65535 and non-numeric text, so an
            // out-of-range entry never reaches the frame.
            if (!ushort.TryParse(tb_hvinit.Text, out hvinit)) { MessageBox.Show("输入数据格式错误"); return; }

            cmd[0] = 0x55;
            cmd[1] = 0x07;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = (byte)(hvinit >> 8);
            cmd[4] = (byte)(hvinit & 0xff);
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends code 0x09 with a zero payload, always as 55-09-02-00-00-5E.
        /// </summary>
        private void bt_hvchk_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            cmd[0] = 0x55;
            cmd[1] = 0x09;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = 0x00;
            cmd[4] = 0x00;
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4] );

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends code 0x0A with a zero payload, always as 55-0A-02-00-00-5D.
        /// </summary>
        private void bt_n5v_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            cmd[0] = 0x55;
            cmd[1] = 0x0A;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = 0x00;
            cmd[4] = 0x00;
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends code 0x0D with a zero payload, always as 55-0D-02-00-00-5A.
        /// </summary>
        private void bt_hbldchk_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            cmd[0] = 0x55;
            cmd[1] = 0x0D;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = 0x00;
            cmd[4] = 0x00;
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends code 0x0E with a zero payload, always as 55-0E-02-00-00-59.
        /// </summary>
        private void bt_pluschk_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            cmd[0] = 0x55;
            cmd[1] = 0x0E;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = 0x00;
            cmd[4] = 0x00;
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Uses the single-value layout with code 0x0B, tb_hbld high byte then low byte. Entering
        /// 65535 gives FF FF, whose bytes cancel in the XOR, so the checksum equals the
        /// zero-payload one, 0x5C.
        /// </summary>
        private void bt_hbld_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            ushort hbld;
            if (!ushort.TryParse(tb_hbld.Text, out hbld)) { MessageBox.Show("输入数据格式错误"); return; }

            cmd[0] = 0x55;
            cmd[1] = 0x0B;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = (byte)(hbld >> 8);
            cmd[4] = (byte)(hbld & 0xff);
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends tb_pluse_min under code 0x0C, big-endian. For 256 (0x0100), the payload is 01 00
        /// and the frame is 55-0C-02-01-00-5A.
        /// </summary>
        private void bt_pluse_min_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            ushort pluse_min;
            if (!ushort.TryParse(tb_pluse_min.Text, out pluse_min)) { MessageBox.Show("输入数据格式错误"); return; }

            cmd[0] = 0x55;
            cmd[1] = 0x0C;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = (byte)(pluse_min >> 8);
            cmd[4] = (byte)(pluse_min & 0xff);
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends code 0xEB with no data, always as 55-EB-02-00-00-BC.
        /// </summary>
        private void btn_chk_id_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            cmd[0] = 0x55;
            cmd[1] = 0xEB;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = 0x00;
            cmd[4] = 0x00;
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends nine unsigned 16-bit values from tb_adjset1 through tb_adjset9 under code 0xD2: 18
        /// payload bytes in a 22-byte frame. Unlike button2_Click, these boxes are parsed as
        /// ushort, so negative entries are rejected rather than encoded in two's complement.
        /// </summary>
        private void button6_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[22];

            // The boxes are checked in order, and the first failure returns at once. Values parsed
            // before it are discarded and nothing is sent.
            if (!ushort.TryParse(tb_adjset1.Text, out ushort adjset1)) { MessageBox.Show("输入数据格式错误"); return; }
            if (!ushort.TryParse(tb_adjset2.Text, out ushort adjset2)) { MessageBox.Show("输入数据格式错误"); return; }
            if (!ushort.TryParse(tb_adjset3.Text, out ushort adjset3)) { MessageBox.Show("输入数据格式错误"); return; }
            if (!ushort.TryParse(tb_adjset4.Text, out ushort adjset4)) { MessageBox.Show("输入数据格式错误"); return; }
            if (!ushort.TryParse(tb_adjset5.Text, out ushort adjset5)) { MessageBox.Show("输入数据格式错误"); return; }
            if (!ushort.TryParse(tb_adjset6.Text, out ushort adjset6)) { MessageBox.Show("输入数据格式错误"); return; }
            if (!ushort.TryParse(tb_adjset7.Text, out ushort adjset7)) { MessageBox.Show("输入数据格式错误"); return; }
            if (!ushort.TryParse(tb_adjset8.Text, out ushort adjset8)) { MessageBox.Show("输入数据格式错误"); return; }
            if (!ushort.TryParse(tb_adjset9.Text, out ushort adjset9)) { MessageBox.Show("输入数据格式错误"); return; }


            cmd[0] = 0x55;
            cmd[1] = 0xD2;//命令头
            // 18 is nine values times two bytes. This byte, the array size of 22 and the checksum
            // chain must change together if a field is added.
            cmd[2] = 18;//命令长度
            cmd[3] = (byte)(adjset1 >> 8);
            cmd[4] = (byte)(adjset1 );
            cmd[5] = (byte)(adjset2 >> 8);
            cmd[6] = (byte)(adjset2 );
            cmd[7] = (byte)(adjset3 >> 8);
            cmd[8] = (byte)(adjset3 );
            cmd[9] = (byte)(adjset4 >> 8);
            cmd[10] = (byte)(adjset4 );
            cmd[11] = (byte)(adjset5 >> 8);
            cmd[12] = (byte)(adjset5 );
            cmd[13] = (byte)(adjset6 >> 8);
            cmd[14] = (byte)(adjset6 );
            cmd[15] = (byte)(adjset7 >> 8);
            cmd[16] = (byte)(adjset7 );
            cmd[17] = (byte)(adjset8 >> 8);
            cmd[18] = (byte)(adjset8 );
            cmd[19] = (byte)(adjset9 >> 8);
            cmd[20] = (byte)(adjset9 );
            cmd[21] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4] ^ cmd[5] ^ cmd[6] ^ cmd[7] ^ cmd[8] ^ cmd[9] ^ cmd[10] ^ cmd[11] ^ cmd[12] ^ cmd[13] ^ cmd[14] ^ cmd[15] ^ cmd[16] ^ cmd[17] ^ cmd[18] ^ cmd[19] ^ cmd[20]);

            SendPort(cmd);
            // Logs all 22 bytes, the checksum included.
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 22));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
            // The same 10 ms UI-thread pause as after the 24-byte frame.
            Thread.Sleep(10);
        }

        /// <summary>
        /// Sends code 0x12 with a zero payload, always as 55-12-02-00-00-45.
        /// </summary>
        private void btn_apdoff_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            cmd[0] = 0x55;
            cmd[1] = 0x12;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = 0x00;
            cmd[4] = 0x00;
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends code 0x11 with a zero payload, always as 55-11-02-00-00-46.
        /// </summary>
        private void btn_apdon_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            cmd[0] = 0x55;
            cmd[1] = 0x11;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = 0x00;
            cmd[4] = 0x00;
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends tb_lrpluset big-endian under code 0x1B. (byte)(lrpluset) keeps only the low 8
        /// bits, so no 0xff mask is needed. For 1, the frame is 55-1B-02-00-01-4D.
        /// </summary>
        private void btn_lrpluset_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            ushort lrpluset;
            if (!ushort.TryParse(tb_lrpluset.Text, out lrpluset)) { MessageBox.Show("输入数据格式错误"); return; }

            cmd[0] = 0x55;
            cmd[1] = 0x1B;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = (byte)(lrpluset >> 8);
            cmd[4] = (byte)(lrpluset );
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends code 0x1C with a zero payload, always as 55-1C-02-00-00-4B.
        /// </summary>
        private void btn_reboot_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            cmd[0] = 0x55;
            cmd[1] = 0x1C;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = 0x00;
            cmd[4] = 0x00;
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends code 0xD1 with a zero payload, always as 55-D1-02-00-00-86.
        /// </summary>
        private void btn_correct_data_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            cmd[0] = 0x55;
            cmd[1] = 0xD1;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = 0x00;
            cmd[4] = 0x00;
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends code 0xD3 with a zero payload, always as 55-D3-02-00-00-84.
        /// </summary>
        private void btn_rang_corr_seting_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            cmd[0] = 0x55;
            cmd[1] = 0xD3;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = 0x00;
            cmd[4] = 0x00;
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4] );

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends tb_pluse_max under code 0x13, high byte first. For 1000 (0x03E8), the frame is
        /// 55-13-02-03-E8-AF.
        /// </summary>
        private void bt_pluse_max_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            ushort pluse_max;
            if (!ushort.TryParse(tb_pluse_max.Text, out pluse_max)) { MessageBox.Show("输入数据格式错误"); return; }

            cmd[0] = 0x55;
            cmd[1] = 0x13;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = (byte)(pluse_max >> 8);
            cmd[4] = (byte)(pluse_max & 0xff);
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends tb_worktime under code 0x20, high byte first. For 60 (0x003C), the payload is 00
        /// 3C and the frame is 55-20-02-00-3C-4B.
        /// </summary>
        private void btn_worktime_setting_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            ushort worktime;
            if (!ushort.TryParse(tb_worktime.Text, out worktime)) { MessageBox.Show("输入数据格式错误"); return; }
            cmd[0] = 0x55;
            cmd[1] = 0x20;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = (byte)(worktime >> 8);
            cmd[4] = (byte)(worktime );
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends code 0x21 with a zero payload, always as 55-21-02-00-00-76.
        /// </summary>
        private void btn_worktime_chk_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            cmd[0] = 0x55;
            cmd[1] = 0x21;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = 0x00;
            cmd[4] = 0x00;
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends the first four characters of tb_hardware_id as raw bytes under code 0xE3, in an
        /// 8-byte frame whose length byte is 4. Casting a char to byte keeps only its low 8 bits,
        /// so characters above U+00FF are not sent as typed. For "ABCD", the frame is
        /// 55-E3-04-41-42-43-44-B6.
        /// </summary>
        private void bt_hardware_id_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[8];
            string str = tb_hardware_id.Text;
            // Text shorter than four characters is refused with a message. Longer text is
            // accepted, and everything after the fourth character is ignored.
            if (str.Length < 4) { MessageBox.Show("硬件ID需4个字符"); return; }
            cmd[0] = 0x55;
            cmd[1] = 0xE3;//命令头
            cmd[2] = 0x04;//命令长度
            cmd[3] = (byte)(str[0]);
            cmd[4] = (byte)(str[1]);
            cmd[5] = (byte)(str[2]);
            cmd[6] = (byte)(str[3]);

            // The checksum covers seven bytes here because the payload is four bytes long.
            cmd[7] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4] ^ cmd[5] ^ cmd[6]);

            SendPort(cmd);
            // The log length is 8 to match this longer frame.
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 8));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends tb_hardware_num under code 0xE4, big-endian, with the same parsing rules as the
        /// other single-value setters.
        /// </summary>
        private void bt_hardware_num_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            ushort hardware_num;
            if (!ushort.TryParse(tb_hardware_num.Text, out hardware_num)) { MessageBox.Show("输入数据格式错误"); return; }

            cmd[0] = 0x55;
            cmd[1] = 0xE4;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = (byte)(hardware_num >> 8);
            cmd[4] = (byte)(hardware_num & 0xff);
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends tb_software_id under code 0xE6, high byte then low byte. Entering 0 sends
        /// 55-E6-02-00-00-B1.
        /// </summary>
        private void bt_software_id_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            ushort software_id;
            if (!ushort.TryParse(tb_software_id.Text, out software_id)) { MessageBox.Show("输入数据格式错误"); return; }

            cmd[0] = 0x55;
            cmd[1] = 0xE6;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = (byte)(software_id >> 8);
            cmd[4] = (byte)(software_id & 0xff);
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends tb_apd_num under code 0xE7, high byte then low byte.
        /// </summary>
        private void bt_apd_num_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            ushort apd_num;
            if (!ushort.TryParse(tb_apd_num.Text, out apd_num)) { MessageBox.Show("输入数据格式错误"); return; }

            cmd[0] = 0x55;
            cmd[1] = 0xE7;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = (byte)(apd_num >> 8);
            cmd[4] = (byte)(apd_num & 0xff);
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends tb_laser_num under code 0xE8, high byte then low byte.
        /// </summary>
        private void bt_laser_num_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            ushort laser_num;
            if (!ushort.TryParse(tb_laser_num.Text, out laser_num)) { MessageBox.Show("输入数据格式错误"); return; }

            cmd[0] = 0x55;
            cmd[1] = 0xE8;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = (byte)(laser_num >> 8);
            cmd[4] = (byte)(laser_num & 0xff);
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends code 0x1A with a zero payload, always as 55-1A-02-00-00-4D.
        /// </summary>
        private void btn_laser_num_clr_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            cmd[0] = 0x55;
            cmd[1] = 0x1A;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = 0x00;
            cmd[4] = 0x00;
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Maps the selection in cb_range_aim to a fixed payload under code 0x22. Index 0, or -1
        /// when nothing is selected, sends 0x0001; index 1 sends 0x0000; index 2 sends 0x0010. Any
        /// higher index leaves state_reg at its initial 0, so it sends the same frame as index 1.
        /// </summary>
        private void btn_aim_seting_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            ushort state_reg=0;
            int index; 

            index = cb_range_aim.SelectedIndex;

            if(index<=0)
                state_reg = 0x01;
            else if(index == 1)
                state_reg = 0x00;
            else if (index == 2)
                state_reg = 0x10;

            cmd[0] = 0x55;
            cmd[1] = 0x22;//命令头
            cmd[2] = 0x02;//命令长度
            // state_reg is at most 0x10 here, so the high byte is always 0x00.
            cmd[3] = (byte)(state_reg >> 8);
            cmd[4] = (byte)(state_reg );
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends tb_reserve_num under code 0xE9, high byte then low byte.
        /// </summary>
        private void bt_reserve_num_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            ushort reserve_num;
            if (!ushort.TryParse(tb_reserve_num.Text, out reserve_num)) { MessageBox.Show("输入数据格式错误"); return; }

            cmd[0] = 0x55;
            cmd[1] = 0xE9;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = (byte)(reserve_num >> 8);
            cmd[4] = (byte)(reserve_num & 0xff);
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Rebuilds the port list from SerialPort.GetPortNames and preselects the first port found.
        /// Clearing the list first removes ports that are no longer present. Nothing is sent, and
        /// tx_cnt is untouched.
        /// </summary>
        private void btn_ssuart_Click(object sender, EventArgs e)
        {
            this.cb_portnum.Items.Clear();
            this.cb_portnum.Items.AddRange(SerialPort.GetPortNames());

            if (this.cb_portnum.Items.Count > 0)
            {
                this.cb_portnum.SelectedIndex = 0;
            }
            else
            {
                // With no ports, the message is written into the combo box's text, so a later read
                // of cb_portnum.Text returns this message instead of a port name.
                this.cb_portnum.Text = "未检测到串口";
            }


        }

        /// <summary>
        /// Sends tb_tpg under code 0x23, big-endian. For 1000, the payload is 03 E8.
        /// </summary>
        private void btn_tpg_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            ushort tpg_dly_num;
            if (!ushort.TryParse(tb_tpg.Text, out tpg_dly_num)) { MessageBox.Show("输入数据格式错误"); return; }

            cmd[0] = 0x55;
            cmd[1] = 0x23;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = (byte)(tpg_dly_num >> 8);
            cmd[4] = (byte)(tpg_dly_num & 0xff);
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends code 0x27 with a zero payload, always as 55-27-02-00-00-70.
        /// </summary>
        private void btn_range_aim_chk_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            cmd[0] = 0x55;
            cmd[1] = 0x27;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = 0x00;
            cmd[4] = 0x00;
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Maps cb_protocol's selection to a payload under code 0x24. Index 0 or -1 sends 0x0001,
        /// index 1 sends 0x0003 and index 2 sends 0x0004. Any higher index falls through and sends
        /// 0x0000.
        /// </summary>
        private void btn_protocol_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            ushort state_reg=0;
            int index; 

            index = cb_protocol.SelectedIndex;

            if(index<=0)
                state_reg = 0x01;
            else if(index == 1)
                state_reg = 0x03;
            else if (index == 2)
                state_reg = 0x04;

            cmd[0] = 0x55;
            cmd[1] = 0x24;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = (byte)(state_reg >> 8);
            cmd[4] = (byte)(state_reg );
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends code 0x25 with a zero payload, always as 55-25-02-00-00-72.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            cmd[0] = 0x55;
            cmd[1] = 0x25;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = 0x00;
            cmd[4] = 0x00;
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends the chosen baud rate divided by 100 under code 0x26. 115200 goes out as 1152
        /// (0x0480, bytes 04 80), and 9600 as 96 (bytes 00 60). Integer division drops any
        /// remainder, so 57601 is sent the same as 57600.
        /// </summary>
        private void btn_baud_setring_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            ushort baud_set;
            // The combo box's text is parsed, so a typed rate is accepted as well as a listed one.
            // uint.TryParse rejects negatives and non-numeric text.
            if (!uint.TryParse(cb_set_baud.Text, out uint baud)) { MessageBox.Show("输入数据格式错误"); return; }
            // Rates above 6553599 give a quotient over 65535, and in an unchecked context the cast
            // keeps only the low 16 bits.
            baud_set =(ushort)(baud/100);

            cmd[0] = 0x55;
            cmd[1] = 0x26;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = (byte)(baud_set >> 8);
            cmd[4] = (byte)(baud_set );
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Sends code 0x28 with a zero payload, always as 55-28-02-00-00-7F.
        /// </summary>
        private void btn_conf_chk_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            cmd[0] = 0x55;
            cmd[1] = 0x28;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = 0x00;
            cmd[4] = 0x00;
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }

        /// <summary>
        /// Builds the same six bytes as btn_reboot_Click, 55-1C-02-00-00-4B, and logs and counts
        /// them the same way.
        /// </summary>
        private void btn_updata_Click(object sender, EventArgs e)
        {
            byte[] cmd = new byte[6];
            cmd[0] = 0x55;
            cmd[1] = 0x1C;//命令头
            cmd[2] = 0x02;//命令长度
            cmd[3] = 0x00;
            cmd[4] = 0x00;
            cmd[5] = (byte)(cmd[0] ^ cmd[1] ^ cmd[2] ^ cmd[3] ^ cmd[4]);

            SendPort(cmd);
            listBox_TX.Items.Add(BitConverter.ToString(cmd, 0, 6));
            listBox_TX.SelectedIndex = listBox_TX.Items.Count - 1;
            tx_cnt++;
            tb_txcnt.Text = tx_cnt.ToString();
        }


    }
}
