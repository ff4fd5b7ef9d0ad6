using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ReadExcel.CSharp.BusinessApplications.Common;
using ReadExcel.CSharp.BusinessObjects.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ReadExcel.CSharp.Tests
{
    /// <summary>
    /// Signs a test in as the seed's first user on a company database of its own: the SQL Server
    /// stand-in makes a fresh database (host seed plus sql/) for every new name.
    /// </summary>
    public static class TestSession
    {
        public static TPlusAccountModel UseNewCompany(string bizDate = "2019-7-15")
        {
            var model = new TPlusAccountModel
            {
                cAcc_Num = 1,
                DsName = "UFTData_T" + Guid.NewGuid().ToString("N").Substring(0, 10),
                dBizDate = bizDate,
                Name = "demo",
                RealName = "演示用户",
                GroupName = "管理员"
            };
            TPlusAccountSession.SetTPAccountSession(model);
            return model;
        }

        /// <summary>
        /// Leaves the test thread without a WinForms synchronization context: Mono's HTTP client (the
        /// update check's WCF call) can resume on the context of the thread that waits for it, and
        /// then times out after a minute.
        /// </summary>
        public static void WithoutUiContext()
        {
            WindowsFormsSynchronizationContext.AutoInstall = false;
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
        }

        /// <summary>The checkout's root folder (stubs/, sql/), from where this file was compiled.</summary>
        public static string RepoRoot([System.Runtime.CompilerServices.CallerFilePath] string path = "")
        {
            return System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path), ".."));
        }

        /// <summary>Calls a form's private member (handler, field) as the form itself would.</summary>
        public static object Call(object target, string name, params object[] args)
        {
            var method = target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            return method.Invoke(target, args);
        }

        /// <summary>
        /// Runs an action and answers every modal dialog it opens (message boxes included) with the
        /// given result; returns the dialogs' captions and texts, one per line.
        /// </summary>
        public static string AnswerDialogs(DialogResult answer, Action action)
        {
            WithoutUiContext();
            var seen = new List<string>();
            var before = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            var timer = new Timer { Interval = 150 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (before.Contains(f) || !f.Modal || !f.Visible) continue;
                    var text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    seen.Add(f.Text + ":" + (text != null ? text.GetValue(f) : string.Join(" ", f.Controls.Cast<Control>().Select(c => c.Text))));
                    f.DialogResult = answer;
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return string.Join("\n", seen);
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }
    }
}
