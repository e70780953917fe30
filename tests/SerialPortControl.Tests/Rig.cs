/*
 * Shared test harness: its static constructor runs the program's real entry point on a background
 * STA thread, waits for the main form's handle, and opens a pseudo-terminal pair whose slave path
 * the form opens as its serial port. Tests reach the form's private control fields by reflection
 * and run UI work through Invoke, and act as the device by writing and polling the master side
 * through libc. Sent and Refused check outgoing frames, Reply feeds incoming ones, and Read drains
 * the line. Parallel runs are disabled because every test shares this one form and one line.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SerialPortControl.Tests
{
    /// <summary>
    /// 由 Program 的入口启动真实的 MainForm（Xvfb 下显示），测试在自建伪终端的另一端扮演测距机。
    /// </summary>
    static class Rig
    {
        /// <summary>
        /// The first open form once its handle exists; every UI call is invoked on it.
        /// </summary>
        public static readonly Form Window;
        public static readonly string SlavePath;
        /// <summary>
        /// File descriptor of the pseudo-terminal master: device replies are written to it and the
        /// form's frames are read from it.
        /// </summary>
        static readonly int master;

        static Rig()
        {
            // Invoking the entry point runs Program.Main, which blocks in Application.Run, so it
            // gets its own thread; the apartment must be set to STA before Start, and IsBackground
            // keeps the thread from holding the test process open.
            Thread ui = new Thread(() => typeof(MainForm).Assembly.EntryPoint.Invoke(null, null));
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            DateTime end = DateTime.Now.AddSeconds(30);
            // Waits at most 30 seconds; if no form has appeared, reading OpenForms[0] below fails.
            while ((Application.OpenForms.Count == 0 || !Application.OpenForms[0].IsHandleCreated) && DateTime.Now < end)
                Thread.Sleep(50);
            Window = Application.OpenForms[0];
            master = posix_openpt(2 | 0x100);  // O_RDWR | O_NOCTTY
            // grantpt and unlockpt must run before the slave side can be opened; ptsname then
            // gives the path the form will use as its port name.
            grantpt(master);
            unlockpt(master);
            SlavePath = Marshal.PtrToStringAnsi(ptsname(master));
        }

        /// <summary>
        /// Invoke runs the delegate on the UI thread and blocks until it returns, handing back its
        /// result.
        /// </summary>
        public static T UI<T>(Func<T> f) { return (T)Window.Invoke(f); }
        public static void UI(Action a) { Window.Invoke(a); }
        public static T Get<T>(string name)
        {
            // Controls are private instance fields of MainForm found by field name; an unknown
            // name makes GetField return null and this call throw.
            return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Window);
        }
        public static string Text(string name) { return UI(() => Get<Control>(name).Text); }
        public static void Set(string name, string text) { UI(() => { Get<Control>(name).Text = text; }); }
        /// <summary>
        /// PerformClick raises Click only for a button that can be selected, so a button inside a
        /// hidden group does nothing.
        /// </summary>
        public static void Click(string name) { UI(() => Get<Button>(name).PerformClick()); }

        /// <summary>启动时的布局：右侧为配置与生产修正，FPGA参数隐藏。</summary>
        public static void StartLayout()
        {
            // Sets the start layout directly rather than through the panel buttons.
            UI(() =>
            {
                Get<Control>("gb_conf").Visible = true;
                Get<Control>("groupBox5").Visible = true;
                Get<Control>("groupBox3").Visible = false;
                Window.Size = new System.Drawing.Size(1228, 732);
            });
        }

        /// <summary>用 btn_open 在测试的伪终端上打开串口。</summary>
        public static void Open()
        {
            // Skips opening when the port is already open, so every helper can call this first.
            if (UI(() => Get<System.IO.Ports.SerialPort>("serialPort1").IsOpen))
                return;
            Set("cb_portnum", SlavePath);
            Click("btn_open");
            Assert.True(UI(() => Get<System.IO.Ports.SerialPort>("serialPort1").IsOpen));
        }

        /// <summary>填入输入框（"名=值;名=值"），点击按钮，返回线路上收到的帧（十六进制），并核对 listBox_TX 与 tb_txcnt。</summary>
        public static string Sent(string button, string boxes = "", int frames = 1)
        {
            Fill(boxes);
            int tx = int.Parse(Text("tb_txcnt"));
            Click(button);
            // Reads until 200 ms pass with no new byte, so all frames sent by one click are
            // collected together.
            string line = BitConverter.ToString(Read(200));
            ListBox list = Get<ListBox>("listBox_TX");
            // listBox_TX must hold each frame in BitConverter's dash-separated hex, one entry per
            // frame.
            Assert.Equal(line, UI(() => string.Join("-", list.Items.Cast<object>().Skip(list.Items.Count - frames))));
            Assert.Equal((tx + frames).ToString(), Text("tb_txcnt"));
            return line;
        }

        /// <summary>填入输入框后点击按钮，等到弹出的提示框并关闭它，核对线路上没有帧、tb_txcnt 不变。</summary>
        public static void Refused(string button, string boxes)
        {
            Fill(boxes);
            string tx = Text("tb_txcnt");
            // The click runs on another thread because Invoke does not return while a message box
            // is up; the box's own message loop still serves the Invoke calls of the polling loop
            // below.
            Task click = Task.Run(() => Click(button));
            Form box = null;
            DateTime end = DateTime.Now.AddSeconds(5);
            // Polls for up to 5 seconds for any open form other than the main window.
            while (box == null && !click.IsCompleted && DateTime.Now < end)
            {
                Thread.Sleep(50);
                box = UI(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Window));
            }
            if (box != null)
                UI(() => box.Close());
            // Waits for the click handler to finish once its box is closed, so the checks below
            // see its final state.
            click.Wait();
            Assert.NotNull(box);
            // No byte within a 200 ms quiet period plus an unchanged counter shows nothing was
            // sent.
            Assert.Empty(Read(200));
            Assert.Equal(tx, Text("tb_txcnt"));
        }

        static void Fill(string boxes)
        {
            Open();
            // A value ends at the next '=', so it cannot contain one; empty entries between
            // semicolons are skipped.
            foreach (string box in boxes.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                Set(box.Split('=')[0], box.Split('=')[1]);
            // Discards bytes already waiting on the line so earlier frames are not taken for this
            // click's.
            Read(0);
        }

        /// <summary>在线路上写字节（测距机一侧）。</summary>
        public static void Write(byte[] bytes) { write(master, bytes, (IntPtr)bytes.Length); }

        /// <summary>在线路上写一帧应答，等到 tb_rxcnt 计数；split 大于 0 时先写前 split 个字节，隔过一次查询再写其余。</summary>
        public static void Reply(string hex, int split = 0)
        {
            Open();
            int rx = int.Parse(Text("tb_rxcnt"));
            // Each dash-separated hex pair becomes one byte.
            byte[] frame = Array.ConvertAll(hex.Split('-'), h => Convert.ToByte(h, 16));
            if (split > 0)
            {
                Write(frame.Take(split).ToArray());
                // The pause lets the form read the first part alone before the rest arrives.
                Thread.Sleep(200);
                frame = frame.Skip(split).ToArray();
            }
            Write(frame);
            DateTime end = DateTime.Now.AddSeconds(5);
            // Waits up to 5 seconds for tb_rxcnt to change; the assert then demands exactly one
            // more, so a split reply must count once.
            while (Text("tb_rxcnt") == rx.ToString() && DateTime.Now < end)
                Thread.Sleep(20);
            Assert.Equal((rx + 1).ToString(), Text("tb_rxcnt"));
        }

        /// <summary>读线路上的数据，直到 quiet 毫秒内不再有数据（quiet 为 0 时只取已到的数据）。</summary>
        static byte[] Read(int quiet)
        {
            byte[] buf = new byte[1000];
            int n = 0;
            int[] pfd = { master, 1 };  // struct pollfd: fd, events = POLLIN
            // With quiet > 0 the first byte may take up to 3 seconds; with 0 the deadline is now,
            // so poll does not wait.
            DateTime end = DateTime.Now.AddMilliseconds(quiet > 0 ? 3000 : 0);
            while (n < buf.Length)
            {
                // Remaining time is clamped at zero, which makes poll return immediately.
                int left = Math.Max((int)(end - DateTime.Now).TotalMilliseconds, 0);
                int ready = poll(pfd, (UIntPtr)1, left);
                if (ready > 0)
                {
                    // New bytes are appended after the n already read, and each arrival moves the
                    // deadline to quiet ms from now.
                    n += (int)read(master, buf, n, (IntPtr)(buf.Length - n));
                    end = DateTime.Now.AddMilliseconds(quiet);
                }
                else if (ready == 0 || left == 0)  // 小于 0：被信号打断，再等
                    break;
            }
            // Trims the buffer to the bytes actually read, at most 1000.
            Array.Resize(ref buf, n);
            return buf;
        }

        static long read(int fd, byte[] buf, int offset, IntPtr count)
        {
            // Pinning keeps the array's address fixed while libc writes into it at the given
            // offset.
            GCHandle h = GCHandle.Alloc(buf, GCHandleType.Pinned);
            try { return (long)read(fd, h.AddrOfPinnedObject() + offset, count); }
            finally { h.Free(); }
        }

        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc")] static extern int grantpt(int fd);
        [DllImport("libc")] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);
        /// <summary>
        /// poll takes an array of pollfd structs; each int pair here stands for one struct's fd and
        /// its packed events and revents shorts.
        /// </summary>
        [DllImport("libc")] static extern int poll(int[] fds, UIntPtr nfds, int timeout);
        [DllImport("libc")] static extern IntPtr read(int fd, IntPtr buf, IntPtr count);
        [DllImport("libc")] static extern IntPtr write(int fd, byte[] buf, IntPtr count);
    }
}
