/*
 * Main MDI window of the application: each menu handler creates a new child form, sets this window
 * as its MdiParent and shows it, so repeated clicks open further instances rather than reusing
 * one. On load, the account link shows a welcome line built from the current TPlusAccountSession,
 * and clicking the link shows that session's details in a balloon tooltip. The About box is the
 * only modal window opened here. Closing this window shows the login form again.
 */
using ReadExcel.CSharp.Fanli;
using ReadExcel.CSharp.BusinessApplications.Common;
using System;
using System.Text;
using System.Windows.Forms;
using ReadExcel.CSharp.import;
using ReadExcel.CSharp.ReportViewer;

namespace ReadExcel.CSharp.Main
{
    public partial class FormMainWindow : cSkinCustomBase
    {
        /// <summary>
        /// Must be set by whoever creates this window before it closes, because FormClosing calls
        /// Show on it without a null check.
        /// </summary>
        public Form loginform;

        public FormMainWindow()
        {
            this.InitializeComponent();
        }

        private void FormMainWindow_Load(object sender, EventArgs e)
        {
            this.LoadFunctions();
            // GetTPAccountSession is called twice; when it returns null, the text falls back to
            // "未命名用户" instead of a real name.
            this.lnkCurrentAccount.Text = "欢迎您，" + (TPlusAccountSession.GetTPAccountSession() != null ? TPlusAccountSession.GetTPAccountSession().RealName : "未命名用户");
        }

        private void LoadFunctions()
        {
           
        }

        /// <summary>
        /// Same pattern as the other child-form handlers: MdiParent must be set before Show so that
        /// the form opens inside this container and appears under the 窗口 menu.
        /// </summary>
        private void 存货与客户类别关系ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FormFanliBasicCfg SubForm = new FormFanliBasicCfg();
            SubForm.MdiParent = this;
            SubForm.Show();
        }

        private void 报表查看ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FormReportViewer frm = new FormReportViewer();
            frm.MdiParent = this;
            frm.Show();
        }

        private void 存货与客户返利明细ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FormFanliDetailCfg frm = new FormFanliDetailCfg();
            frm.MdiParent = this;
            frm.Show();
        }

        private void 销货数据获取ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FormGetSaleDelivery frm = new FormGetSaleDelivery();
            frm.MdiParent = this;
            frm.Show();
        }

        /// <summary>
        /// Closing is never cancelled here; the login form is shown again as this window goes away.
        /// </summary>
        private void FormMainWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            loginform.Show();
        }

        private void 关于ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutBox1 frm = new AboutBox1();
            frm.ShowDialog();
        }

        /// <summary>
        /// Unlike the Load handler, this reads the session's fields directly with no fallback, so
        /// it requires an active session.
        /// </summary>
        private void lnkCurrentAccount_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            tipCurrentAccount.ToolTipTitle = "登陆信息";
            var model = TPlusAccountSession.GetTPAccountSession();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("账套号：" + "\t" + model.cAcc_Num);
            sb.AppendLine("数据库：" + "\t" + model.DsName);
            sb.AppendLine("业务日期：" + "\t" + model.dBizDate);
            sb.AppendLine("账号编码：" + "\t" + model.Name);
            sb.AppendLine("用户真名：" + "\t" + model.RealName);
            sb.AppendLine("用户组名：" + "\t" + model.GroupName);
            // The tooltip is anchored to the clicked link label; its designer settings make it a
            // balloon that stays visible for 6000 ms.
            this.tipCurrentAccount.Show(sb.ToString(), sender as IWin32Window);
        }

        private void 导入模板ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ReadExcel.CSharp.import.FormExcelImport frm = new import.FormExcelImport();
            frm.MdiParent = this;
            frm.Show();
        }
        private void 疑难解答ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ReadExcel.CSharp.Fanli.LiteForm.FormHelp frm = new Fanli.LiteForm.FormHelp();
            frm.MdiParent = this;
            frm.Show();
        }

        private void 检查版本ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            VersionApp app = new VersionApp();
            app.ShowLastedVersion(false);
        }

        private void 返利参与客户配置ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ReadExcel.CSharp.BasicSettings.FormFanliBusinessPartnerConfig frm = new BasicSettings.FormFanliBusinessPartnerConfig();
            frm.MdiParent = this;
            frm.Show();
        }

        private void 批量修改客户返利明细ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ReadExcel.CSharp.Fanli.FormFanliBatchEdit frm = new ReadExcel.CSharp.Fanli.FormFanliBatchEdit();
            frm.MdiParent = this;
            frm.Show();
        }
    }
}
