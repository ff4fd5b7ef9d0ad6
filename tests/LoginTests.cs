/*
 * Exercises the program's start-up and main window by building its forms and calling their private
 * handlers, with modal message boxes answered automatically so their texts can be checked.
 * OpenLogin drops the UI synchronization context before running the login form's load handler.
 * Login fills the name and password boxes and returns whatever dialogs the login button raises.
 * The debug-mode test replaces ConfigurationManager's internal config system with a wrapper that
 * overrides one appSetting, runs the program's entry point, and turns the setting off again in a
 * finally block so later tests see it off.
 */
using System;
using System.Configuration;
using System.Configuration.Internal;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CCWin.SkinControl;
using ReadExcel.CSharp.BusinessApplications.Common;
using ReadExcel.CSharp.Fanli.LiteForm;
using ReadExcel.CSharp.Main;
using Xunit;

namespace ReadExcel.CSharp.Tests
{
    /// <summary>
    /// The start, the login window and the main window's own jobs (account details, the window
    /// list, 疑难解答, 关于, the error log), on the SQL Server stand-in's seed.
    /// </summary>
    public class LoginTests
    {
        private static FormTPlusLogin OpenLogin()
        {
            // Dropped before the form is built, since constructing a control with AutoInstall on
            // puts a WinForms context on this thread.
            TestSession.WithoutUiContext();
            var login = new FormTPlusLogin();
            // The load handler is called directly instead of showing the form, so the account list
            // and the date are filled without displaying anything.
            TestSession.Call(login, "FormTPlusLogin_Load", login, EventArgs.Empty);
            return login;
        }

        private static string Login(FormTPlusLogin login, string name, string password)
        {
            TestSession.Field<SkinTextBox>(login, "stxUserName").Text = name;
            TestSession.Field<SkinTextBox>(login, "stxPassword").Text = password;
            // Returns an empty string when no dialog appears, which is how a successful login is
            // recognised below.
            return TestSession.AnswerDialogs(DialogResult.OK, () => TestSession.Call(login, "sbtLogin_Click", login, EventArgs.Empty));
        }

        [Fact]
        public void Start_lists_the_visible_accounts_with_the_first_selected_and_today()
        {
            var login = OpenLogin();
            var accounts = TestSession.Field<SkinComboBox>(login, "scbAccount");
            // Exactly these two accounts are expected, in this order.
            var names = ((DataTable)accounts.DataSource).Rows.Cast<DataRow>().Select(r => r["cAcc_FriendlyName"].ToString());
            Assert.Equal(new[] { "[1]演示账套", "[2]测试账套" }, names);
            // SelectedValue 1 is the first account's number, which matches the cAcc_Num 1 checked
            // in the session later.
            Assert.Equal("1", accounts.SelectedValue.ToString());
            // The custom picker's lower-case text member holds the date as year-month-day without
            // leading zeros, for example 2019-7-5.
            Assert.Equal(DateTime.Today.ToString("yyyy-M-d"), TestSession.Field<SkinDateTimePicker>(login, "sdpBizDate").text);
            login.Dispose();
        }

        [Fact]
        public void Login_warns_refuses_then_opens_the_main_window_which_brings_the_login_back()
        {
            var login = OpenLogin();
            login.Show();
            // A password of one space counts as empty, so the empty-field warning appears rather
            // than a failed login.
            Assert.Contains("用户名或密码不能为空！", Login(login, "demo", " "));
            Assert.Contains("登陆失败！", Login(login, "demo", "wrong"));
            // Clears any session left by earlier tests, so the assertions below read only what
            // this login stored.
            TPlusAccountSession.SetTPAccountSession(null);
            // No dialog on success: the login form hides itself and the main window opens.
            Assert.Equal("", Login(login, "demo", "123456"));

            var session = TPlusAccountSession.GetTPAccountSession();
            // The five fields are compared as one array, so a mismatch shows all of them at once.
            Assert.Equal(new object[] { 1, "UFTData_001", "demo", "演示用户", "管理员" },
                new object[] { session.cAcc_Num, session.DsName, session.Name, session.RealName, session.GroupName });
            Assert.False(login.Visible);
            var main = Application.OpenForms.OfType<FormMainWindow>().Single();
            var welcome = TestSession.Field<LinkLabel>(main, "lnkCurrentAccount");
            Assert.Equal("欢迎您，演示用户", welcome.Text);

            // The welcome link shows the account details.
            TestSession.Call(main, "lnkCurrentAccount_LinkClicked", welcome, null);
            var tip = TestSession.Field<ToolTip>(main, "tipCurrentAccount");
            // The displayed text is read from the ToolTip's private tooltip_window control, and
            // the tab separates each label from its value.
            Assert.Contains("数据库：\tUFTData_001", TestSession.Field<Control>(tip, "tooltip_window").Text);

            // Open windows are listed under 窗口; closing the main window shows the login again.
            TestSession.Call(main, "疑难解答ToolStripMenuItem_Click", main, EventArgs.Empty);
            var windows = TestSession.Field<ToolStripMenuItem>(main, "窗口ToolStripMenuItem");
            windows.ShowDropDown();
            Assert.Contains(windows.DropDownItems.Cast<ToolStripItem>(), i => i.Text.Contains("疑难解答"));
            windows.HideDropDown();
            // Closing the main window is what makes the login visible again; the test then closes
            // the login itself.
            main.Close();
            Assert.True(login.Visible);
            login.Close();
        }

        [Fact]
        public void Login_with_no_account_to_choose_fails_with_its_message()
        {
            var login = OpenLogin();
            login.Show();
            var accounts = TestSession.Field<SkinComboBox>(login, "scbAccount");
            // Clone copies the columns but no rows, which leaves the combo bound to an empty
            // account list.
            accounts.DataSource = ((DataTable)accounts.DataSource).Clone();
            Assert.Contains("登陆失败！", Login(login, "demo", "123456"));
            login.Close();
        }

        [Fact]
        public void Debug_start_opens_the_console_and_the_login_whose_settings_button_opens_notepad_and_exits()
        {
            // The temp file's path is passed through NOTEPAD_LOG; the file is empty until
            // something writes to it, and the loop below waits for that.
            var notepadLog = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("NOTEPAD_LOG", notepadLog);
            // The stubs/notepad folder goes first on PATH, so a notepad started by name is found
            // there; the colon is the Unix path separator.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(TestSession.RepoRoot(), "stubs", "notepad") + ":" + Environment.GetEnvironmentVariable("PATH"));
            // Must be set before Main runs, since Main reads the setting at start.
            SetDebugMode("true");
            try
            {
                // Polls every 500 ms until the login window is visible, then presses its settings
                // button once; the ticks arrive inside Main's message loop.
                var timer = new Timer { Interval = 500 };
                timer.Tick += (s, e) =>
                {
                    var login = Application.OpenForms.OfType<FormTPlusLogin>().FirstOrDefault(f => f.Visible);
                    if (login == null) return;
                    timer.Stop();
                    TestSession.Call(login, "sbtChangeIP_Click", login, EventArgs.Empty);
                };
                timer.Start();
                // Main is static and non-public, hence the reflection; every notice it raises
                // meanwhile is answered OK and collected.
                var notices = TestSession.AnswerDialogs(DialogResult.OK, () => typeof(Program).GetMethod("Main", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, null));
                Assert.Contains("温馨提示：调试模式已开启！", notices);
                Assert.Contains("修改后请保存设置，并重启程序后方可生效！", notices);
                // Waits up to about five seconds (50 × 100 ms), because the launched process
                // writes the log apart from this thread.
                for (int i = 0; i < 50 && new FileInfo(notepadLog).Length == 0; i++) System.Threading.Thread.Sleep(100);
                // The path written to the log must be a .config file, the settings file the button
                // is expected to open.
                Assert.EndsWith(".config", File.ReadAllText(notepadLog).Trim());
            }
            finally
            {
                // Restored in finally, so a failing assertion does not leave debug mode on for
                // later tests.
                SetDebugMode("false");
            }
        }

        /// <summary>
        /// Sets DEBUG_MODE for the settings the program reads next: Mono reads the config file once,
        /// so its config system is wrapped by one that answers the changed appSettings.
        /// </summary>
        private static void SetDebugMode(string value)
        {
            // configSystem is ConfigurationManager's private static holder of the active config
            // system; replacing it changes what later section reads return.
            var field = typeof(ConfigurationManager).GetField("configSystem", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            var inner = (IInternalConfigSystem)field.GetValue(null);
            // If a wrapper is already installed, its inner system is reused, so repeated calls
            // replace the value instead of nesting wrappers.
            field.SetValue(null, new DebugModeConfig { Inner = inner is DebugModeConfig ? ((DebugModeConfig)inner).Inner : inner, Value = value });
        }

        /// <summary>
        /// Passes every call to Inner, except that the appSettings section is returned as a copy
        /// with DEBUG_MODE overridden.
        /// </summary>
        private class DebugModeConfig : IInternalConfigSystem
        {
            public IInternalConfigSystem Inner;
            public string Value;

            public object GetSection(string name)
            {
                var section = Inner.GetSection(name);
                if (name != "appSettings") return section;
                // Copying leaves the inner section untouched; only the returned collection carries
                // the new value.
                var settings = new System.Collections.Specialized.NameValueCollection((System.Collections.Specialized.NameValueCollection)section);
                settings["DEBUG_MODE"] = Value;
                return settings;
            }

            public void RefreshConfig(string sectionName) { Inner.RefreshConfig(sectionName); }

            public bool SupportsUserConfig { get { return Inner.SupportsUserConfig; } }
        }

        [Fact]
        public void Help_lists_the_inventories_without_a_rebate_rule()
        {
            TestSession.UseNewCompany();
            var help = new FormHelp();
            TestSession.Call(help, "sbtCheck_Click", help, EventArgs.Empty);
            var all = (DataTable)TestSession.Field<DataGridView>(help, "dgvNoBasicDatas").DataSource;
            // More than one inventory lacks a rule in a new company, so filtering by a single code
            // can narrow the list.
            Assert.True(all.Rows.Count > 1);
            var code = all.Rows[0]["cInvCode"].ToString();
            TestSession.Field<TextBox>(help, "txtInvCode").Text = code;
            TestSession.Call(help, "sbtCheck_Click", help, EventArgs.Empty);
            var one = (DataTable)TestSession.Field<DataGridView>(help, "dgvNoBasicDatas").DataSource;
            // Each remaining row must start with the chosen code, and the list must be smaller
            // than the unfiltered one.
            Assert.All(one.Rows.Cast<DataRow>(), r => Assert.StartsWith(code, r["cInvCode"].ToString()));
            Assert.True(one.Rows.Count < all.Rows.Count);
        }

        [Fact]
        public void About_shows_the_assembly_attributes()
        {
            var about = new AboutBox1();
            // Title, version and description are filled from the assembly's attributes.
            Assert.Equal("关于 返利管理", about.Text);
            Assert.Equal("版本 1.0.0.0", TestSession.Field<Label>(about, "labelVersion").Text);
            Assert.Contains("销售返利", TestSession.Field<TextBox>(about, "textBoxDescription").Text);
        }

        [Fact]
        public void An_unhandled_error_is_appended_to_the_error_log_with_a_notice()
        {
            // The error log is under the application's startup folder.
            var log = Path.Combine(Application.StartupPath, "ErrLog", "ErrLog.txt");
            var handler = typeof(Program).GetMethod("Application_ThreadException", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            // Called the way the thread-exception event would call it, with a null sender.
            var notice = TestSession.AnswerDialogs(DialogResult.OK, () => handler.Invoke(null, new object[] { null, new System.Threading.ThreadExceptionEventArgs(new InvalidOperationException("测试异常")) }));
            Assert.Contains("有1条异常信息，记录到软件根目录ErrLog文件夹下！", notice);
            // The whole file is read, so entries from earlier runs don't matter; the new message
            // only has to be present.
            Assert.Contains("异常消息：测试异常", File.ReadAllText(log));
        }
    }
}
