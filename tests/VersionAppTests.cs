using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Configuration;
using System.Threading;
using System.Windows.Forms;
using ReadExcel.CSharp.BusinessApplications.Common;
using ReadExcel.CSharp.Fanli.LiteForm;
using Xunit;

namespace ReadExcel.CSharp.Tests
{
    public class VersionAppTests
    {
        [Fact]
        public void ShippedVersionsFileIsQuietOnStartAndLatestOnCheck()
        {
            Assert.Equal("", TestSession.AnswerDialogs(DialogResult.OK, () => new VersionApp().ShowLastedVersion(true)));
            Assert.Contains("您使用的是最新版本！", TestSession.AnswerDialogs(DialogResult.OK, () => new VersionApp().ShowLastedVersion(false)));
        }

        [Fact]
        public void NewerVersionShowsDetailsAndCancelCloses_StoppedServiceThrows()
        {
            TestSession.WithoutUiContext();
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // Mono 在内存中保留已读取的配置节：直接改终结点地址，结束时改回
            var endpoint = ((ClientSection)ConfigurationManager.GetSection("system.serviceModel/client")).Endpoints[0];
            Uri original = endpoint.Address;
            string versions = Path.GetTempFileName();
            File.WriteAllText(versions, "1.0.0.0|2019-07-01|aaaa|http://127.0.0.1/a.zip|旧版\n1.2.0.0|2019-08-01|0123456789abcdef|http://127.0.0.1/b.zip|新增返利报表\\n修正导入\n1.1.0.0|2019-07-15|bbbb|http://127.0.0.1/c.zip|中间版\n");
            Process standIn = null;
            try
            {
                endpoint.Address = new Uri("http://127.0.0.1:" + port + "/VersionWebService.asmx");
                // 服务未启动：异常抛给调用方，由程序自己的异常处理记入 ErrLog
                Assert.ThrowsAny<CommunicationException>(() => new VersionApp().ShowLastedVersion(true));

                string dir = AppDomain.CurrentDomain.BaseDirectory;
                // If neither build output path holds the DLL, First throws.
                string dll = new[] { "../../../../stubs/VersionWebServiceStandIn/bin/Debug/net10.0", "../../VersionWebServiceStandIn/debug" }
                    .Select(d => Path.Combine(dir, d, "VersionWebServiceStandIn.dll")).First(File.Exists);
                standIn = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" " + port + " \"" + versions + "\"") { UseShellExecute = false });
                for (int i = 0; i < 50 && !Listening(port); i++) Thread.Sleep(200);

                string shown = null;
                var timer = new System.Windows.Forms.Timer { Interval = 150 };
                // The modal dialog runs its own message loop, so ticks still fire while
                // ShowLastedVersion blocks. Each tick records the title and the text box, then
                // clicks 取消.
                timer.Tick += (s, e) =>
                {
                    var box = Application.OpenForms.OfType<FormExtendMsgBox>().FirstOrDefault(f => f.Visible);
                    if (box == null) return;
                    shown = box.Text + ":" + box.Controls.OfType<TextBox>().Single().Text;
                    box.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(b => b.Text == "取消").PerformClick();
                };
                timer.Start();
                // 取消不会走到 Process.Start（Mono 下打开该地址会抛异常）
                new VersionApp().ShowLastedVersion(true);
                timer.Dispose();
                Assert.Contains("新版本说明:版本：1.2.0.0", shown);
                Assert.Contains("发布日期：" + new DateTime(2019, 8, 1).ToShortDateString(), shown);
                Assert.Contains("MD5：0123456789abcdef", shown);
                Assert.Contains("新增返利报表\n修正导入", shown);
            }
            finally
            {
                if (standIn != null) standIn.Kill();
                endpoint.Address = original;
                File.Delete(versions);
            }
        }

        static bool Listening(int port)
        {
            try { new TcpClient("127.0.0.1", port).Close(); return true; }
            catch (SocketException) { return false; }
        }
    }
}
