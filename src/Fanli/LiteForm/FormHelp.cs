/*
 * Shows fixed help text above one input row. Clicking the button passes the trimmed item code to
 * FanliBasicConfigApp and binds whatever it returns to the read-only grid below.
 */
using CCWin.SkinControl;
using ReadExcel.CSharp.BusinessApplications.Fanli;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ReadExcel.CSharp.Fanli.LiteForm
{
    /// <summary>
    /// 疑难解答：设置与错误日志说明，以及未设置返利规则的存货检查
    /// </summary>
    public class FormHelp : Form
    {
        private TextBox txtHelp;
        private FlowLayoutPanel flowLayoutPanel1;
        private Label lblInvCode;
        private TextBox txtInvCode;
        private SkinButton sbtCheck;
        private DataGridView dgvNoBasicDatas;

        public FormHelp()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 检查没有返利规则的存货，存货编码为空时检查全部
        /// </summary>
        private void sbtCheck_Click(object sender, EventArgs e)
        {
            // Trim turns a code made only of spaces into empty text, which is the "check all"
            // case. Each click replaces the grid's data source.
            dgvNoBasicDatas.DataSource = new FanliBasicConfigApp().StoreProceduce_Check_No_Basic_Datas(txtInvCode.Text.Trim());
        }

        private void InitializeComponent()
        {
            this.txtHelp = new TextBox();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.lblInvCode = new Label();
            this.txtInvCode = new TextBox();
            this.sbtCheck = new SkinButton();
            this.dgvNoBasicDatas = new DataGridView();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            this.txtHelp.Dock = DockStyle.Top;
            this.txtHelp.Multiline = true;
            this.txtHelp.ReadOnly = true;
            this.txtHelp.Size = new Size(800, 150);
            this.txtHelp.Text = "1. 连接设置：数据库连接保存在程序目录下的 ReadExcel.CSharp.exe.config（App.config）中，"
                + "UFTSystem 为系统库，UFTDATA 为账套库（%UFTDATA% 在登陆后替换为账套数据库），DBCmdTimeOut 为超时秒数，DEBUG_MODE 为调试模式。\r\n"
                + "2. 登陆窗口的【修改连接字符串】会用记事本打开该配置文件，保存后须重启程序方可生效。\r\n"
                + "3. 程序出现未处理的异常时，异常信息记录在程序目录的 ErrLog\\ErrLog.txt 中。\r\n"
                + "4. 返利计算提示存货没有返利规则时，可在下方输入存货编码（为空检查全部）检查未设置返利规则的存货，"
                + "再到【基础设置】-【存货与客户类别关系】中设置。";
            this.flowLayoutPanel1.Controls.Add(this.lblInvCode);
            this.flowLayoutPanel1.Controls.Add(this.txtInvCode);
            this.flowLayoutPanel1.Controls.Add(this.sbtCheck);
            this.flowLayoutPanel1.Dock = DockStyle.Top;
            this.flowLayoutPanel1.Size = new Size(800, 36);
            this.lblInvCode.Size = new Size(70, 30);
            this.lblInvCode.Text = "存货编码：";
            this.lblInvCode.TextAlign = ContentAlignment.MiddleLeft;
            this.txtInvCode.Margin = new Padding(3, 6, 3, 3);
            this.txtInvCode.Size = new Size(160, 21);
            this.sbtCheck.BaseColor = Color.DodgerBlue;
            this.sbtCheck.Size = new Size(100, 28);
            this.sbtCheck.Text = "检查";
            this.sbtCheck.Click += new EventHandler(this.sbtCheck_Click);
            this.dgvNoBasicDatas.AllowUserToAddRows = false;
            this.dgvNoBasicDatas.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvNoBasicDatas.Dock = DockStyle.Fill;
            this.dgvNoBasicDatas.ReadOnly = true;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 500);
            this.Controls.Add(this.dgvNoBasicDatas);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.txtHelp);
            this.Text = "疑难解答";
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
