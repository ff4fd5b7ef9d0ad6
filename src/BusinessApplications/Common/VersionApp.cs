/*
 * Asks a version web service whether a newer release of the running assembly exists and shows its
 * details. GetServerVersion sends the local assembly version and returns the latest version string
 * only when the service reports an update, otherwise an empty string. GetVersionInfo fetches the
 * release record for one version. ShowLastedVersion chains the two calls, shows the release notes
 * in a dialog and opens the download link when the user confirms.
 */
using ReadExcel.CSharp.Fanli.LiteForm;
using ReadExcel.CSharp.VersionWebService;
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ReadExcel.CSharp.BusinessApplications.Common
{
    public class VersionApp
    {
        /// <summary>
        /// 返回最新可用版本信息
        /// 无新版本时，返回空字符串
        /// </summary>
        /// <returns></returns>
        public static string GetServerVersion()
        {
            VersionWebServiceSoapClient client = new VersionWebServiceSoapClient();
            string local_version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

            bool has_update = client.GetHasUpdate(local_version);
            string version = string.Empty;
            if (has_update)
            {
                // The latest version is requested only after the service reports an update, so an
                // empty string means no update.
                version = client.GetLastedVersion();
            }
            client.Close();
            return version;
        }

        /// <summary>
        /// 查询最新版本更新信息
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static BoAppVersion GetVersionInfo(string version)
        {
            VersionWebServiceSoapClient client = new VersionWebServiceSoapClient();
            var update_message = client.GetVersionInfo(version);
            client.Close();
            return update_message;
        }

        /// <summary>
        /// 显示最新版本信息
        /// </summary>
        /// <param name="Slient"></param>
        public void ShowLastedVersion(bool Slient)
        {
            var version = GetServerVersion();
            // An empty or blank version means no update; with Slient true this case shows nothing
            // at all.
            if (string.IsNullOrWhiteSpace(version))
            {
                if (!Slient)
                {
                    MessageBox.Show("您使用的是最新版本！");
                }
            }
            else
            {
                var info = GetVersionInfo(version);
                StringBuilder msg = new StringBuilder();
                // The message lists version, short-format release date, file MD5 and update notes,
                // one per line.
                msg.AppendLine(string.Format("版本：{0}", info.Version));
                msg.AppendLine(string.Format("发布日期：{0}", info.UpdateDate.ToShortDateString()));
                msg.AppendLine(string.Format("MD5：{0}", info.FileMd5));
                msg.Append(string.Format("内容：\r\n{0}", info.UpdateInfo));
                msg.Append("\r\n");

                var msgbox = new FormExtendMsgBox();
                msgbox.SetExtendMsgBox("新版本说明", MessageBoxIcon.Information, "下载", "取消");
                msgbox.SetExtendMsgBoxContent(msg.ToString());
                var info_result = msgbox.ShowDialog();

                // Only an OK result together with a non-blank DownloadUrl opens the URL, which
                // Process.Start hands to the shell.
                if (info_result == DialogResult.OK)
                {
                    if (!string.IsNullOrWhiteSpace(info.DownloadUrl))
                    {
                        System.Diagnostics.Process.Start(info.DownloadUrl);
                    }
                }
            }
        }
    }
}
