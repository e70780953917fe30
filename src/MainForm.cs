/*
 * Windows Forms front end that opens a serial port, writes raw byte arrays to it, and turns
 * incoming bytes into decoded values on screen. Incoming data reaches serialPort1_DataReceived in
 * one of two ways: from the port's own event, or under Mono from a 50 ms polling timer. Each call
 * reads one chunk and merges it into the shared buffer, with the uart_rx_* fields carrying a
 * partial frame from one call to the next. When a frame is complete, the handler checks its
 * checksum and routes it on the command byte at index 1 to the matching controls. Every control
 * update from the handler goes through Invoke. The port must be opened through btn_open_Click
 * before any data flows.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;
using Microsoft.Win32;

namespace SerialPortControl
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Holds the frame being assembled, always starting at index 0. Its 100-byte size limits
        /// both the frame length and the backlog the handler accepts in one read.
        /// </summary>
        private byte[] buffer = new byte[100];//接收数据包
        /// <summary>
        /// Number of bytes collected so far for the current frame. It is the offset where
        /// continuation chunks are appended, and the 0x7E checksum uses it as the frame length.
        /// </summary>
        private int uart_rx_cnt = 0;
        /// <summary>
        /// Expected total frame length, taken from header byte 2. It is byte2+4 for 0x55 frames and
        /// byte2 itself for 0xAA frames. Continuation chunks complete a frame when uart_rx_cnt
        /// equals this value.
        /// </summary>
        private int uart_rx_len = 0;
        /// <summary>
        /// Set to 1 while a started frame still waits for more bytes. While it is 0, chunks that do
        /// not begin with a header byte are ignored.
        /// </summary>
        private int uart_rx_sop = 0;
        /// <summary>
        /// Set to 1 once buffer holds a whole frame. The decode block clears it, so the same frame
        /// is not decoded again on a later call.
        /// </summary>
        private int uart_rx_eop = 0;
        private int tx_cnt = 0;
        /// <summary>
        /// Count of frames that passed the decode gate, shown in tb_rxcnt.
        /// </summary>
        private int rx_cnt = 0;
        /// <summary>
        /// Only the Mono polling timer reads this flag, so it skips its poll while the port is
        /// being closed.
        /// </summary>
        private bool closing = false;//正在关闭串口
        private string fileName;
        private System.IO.FileStream fs;
        private System.IO.StreamWriter sw;

        public MainForm()
        {
            InitializeComponent();
            if (Type.GetType("Mono.Runtime") != null)//Mono下不触发DataReceived，定时查询串口
            {
                // A Windows Forms timer ticks on the UI thread, so on this path the handler runs
                // on the UI thread and its Invoke calls run the delegates directly.
                Timer timer_rx = new Timer(components);
                timer_rx.Interval = 50;
                // Passes null for the event arguments; the handler never reads them, so the call
                // behaves the same as a real DataReceived event.
                timer_rx.Tick += (s, e) => { if (!closing && serialPort1.IsOpen && serialPort1.BytesToRead > 0) serialPort1_DataReceived(serialPort1, null); };
                timer_rx.Start();
            }
        }

        /// <summary>
        /// Writes the whole array in one call. If the port is closed, the data is dropped after a
        /// message box, with nothing queued for later.
        /// </summary>
        private void SendPort(byte[] data)
        {
            if (!serialPort1.IsOpen)
            {
                MessageBox.Show("串口未打开");
                return;
            }
            serialPort1.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Toggles the port: if it is open, the port is closed and the method returns; otherwise
        /// the port is configured from the two combo boxes and opened.
        /// </summary>
        private void btn_open_Click(object sender, EventArgs e)
        {
            if (serialPort1.IsOpen)
            {
                // Set before the close thread starts so the Mono timer stops polling a port that
                // is going away.
                closing = true;
                System.Threading.Thread th_close = new System.Threading.Thread(serialPort1.Close);//另起线程关闭，接收线程中的Invoke仍能执行，不会互相等待
                th_close.Start();
                while (th_close.IsAlive) Application.DoEvents();
                // Cleared only after the close thread has finished, so polling cannot resume on a
                // half-closed port.
                closing = false;
                btn_open.Text = "打开串口";
                return;
            }
            try
            {
                // int.Parse throws on a non-numeric baud text, and Open throws if the named port
                // cannot be opened. Both land in the catch below, and the button text stays
                // unchanged.
                serialPort1.PortName = cb_portnum.Text;
                serialPort1.BaudRate = int.Parse(cb_baud.Text);
                serialPort1.Open();
                btn_open.Text = "关闭串口";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btn_save_Click(object sender, EventArgs e)
        {
            // All saving is delegated to recv_savefile.
            recv_savefile();
        }

        /// <summary>
        /// SerialPort raises DataReceived on a secondary thread, so every control change here goes
        /// through Invoke. Each call reads one chunk, updates the frame-assembly state, and decodes
        /// buffer only when a complete frame is flagged.
        /// </summary>
        private void serialPort1_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            int i;
            int rx_data_len;
            byte chk_res = 0;
            float R = 0;
            float R2 = 0;
            float R3 = 0;
            int len = 0;
            byte[] ReDatas;
            System.Threading.Thread.Sleep(10);//需要睡眠下，才能接受完整数据，我这里8ms太少，设置10ms吧
            if (serialPort1.BytesToRead == 0)//如果收到字符为空则返回
            {
                return;
            }
            // A backlog of 100 or more bytes cannot fit the frame buffer, so all of it is thrown
            // away. Any partially assembled frame keeps its state until a new header chunk
            // arrives.
            if (serialPort1.BytesToRead>= buffer.Length)
            {
                serialPort1.DiscardInBuffer();//积压过多，丢弃后重新接收
                return;            
            }
            // BytesToRead is read again here and may have grown since the check above. If it
            // reached 100 or more, len becomes 0 and the Read below copies nothing, leaving
            // ReDatas all zero.
            len = serialPort1.BytesToRead;
            if(len>=buffer.Length)
            {
                len = 0;            
            }
          
             // ReDatas always has the full buffer size, so fixed indexes such as ReDatas[5] stay
             // in range even for short chunks. In that case they read as zero.
             ReDatas = new byte[buffer.Length];
            // Copies up to len bytes into the start of ReDatas; the rest of the array stays zero.
            serialPort1.Read(ReDatas, 0, len);
            serialPort1.DiscardInBuffer();//丢弃来自串口的数据

            /*拼接数据包*/
            if ((ReDatas[0] == 0x55) ||(ReDatas[0] == 0x7E)||(ReDatas[0]==0xAA))
            {
                // A chunk whose first byte is 0x55, 0x7E or 0xAA always starts a new frame and
                // overwrites buffer from index 0. Any other first byte is treated as the
                // continuation of a frame already started. For 0x7E, a byte 5 of 0xd1, 0xd2 or
                // 0xd3 marks a frame that arrived whole in this chunk.
                if(ReDatas[0]==0x7E)
                {
                    if((ReDatas[5]==0xd1)||(ReDatas[5]==0xd2)||(ReDatas[5]==0xd3))
                    {
                        // uart_rx_cnt must be set for a complete 0x7E frame because its checksum
                        // range is computed from uart_rx_cnt.
                        uart_rx_cnt = len;
                        uart_rx_eop = 1;
                        // CopyTo moves all 100 bytes, so everything past len in buffer becomes
                        // zero and no bytes from an earlier frame remain.
                        ReDatas.CopyTo(buffer, 0);
                    }
                    else
                    {
                       uart_rx_cnt = len;
                       uart_rx_eop = 0;
                       // Starts a partial 0x7E frame. Only continuation chunks can complete it.
                       uart_rx_sop = 1;
                       ReDatas.CopyTo(buffer, 0);
                    }
                }
               else if (ReDatas[0] == 0x55)
                {
                    // In a 0x55 frame, byte 2 is the payload length. The whole frame is header,
                    // command, length, payload and checksum, which is byte2+4 bytes. For example,
                    // byte2 = 7 and an 11-byte chunk gives 7 == 11-4, so the frame is complete.
                    if (ReDatas[2] == len - 4)
                    {
                        uart_rx_eop = 1;
                        ReDatas.CopyTo(buffer, 0);
                    }
                    else
                    {
                        // Stores the full expected size. For example, byte2 = 9 gives 13, so an
                        // 8-byte first chunk waits for 5 more bytes.
                        uart_rx_len = ReDatas[2] + 4;
                        uart_rx_cnt = len;
                        uart_rx_eop = 0;
                        uart_rx_sop = 1;
                        ReDatas.CopyTo(buffer, 0);
                    }                   
                }
                else if(ReDatas[0]==0xAA)
               {
                    // In an 0xAA frame, byte 2 already counts the whole frame. For example, byte2
                    // = 16 and a 16-byte chunk is complete; a 10-byte chunk stores 16 and waits
                    // for 6 more bytes.
                    if (ReDatas[2] == len)
                    {
                        uart_rx_eop = 1;
                        ReDatas.CopyTo(buffer, 0);
                    }
                    else
                    {
                        uart_rx_len = ReDatas[2] ;
                        uart_rx_cnt = len;
                        uart_rx_eop = 0;
                        uart_rx_sop = 1;
                        ReDatas.CopyTo(buffer, 0);
                    }   

               
               }
               
            }
            else 
            {
              
                // Continuation bytes are used only while a frame is open. Otherwise the chunk is
                // dropped.
                if (uart_rx_sop == 1)
                {
                    // The append is skipped if it would run past the buffer, but the count still
                    // advances by len.
                    if (uart_rx_cnt + len <= buffer.Length)
                        Array.Copy(ReDatas, 0, buffer, uart_rx_cnt, len);//续接到数据包
                    uart_rx_cnt += len;
                    // Completion needs the count to match exactly. For example, with 13 expected,
                    // chunks of 8 and then 5 reach 13, which sets eop and closes the frame.
                    if (uart_rx_len == uart_rx_cnt)
                    {
                        uart_rx_eop = 1;
                        uart_rx_sop = 0;
                    }
                }
              
            }

            System.Threading.Thread.Sleep(10);//需睡眠保证数据完整性
            // Decoding runs only when a frame is flagged complete and buffer still starts with one
            // of the three header bytes.
            if (((buffer[0] == 0x55) && (uart_rx_eop == 1)) || ((buffer[0] == 0x7E) && (uart_rx_eop == 1))||((buffer[0]==0xAA) && (uart_rx_eop==1)))
                {                                    
                    // Invoke blocks until the UI thread has run the increment. rx_cnt is therefore
                    // only changed on the UI thread.
                    tb_rxcnt.Invoke((Action)(() => { rx_cnt++; tb_rxcnt.Text = rx_cnt.ToString(); }));
                    // Cleared before decoding so that later calls without a new frame skip this
                    // block.
                    uart_rx_eop = 0;

                    /*数据效验*/
                    if (buffer[0] == 0x55)
                    {
                        // The 0x55 checksum XORs bytes 0 through byte2+2 and compares the result
                        // with byte byte2+3. For example, with byte2 = 7 it XORs bytes 0 to 9 and
                        // compares with byte 10.
                        rx_data_len = buffer[2] + 3;
                        chk_res = buffer[0];                      
                        for (i = 1; i < rx_data_len; i++)
                        {                            
                            chk_res = (byte)(buffer[i] ^ chk_res);
                        }             
                        if (chk_res != buffer[rx_data_len])
                        {
                            // A mismatch is only logged to lb_data, and the list is scrolled to
                            // it. The decoding below still runs on the same buffer.
                            lb_data.Invoke((Action)(() => { lb_data.Items.Add("效验错误"); lb_data.SelectedIndex = lb_data.Items.Count - 1; }));
                        }                         
                        
                    }
                    else if (buffer[0] == 0x7E)
                    {
                        // The 0x7E checksum XORs from byte 1 up to uart_rx_cnt-3 and compares with
                        // byte uart_rx_cnt-2. The header byte and the last byte are excluded. For
                        // example, with uart_rx_cnt = 12 it XORs bytes 1 to 9 and compares with
                        // byte 10.
                        chk_res = buffer[1];
                        for (i = 2; i < uart_rx_cnt - 2; i++)
                        {
                            chk_res = (byte)(buffer[i] ^ chk_res);
                        }
                        if (chk_res != buffer[uart_rx_cnt-2])
                        {
                            lb_data.Invoke((Action)(() => { lb_data.Items.Add("效验错误"); lb_data.SelectedIndex = lb_data.Items.Count - 1; }));
                        }                         
                    }
                    else if (buffer[0] == 0xAA)
                    {
                        // The 0xAA checksum is an additive sum, wrapped to a byte by the cast,
                        // over bytes 0 through byte2-3, compared with byte byte2-2. For example,
                        // with byte2 = 16 it sums bytes 0 to 13 and compares with byte 14.
                        rx_data_len = buffer[2];
                        chk_res = buffer[0];
                        for (i = 1; i < rx_data_len - 2; i++)
                        {
                            chk_res = (byte)(buffer[i] + chk_res);
                        }
                        if (chk_res != buffer[rx_data_len-2])
                        {
                            lb_data.Invoke((Action)(() => { lb_data.Items.Add("效验错误"); lb_data.SelectedIndex = lb_data.Items.Count - 1; }));
                        }  
                    }
                    
                    // For all three header types the command byte sits at index 1. Commands 1 and
                    // 2 carry a status byte at index 3, whose eight bits are shown one per text
                    // box below.
                    if((buffer[1] == 2) ||(buffer[1] == 1))
                    {                   
                        if ((buffer[3] & 0x80) == 0x80)//主波
                        {
                            tb_bit7.Invoke((Action)(() => { tb_bit7.Text = "有主波"; }));
                        }
                        else
                        {
                            tb_bit7.Invoke((Action)(() => { tb_bit7.Text = "无主波"; }));
                        }

                        if ((buffer[3] & 0x40) == 0x40)//回波
                        {
                            tb_bit6.Invoke((Action)(() => { tb_bit6.Text = "有回波"; }));
                        }
                        else
                        {
                            tb_bit6.Invoke((Action)(() => { tb_bit6.Text = "无回波"; }));
                        }

                        if ((buffer[3] & 0x20) == 0x20)//激光导通 继电器开启/导通
                        {
                            tb_bit5.Invoke((Action)(() => { tb_bit5.Text = "激光正常"; }));
                        }
                        else
                        {
                            tb_bit5.Invoke((Action)(() => { tb_bit5.Text = "激光故障"; }));
                        }

                        if ((buffer[3] & 0x10) == 0x10)//距离正常
                        {
                            tb_bit4.Invoke((Action)(() => { tb_bit4.Text = "工作正常"; }));
                        }
                        else
                        {
                            tb_bit4.Invoke((Action)(() => { tb_bit4.Text = "超时警告"; }));
                        }
                        if ((buffer[3] & 0x8) == 0x8)//有强光
                        {
                            tb_bit3.Invoke((Action)(() => { tb_bit3.Text = "有强光"; }));
                        }
                        else
                        {
                            tb_bit3.Invoke((Action)(() => { tb_bit3.Text = "无强光"; }));
                        }

                        if ((buffer[3] & 0x4) == 0x4)//APD状态
                        {
                            tb_bit2.Invoke((Action)(() => { tb_bit2.Text = "APD正常"; }));
                        }
                        else
                        {
                            tb_bit2.Invoke((Action)(() => { tb_bit2.Text = "APD错误"; }));
                        }

                        if ((buffer[3] & 0x2) == 0x2)//有前目标
                        {
                            tb_bit1.Invoke((Action)(() => { tb_bit1.Text = "有前目标"; }));
                        }
                        else
                        {
                            tb_bit1.Invoke((Action)(() => { tb_bit1.Text = "无前目标"; }));
                        }

                        if ((buffer[3] & 0x1) == 0x1)//有后目标
                        {
                            tb_bit0.Invoke((Action)(() => { tb_bit0.Text = "有后目标"; }));
                        }
                        else
                        {
                            tb_bit0.Invoke((Action)(() => { tb_bit0.Text = "无后目标"; }));
                        }

                        // Also shows the raw status byte in decimal. For example, 0xB4 is shown as
                        // "180".
                        tb_enlarge_state1.Invoke((Action)(() => { tb_enlarge_state1.Text = buffer[3].ToString(); }));
                     

                        // Length byte 7 carries three 24-bit big-endian values at bytes 4-6, 7-9
                        // and 10-12, each scaled by 0.1. For example, bytes 00 04 D2 give 1234,
                        // shown as "123.4".
                        if (buffer[2] == 7)
                        {
                            R = (float)(((buffer[4]) * 65536 + (buffer[5]) * 256 + (buffer[6]) ) * 0.1);
                            R2 = (float)(((buffer[7]) * 65536 + (buffer[8]) * 256 + (buffer[9])) * 0.1);
                            R3 = (float)(((buffer[10]) * 65536 + (buffer[11]) * 256 + (buffer[12]) ) * 0.1);
                            tb_rang1.Invoke((Action)(() => { tb_rang1.Text = R.ToString("F1"); }));
                            tb_rang2.Invoke((Action)(() => { tb_rang2.Text = R2.ToString("F1");}));
                            tb_rang3.Invoke((Action)(() => { tb_rang3.Text = R3.ToString("F1"); }));
                        }
                        else if (buffer[2] == 10)
                        {
                            R = (float)(((buffer[4]) * 65536 + (buffer[5]) * 256 + (buffer[6])) * 0.1);
                            R2 = (float)(((buffer[7]) * 65536 + (buffer[8]) * 256 + (buffer[9])) * 0.1);
                            R3 = (float)(((buffer[10]) * 65536 + (buffer[11]) * 256 + (buffer[12])) * 0.1);
                            tb_rang1.Invoke((Action)(() => { tb_rang1.Text = R.ToString("F1"); }));
                            tb_rang2.Invoke((Action)(() => { tb_rang2.Text = R2.ToString("F1"); }));
                            // With length byte 10, the third value is still computed, but its box
                            // is disabled instead of written.
                            tb_rang3.Invoke((Action)(() => { tb_rang3.Enabled = false; }));
                        }
                        // Byte 11 is shown raw, and byte 12 is read as a signed temperature.
                        tb_apdhv.Invoke((Action)(() => { tb_apdhv.Text = buffer[11].ToString(); }));
   
                        int apd_tmp = buffer[12];
                        if ((apd_tmp & 0x80) == 0x80)
                        {
                            // This is a two's-complement conversion of one byte. For example, 0xF6
                            // = 246; 246 XOR 255 = 9, and -9-1 gives -10.
                            apd_tmp = -(apd_tmp ^ 0xFF) - 1;
                        }
                      
                        tb_apdtmp.Invoke((Action)(() => { tb_apdtmp.Text = apd_tmp.ToString(); }));
                    }
                    else 
                    {
                        // For any command other than 1 or 2, the range boxes are zeroed and the
                        // bit boxes go back to their label text.
                        tb_rang1.Invoke((Action)(() => { tb_rang1.Text = "0"; tb_rang2.Text = "0"; tb_rang3.Text = "0"; }));

                        tb_bit7.Invoke((Action)(() => { tb_bit7.Text = "主波状态"; }));
                        tb_bit6.Invoke((Action)(() => { tb_bit6.Text = "回波状态"; }));
                        tb_bit5.Invoke((Action)(() => { tb_bit5.Text = "激光状态"; }));
                        tb_bit4.Invoke((Action)(() => { tb_bit4.Text = "距离正常"; }));
                        tb_bit3.Invoke((Action)(() => { tb_bit3.Text = "超距状态"; }));
                        tb_bit2.Invoke((Action)(() => { tb_bit2.Text = "APD状态"; }));
                        tb_bit1.Invoke((Action)(() => { tb_bit1.Text = "前目标"; }));
                        tb_bit0.Invoke((Action)(() => { tb_bit0.Text = "后目标 "; }));
           
                    }
                    // This second chain is separate from the one above, so command 1 or 2 frames
                    // still pass through it without matching here. Command 3 carries raw bytes and
                    // 16-bit big-endian pairs.
                    if (buffer[1] == 3)
                    {
                        tb_n5v_1.Invoke((Action)(() => { tb_n5v_1.Text = buffer[3].ToString(); }));
                        tb_n5v.Invoke((Action)(() => { tb_n5v.Text = buffer[4].ToString(); }));
                        tb_bld.Invoke((Action)(() => { tb_bld.Text = (buffer[5] * 256 + buffer[6]).ToString(); }));
                        tb_apdhv.Invoke((Action)(() => { tb_apdhv.Text = buffer[7].ToString(); }));

                        int apd_tmp = buffer[8];
                        if ((apd_tmp & 0x80) == 0x80)
                        {
                            apd_tmp = -(apd_tmp ^ 0xFF) - 1;
                        }

                        // Invoke runs synchronously, so the captured apd_tmp is read before the
                        // method moves on.
                        tb_apdtmp.Invoke((Action)(() => { tb_apdtmp.Text = apd_tmp.ToString(); }));
                        tb_p5v.Invoke((Action)(() => { tb_p5v.Text = (buffer[9] * 256 + buffer[10]).ToString(); }));
                    }
                    else if (buffer[1] == 6)
                    {
                         // This is a 32-bit big-endian count. The arithmetic is done in int, so
                         // with byte 3 at 0x80 or more the value wraps and is shown as negative.
                         tb_lsnum.Invoke((Action)(() => { tb_lsnum.Text = (buffer[3] * 0x1000000 + buffer[4] * 0x10000 + buffer[5]*0x100 + buffer[6]).ToString(); }));
                    }
                    else if (buffer[1] == 0xf9)
                    {
                        // Only bit 2 of byte 3 decides the result text; the other bits are not
                        // read.
                        if ((buffer[3] & 0x04) == 0x04)
                        {
                            tb_stray_light_cal.Invoke((Action)(() => { tb_stray_light_cal.Text = "采集成功"; }));
                        }
                        else
                        {
                            tb_stray_light_cal.Invoke((Action)(() => { tb_stray_light_cal.Text = "采集失败"; })); 
                        }
                    }
                    else if (buffer[1] == 0xB1)
                    {                        
                        // B1 reads one 16-bit big-endian value from bytes 3-4.
                        tb_pluse_freq_set.Invoke((Action)(() => { tb_pluse_freq_set.Text = (buffer[3] * 256 + buffer[4]).ToString(); })); 
                         
                    }
                    else if (buffer[1] == 0xB2)
                    {
                        tb_pluse_width_set.Invoke((Action)(() => { tb_pluse_width_set.Text = buffer[3].ToString(); })); 
                    }
                    else if (buffer[1] == 0xB3)
                    {
                        tb_shortrange_bld_set.Invoke((Action)(() => { tb_shortrange_bld_set.Text = buffer[3].ToString(); })); 
                        tb_shortrange_bld_set1.Invoke((Action)(() => { tb_shortrange_bld_set1.Text = buffer[4].ToString(); })); 
                        // The threshold is 24-bit from bytes 5-7, and the stack count is 16-bit
                        // from bytes 8-9.
                        tb_shortrange_threshold.Invoke((Action)(() => { tb_shortrange_threshold.Text = (buffer[5] * 65536 + buffer[6] * 256 + buffer[7]).ToString(); })); 
                        tb_shortrange_stack_num.Invoke((Action)(() => { tb_shortrange_stack_num.Text = (buffer[8] * 256 + buffer[9]).ToString(); })); 
                        
                    }
                    else if (buffer[1] == 0xB4)
                    {
                        tb_shortrange_2_start.Invoke((Action)(() => { tb_shortrange_2_start.Text = buffer[3].ToString(); })); 
                        tb_shortrange_2_off.Invoke((Action)(() => { tb_shortrange_2_off.Text = buffer[4].ToString(); })); 
                        tb_shortrange_threshold2.Invoke((Action)(() => { tb_shortrange_threshold2.Text = (buffer[5] * 65536 + buffer[6] * 256 + buffer[7]).ToString(); })); 
                        tb_shortrange_stack_num2.Invoke((Action)(() => { tb_shortrange_stack_num2.Text = (buffer[8] * 256 + buffer[9]).ToString(); })); 
                    }
                    else if (buffer[1] == 0xB5)
                    {
                        tb_farrange_1_start.Invoke((Action)(() => { tb_farrange_1_start.Text = (buffer[3] * 256 + buffer[4]).ToString(); })); 
                        tb_farrange_1_off.Invoke((Action)(() => { tb_farrange_1_off.Text = (buffer[5] * 256 + buffer[6]).ToString(); })); 
                        // B5 and B6 share one layout: two 16-bit values, a 24-bit threshold at
                        // bytes 7-9, and a 16-bit count at bytes 10-11.
                        tb_farrange_threshold.Invoke((Action)(() => { tb_farrange_threshold.Text = (buffer[7] * 65536 + buffer[8] * 256 + buffer[9]).ToString(); })); 
                        tb_farrange_stack_num.Invoke((Action)(() => { tb_farrange_stack_num.Text = (buffer[10] * 256 + buffer[11]).ToString(); })); 
                    }
                    else if (buffer[1] == 0xB6)
                    {
                        tb_farrange_2_start.Invoke((Action)(() => { tb_farrange_2_start.Text = (buffer[3] * 256 + buffer[4]).ToString(); })); 
                        tb_farrange_2_off.Invoke((Action)(() => { tb_farrange_2_off.Text = (buffer[5] * 256 + buffer[6]).ToString(); })); 
                        tb_farrange_threshold2.Invoke((Action)(() => { tb_farrange_threshold2.Text = (buffer[7] * 65536 + buffer[8] * 256 + buffer[9]).ToString(); })); 
                        tb_farrange_stack_num2.Invoke((Action)(() => { tb_farrange_stack_num2.Text = (buffer[10] * 256 + buffer[11]).ToString(); })); 
                    }
                    else if (buffer[1] == 0xB7)
                    {
                        tb_shortrange_width.Invoke((Action)(() => { tb_shortrange_width.Text = buffer[3].ToString(); })); 
                        tb_shortrange_width1.Invoke((Action)(() => { tb_shortrange_width1.Text = buffer[4].ToString(); })); 
                        tb_farrange_width.Invoke((Action)(() => { tb_farrange_width.Text = buffer[5].ToString(); })); 
                        tb_farrange_width1.Invoke((Action)(() => { tb_farrange_width1.Text = buffer[6].ToString(); })); 
                        tb_echo_smear_threshold.Invoke((Action)(() => { tb_echo_smear_threshold.Text = buffer[7].ToString(); })); 
                    }
                    else if (buffer[1] == 0xB8)
                    {
                        tb_noise_threshold_set.Invoke((Action)(() => { tb_noise_threshold_set.Text = buffer[3].ToString(); })); 
                    }
                    else if (buffer[1] == 0xE1)
                    {
                        // Same 32-bit big-endian layout and int arithmetic as command 6.
                        tb_more_noise_mount.Invoke((Action)(() => { tb_more_noise_mount.Text = (buffer[3]*0x1000000+buffer[4]*0x10000+buffer[5]*0x100+buffer[6]).ToString(); })); 
                    }
                    else if (buffer[1] == 0xAA)
                    {
                        tb_noise_state.Invoke((Action)(() => { tb_noise_state.Text = buffer[3].ToString(); })); 
                    }
                    else if (buffer[1] == 0xE2)
                    {

                        tb_once_state.Invoke((Action)(() => { tb_once_state.Text = buffer[3].ToString(); })); 
                        
                        // E2 alternates pairs of 24-bit values and pairs of 16-bit values, ending
                        // with a 16-bit value at bytes 24-25. All are big-endian.
                        tb_y1_24bit.Invoke((Action)(() => {tb_y1_24bit.Text = (buffer[4] * 65536 + buffer[5] * 256 + buffer[6]).ToString(); }));
                        tb_y2_24bit.Invoke((Action)(() => {tb_y2_24bit.Text = (buffer[7] * 65536 + buffer[8] * 256 + buffer[9]).ToString(); }));
                        tb_x1_16bit.Invoke((Action)(() => {tb_x1_16bit.Text = (buffer[10] * 256 + buffer[11]).ToString(); }));
                        tb_x2_16bit.Invoke((Action)(() =>{tb_x2_16bit.Text = (buffer[12] * 256 + buffer[13]).ToString(); }));
                        tb_y3_24bit.Invoke((Action)(() =>{tb_y3_24bit.Text = (buffer[14] * 65536 + buffer[15] * 256 + buffer[16]).ToString(); }));
                        tb_y4_24bit.Invoke((Action)(() =>{tb_y4_24bit.Text = (buffer[17] * 65536 + buffer[18] * 256 + buffer[19]).ToString(); }));
                        tb_x3_16bit.Invoke((Action)(() =>{tb_x3_16bit.Text = (buffer[20] * 256 + buffer[21]).ToString(); }));
                        tb_x4_16bit.Invoke((Action)(() =>{tb_x4_16bit.Text = (buffer[22] * 256 + buffer[23]).ToString(); }));
                        tb_oncerange_stacktime.Invoke((Action)(() =>{tb_oncerange_stacktime.Text = ((buffer[24] * 256 + buffer[25])).ToString(); }));
                    }
                    else if (buffer[1] == 0xE3)
                    {

                        tb_once_debug_state.Invoke((Action)(() => { tb_once_debug_state.Text = buffer[3].ToString(); }));
                        // Each of these four fields is read as a 16-bit big-endian value from two
                        // bytes.
                        tb_distance_24bit.Invoke((Action)(() =>{tb_distance_24bit.Text = ((buffer[4] * 256 + buffer[5])).ToString(); }));
                        tb_energy_32bit.Invoke((Action)(() =>{tb_energy_32bit.Text = ((buffer[6] * 256 + buffer[7])).ToString(); }));
                        tb_distance_24bit_2.Invoke((Action)(() =>{tb_distance_24bit_2.Text = ((buffer[8] * 256 + buffer[9])).ToString(); }));
                        tb_energy_32bit_1.Invoke((Action)(() =>{tb_energy_32bit_1.Text = ((buffer[10] * 256 + buffer[11])).ToString(); }));

                        tb_apdhv.Invoke((Action)(() => { tb_apdhv.Text = buffer[12].ToString(); }));

                        // Same signed-byte conversion as above, here from byte 13.
                        int apd_tmp = buffer[13];
                        if ((apd_tmp & 0x80) == 0x80)
                        {
                            apd_tmp = -(apd_tmp ^ 0xFF) - 1;
                        }

                        tb_apdtmp.Invoke((Action)(() => { tb_apdtmp.Text = apd_tmp.ToString(); }));
                   }
                    else if (buffer[1] == 0x28)
                    {                 
                        // The 0x28 frame carries device settings as 16-bit big-endian fields at
                        // bytes 3-18, followed by three single-byte codes at bytes 19-21.
                        ushort tpg_dly_num= (ushort)(buffer[3] * 256 + buffer[4]);
                        ushort hv_init = (ushort)(buffer[5] * 256 + buffer[6]);
                        ushort hbld = (ushort)(buffer[7] * 256 + buffer[8]);
                        ushort pluse_num_min = (ushort)(buffer[9] * 256 + buffer[10]);
                        ushort pluse_num_max = (ushort)(buffer[11] * 256 + buffer[12]);
                        ushort pluse_num_t = (ushort)(buffer[13] * 256 + buffer[14]);
                        ushort work_tout_min = (ushort)(buffer[15] * 256 + buffer[16]);
                        // The 16-bit field counts hundreds of baud. For example, bytes 04 80 give
                        // 1152, which becomes 115200.
                        uint baud_rate =(uint)(buffer[17] * 256 + buffer[18])*100;
                        uint range_aim_mode = buffer[19];
                        uint protocol_num = buffer[20];
                        uint rang18m_flag = buffer[21];

                        // All configuration controls are updated in a single Invoke on the group
                        // box, so they change together on the UI thread.
                        gb_conf.Invoke((Action)(() => {  comboBox_lasermodel.Text = tpg_dly_num.ToString();switch(range_aim_mode)
                        {
                            case 0:
                                comboBox_aim_mode.Text = "双 向";
                                break;
                            case 1:
                                comboBox_aim_mode.Text = "正 向";
                                break;
                            case 2:
                                comboBox_aim_mode.Text = "反 向";
                                break;
                            // Mode codes other than 0, 1 and 2 leave the combo box text as it was.
                            default:                       
                            break;
                        }
                         comboBox_balud.Text = baud_rate.ToString();
                         textBoxhv_init.Text = hv_init.ToString();
                         textBoxhbld.Text = hbld.ToString();
                         textBoxpluse_num_min.Text = pluse_num_min.ToString();
                         textBoxpluse_num_max.Text = pluse_num_max.ToString();
                         textBoxrange_num.Text = pluse_num_t.ToString();

                         textBoxrange_time.Text = work_tout_min.ToString();

                       
                        
                         // Only the value 1 checks the box; every other value clears it.
                         if (rang18m_flag == 1)
                         {
                             is18m.Checked = true;
                         }
                         else
                         {
                             is18m.Checked = false;
                         }

                         // Protocol codes other than 0 and 1 leave the combo box text as it was.
                         switch (protocol_num)
                         {
                             case 0:
                                  comboBox_protocol.Text ="TPG200";
                             break;
                             case 1:
                                  comboBox_protocol.Text ="TPG600";
                             break;
                             default:                       
                             break;
                         }
                      
                       
                        }));
                    }
                 
                    else if (buffer[1] == 0xEB)
                    {

                        // Bytes 3-6 and 9-12 are each turned into one character by a direct
                        // byte-to-char cast. Bytes 7-8 are not shown.
                        tb_FPGA_version.Invoke((Action)(() => { tb_FPGA_version.Text = ((char)( buffer[3])).ToString() + ((char)(buffer[4])).ToString() + ((char)(buffer[5])).ToString() + ((char)(buffer[6])).ToString(); }));

                        tb_MCU_version.Invoke((Action)(() => { tb_MCU_version.Text = ((char)(buffer[9])).ToString() + ((char)(buffer[10])).ToString() + ((char)(buffer[11])).ToString() + ((char)(buffer[12])).ToString(); }));
                    }
                    else if ((buffer[0] == 0xAA)&&(buffer[1] == 0xbb))
                    {

                        // This case is reached only when buffer[1] is 0xbb and the frame starts
                        // with 0xAA. The values are shown as dotted decimals, and the second field
                        // includes a 16-bit value taken from bytes 9-10.
                        tb_FPGA_version.Invoke((Action)(() => { tb_FPGA_version.Text = buffer[3].ToString() + "." + buffer[4].ToString() + "." + buffer[5].ToString(); }));

                        tb_MCU_version.Invoke((Action)(() => { tb_MCU_version.Text = buffer[6].ToString() + "." + buffer[7].ToString() + "." + buffer[8].ToString() +"-"+(buffer[9] * 256 + buffer[10]).ToString() + "." + buffer[11].ToString()  + "." + buffer[12].ToString(); }));
                    }
                    else if (buffer[1] == 0xd1)
                    {
                        // d1 carries ten signed 16-bit big-endian values at bytes 3-4 through
                        // 21-22, each scaled by 0.0039*2.5 = 0.00975. For example, FF 38 = 65336;
                        // XOR 0xFFFF gives 199, so the value is -200, shown as about -1.95.
                        int tmp = buffer[3]*256+buffer[4];
                        if ((tmp & 0x8000) == 0x8000)
                        {
                            tmp = -(tmp ^ 0xFFFF) - 1;
                            // Both branches show the same expression; they differ only in the sign
                            // conversion. Because Invoke is synchronous, the captured tmp is read
                            // before it is reassigned for the next field.
                            tb_adj1.Invoke((Action)(() => { tb_adj1.Text = (tmp * 0.0039 * 2.5).ToString(); }));
                        }
                        else
                        {
                            tb_adj1.Invoke((Action)(() => { tb_adj1.Text = (tmp * 0.0039 * 2.5).ToString(); }));
                        }

                      
                        tmp = buffer[5] * 256 + buffer[6];
                        if ((tmp & 0x8000) == 0x8000)
                        {
                            tmp = -(tmp ^ 0xFFFF) - 1;
                            tb_adj2.Invoke((Action)(() => { tb_adj2.Text = (tmp * 0.0039 * 2.5).ToString(); }));
                        }
                        else
                        {
                            tb_adj2.Invoke((Action)(() => { tb_adj2.Text = (tmp * 0.0039 * 2.5).ToString(); }));
                        }

                      
                        tmp = buffer[7] * 256 + buffer[8];
                        if ((tmp & 0x8000) == 0x8000)
                        {
                            tmp = -(tmp ^ 0xFFFF) - 1;
                            tb_adj3.Invoke((Action)(() => { tb_adj3.Text = (tmp * 0.0039 * 2.5).ToString(); }));
                        }
                        else
                        {
                            tb_adj3.Invoke((Action)(() => { tb_adj3.Text = (tmp * 0.0039 * 2.5).ToString(); }));
                        }

                       
                        tmp = buffer[9] * 256 + buffer[10];
                        if ((tmp & 0x8000) == 0x8000)
                        {
                            tmp = -(tmp ^ 0xFFFF) - 1;
                            tb_adj4.Invoke((Action)(() => { tb_adj4.Text = (tmp * 0.0039 * 2.5).ToString(); }));
                        }
                        else
                        {
                            tb_adj4.Invoke((Action)(() => { tb_adj4.Text = (tmp * 0.0039 * 2.5).ToString(); }));
                        }

                        tmp = buffer[11] * 256 + buffer[12];
                        if ((tmp & 0x8000) == 0x8000)
                        {
                            tmp = -(tmp ^ 0xFFFF) - 1;
                            tb_adj5.Invoke((Action)(() => { tb_adj5.Text = (tmp * 0.0039 * 2.5).ToString(); }));
                        }
                        else
                        {
                            tb_adj5.Invoke((Action)(() => { tb_adj5.Text = (tmp * 0.0039 * 2.5).ToString(); }));
                        }

                      
                        tmp = buffer[13] * 256 + buffer[14];
                        if ((tmp & 0x8000) == 0x8000)
                        {
                            tmp = -(tmp ^ 0xFFFF) - 1;
                            tb_adj6.Invoke((Action)(() => { tb_adj6.Text = (tmp * 0.0039 * 2.5).ToString(); }));
                        }
                        else
                        {
                            tb_adj6.Invoke((Action)(() => { tb_adj6.Text = (tmp * 0.0039 * 2.5).ToString(); }));
                        }


                        tmp = buffer[15] * 256 + buffer[16];
                        if ((tmp & 0x8000) == 0x8000)
                        {
                            tmp = -(tmp ^ 0xFFFF) - 1;
                            tb_adj7.Invoke((Action)(() => { tb_adj7.Text = (tmp * 0.0039 * 2.5).ToString(); }));
                        }
                        else
                        {
                            tb_adj7.Invoke((Action)(() => { tb_adj7.Text = (tmp * 0.0039 * 2.5).ToString(); }));
                        }
                  
                        tmp = buffer[17] * 256 + buffer[18];
                        if ((tmp & 0x8000) == 0x8000)
                        {
                            tmp = -(tmp ^ 0xFFFF) - 1;
                            tb_adj8.Invoke((Action)(() => { tb_adj8.Text = (tmp * 0.0039 * 2.5).ToString(); }));
                        }
                        else
                        {
                            tb_adj8.Invoke((Action)(() => { tb_adj8.Text = (tmp * 0.0039 * 2.5).ToString(); }));
                        }

                        tmp = buffer[19] * 256 + buffer[20];
                        if ((tmp & 0x8000) == 0x8000)
                        {
                            tmp = -(tmp ^ 0xFFFF) - 1;
                            tb_adj9.Invoke((Action)(() => { tb_adj9.Text = (tmp * 0.0039 * 2.5).ToString(); }));
                        }
                        else
                        {
                            tb_adj9.Invoke((Action)(() => { tb_adj9.Text = (tmp * 0.0039 * 2.5).ToString(); }));
                        }
                       

                        // The tenth value comes from bytes 21-22, which is the last field of the
                        // d1 frame.
                        tmp = buffer[21] * 256 + buffer[22];
                        if ((tmp & 0x8000) == 0x8000)
                        {
                            tmp = -(tmp ^ 0xFFFF) - 1;
                            tb_adj10.Invoke((Action)(() => { tb_adj10.Text = (tmp * 0.0039 * 2.5).ToString(); }));
                        }
                        else
                        {
                            tb_adj10.Invoke((Action)(() => { tb_adj10.Text = (tmp * 0.0039 * 2.5).ToString(); }));
                        }
                      
                      
                    }
                    else if(buffer[1] == 0xd3)
                    {
                        // d3 carries nine unsigned 16-bit big-endian values at bytes 3-4 through
                        // 19-20, shown without scaling.
                        tb_adjset1.Invoke((Action)(() => { tb_adjset1.Text = (buffer[3] * 256 + buffer[4]).ToString(); }));
                        tb_adjset2.Invoke((Action)(() => { tb_adjset2.Text = (buffer[5] * 256 + buffer[6]).ToString();  }));
                        tb_adjset3.Invoke((Action)(() => { tb_adjset3.Text = (buffer[7] * 256 + buffer[8]).ToString();  }));
                        tb_adjset4.Invoke((Action)(() => { tb_adjset4.Text = (buffer[9] * 256 + buffer[10]).ToString();  }));
                        tb_adjset5.Invoke((Action)(() => { tb_adjset5.Text = (buffer[11] * 256 + buffer[12]).ToString();  }));
                        tb_adjset6.Invoke((Action)(() => { tb_adjset6.Text = (buffer[13] * 256 + buffer[14]).ToString();  }));
                        tb_adjset7.Invoke((Action)(() => { tb_adjset7.Text = (buffer[15] * 256 + buffer[16]).ToString();  }));
                        tb_adjset8.Invoke((Action)(() => { tb_adjset8.Text = (buffer[17] * 256 + buffer[18]).ToString();  }));
                        tb_adjset9.Invoke((Action)(() => { tb_adjset9.Text = (buffer[19] * 256 + buffer[20]).ToString();  }));    
                    }
                    
                }
            // Drops any bytes that arrived during the sleep and the decoding, so the next call
            // starts from freshly received data.
            serialPort1.DiscardInBuffer();//最后丢弃
            // ReDatas is local to this call, so this clearing only affects this chunk's array and
            // not buffer.
            Array.Clear(ReDatas, 0, ReDatas.Length);
        }
    }
}
