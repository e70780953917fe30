/*
 * Feeds a reply with a bad check byte, then checks that btn_save appends lb_data's error line to
 * 测试记录.txt in the working directory.
 */
using System.IO;
using Xunit;
using static SerialPortControl.Tests.Rig;

namespace SerialPortControl.Tests
{
    public class SaveTests
    {
        [Fact]
        public void Save_AppendsTheChecksumErrorLineToTheRecordFile()
        {
            Reply("55-06-04-00-00-00-01-00");
            Assert.Equal("效验错误", Text("lb_data"));
            Click("btn_save");
            Assert.EndsWith("效验错误", File.ReadAllText("测试记录.txt"));
        }
    }
}
