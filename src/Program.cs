/*
 * Starts the WinForms application. Exceptions on the UI thread and on other threads are routed to
 * two handlers, which append an entry to ErrLog/ErrLog.txt under the startup folder and then show
 * a notice. Main then sets the Chinese UI culture, opens a console when DEBUG_MODE is true, and
 * runs the login form. The public static fields are shared values that other code can read and
 * set.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using ReadExcel.CSharp.utils;

namespace ReadExcel.CSharp
{
    static class Program
    {
        public static string  USqlConn;
        public static string  ExcelConn;
        public static string SqlConn;
        public static string zhidanren;
        public static int benyue;
        public static int jiezhang;
        public static int iperiod;
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {

                // This must run before any form or control is created. CatchException sends
                // UI-thread exceptions to the ThreadException event instead of the default error
                // dialog.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                // Mono's HTTP client can resume the update check's blocking call on a WinForms
                // synchronization context and time out; nothing here needs one, so none is installed.
                WindowsFormsSynchronizationContext.AutoInstall = false;
                //处理UI线程异常
                Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);

                //处理非UI线程异常
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("zh-CN");
                // If the DEBUG_MODE key is absent, the lookup yields null and ToString throws
                // before any form appears.
                string debugMode = System.Configuration.ConfigurationManager.AppSettings["DEBUG_MODE"].ToString();
              
                // The setting is compared case-insensitively with "TRUE". For example, "true" or
                // "True" enables debug mode, while "1" or "yes" does not.
                if (debugMode.ToUpper().Equals(true.ToString().ToUpper()))
                {
                    Debuger.AllocConsole();
                    MessageBox.Show("温馨提示：调试模式已开启！");
                }
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // This call blocks until the login form closes and the message loop ends.
                Application.Run(new FormTPlusLogin());
            }
            catch (System.Exception ex)
            {

                throw ex;
            }

        }

        /// <summary>
        /// Handles exceptions on threads other than the UI thread. ExceptionObject may be a
        /// non-Exception object, hence the cast with a null check.
        /// </summary>
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception error = e.ExceptionObject as Exception;
            string section = "出现应用程序未处理的异常：" + DateTime.Now + "\r\n";
            string strDateInfo;
            if (error != null)
            {
                strDateInfo = section + string.Format("Application UnhandledException:{0};\n\r堆栈信息:{1}", error.Message, error.StackTrace);
            }
            else
            {
                // This branch has no timestamp header, so the entry holds only the event args'
                // text.
                strDateInfo = string.Format("Application UnhandledError:{0}", e);
            }
            WriteLog(strDateInfo);
            MessageBox.Show("有1条异常信息，记录到软件根目录ErrLog文件夹下！本提示一般不影响您继续操作", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Question);
        }

        /// <summary>
        /// Handles exceptions from the UI thread. After this returns, the message loop keeps
        /// running.
        /// </summary>
        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            string strDateInfo;
            string section = "出现应用程序未处理的异常：" + DateTime.Now + "\r\n";
            Exception error = e.Exception;
            if (error != null)
            {
                strDateInfo = section + string.Format("异常类型：{0}\r\n异常消息：{1}\r\n异常信息：{2}\r\n",
                    error.GetType().Name, error.Message, error.StackTrace);
            }
            else
            {
                strDateInfo = string.Format("应用程序线程错误:{0}", e);
            }
            WriteLog(strDateInfo);

            MessageBox.Show("有1条异常信息，记录到软件根目录ErrLog文件夹下！本提示一般不影响您继续操作", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Question);

        }
        /// <summary>
        /// Appends one entry followed by a separator line, creating the ErrLog folder first if it
        /// does not exist.
        /// </summary>
        static void WriteLog(string str)
        {
            //日志
            string logDir = System.IO.Path.Combine(Application.StartupPath, "ErrLog");
            if (!System.IO.Directory.Exists(logDir))
            {
                System.IO.Directory.CreateDirectory(logDir);
            }

            string fileName = System.IO.Path.Combine(Application.StartupPath, "ErrLog", "ErrLog.txt");

            using (StreamWriter sw = File.AppendText(fileName))
            {
                sw.WriteLine(str);
                sw.WriteLine(LineSplitString());
                sw.Close();
            }

        }

        /// <summary>
        /// 获取分割线
        /// </summary>
        static string LineSplitString()
        {
            string line = "";
            // Builds a separator of 32 dashes.
            for (int i = 0; i < 32; i++)
            {
                line += "-";
            }
            return line;
        }
    }
}
