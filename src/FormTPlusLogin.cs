/*
 * Runs the login window for the accounting system. On load it binds the account combo to a table
 * from TPlusSystemApplication and fills in the business date. The login button rejects a blank
 * user name or password, then DoLogin builds a TPlusAccountModel from the inputs and the selected
 * account row, adds the user's real and group names, and calls GetLogin. On success the model is
 * stored through TPlusAccountSession, a FormMainWindow is shown with this form as its loginform,
 * and this form is hidden; on failure a message box is shown. dt_acccounts is the state the two
 * steps share: it is set at load and read again at login.
 */
using CCWin;
using CCWin.SkinClass;
using CCWin.SkinControl;
using ReadExcel.CSharp.BusinessApplications.Common;
using ReadExcel.CSharp.BusinessObjects.Common;
using ReadExcel.CSharp.helper;
using ReadExcel.CSharp.Main;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ReadExcel.CSharp
{
    public class FormTPlusLogin : cSkinCustomBase
    {
        /// <summary>
        /// Keeps the same table the combo is bound to, so DoLogin can read columns the combo
        /// neither displays nor returns, such as DsName. It stays null until BindingComboAccounts
        /// runs.
        /// </summary>
        private DataTable dt_acccounts = null;

        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private SkinTextBox stxPassword;
        private Label label4;
        private Label label3;
        private Label label2;
        private Label label1;
        private SkinTextBox stxUserName;
        private SkinDateTimePicker sdpBizDate;
        private SkinComboBox scbAccount;
        private FlowLayoutPanel flowLayoutPanel1;
        private SkinButton sbtLogin;
        private SkinButton sbtChangeIP;
        private PictureBox pictureBox1;

        public FormTPlusLogin()
        {
            // Runs before InitializeComponent, so none of this form's controls exist yet when it
            // is called.
            new VersionApp().ShowLastedVersion(true);
            InitializeComponent();
        }

        private void flowLayoutPanel1_Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// 登陆按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sbtLogin_Click(object sender, EventArgs e)
        {
            //Check
            if (string.IsNullOrWhiteSpace(stxUserName.Text.Trim())
                || string.IsNullOrWhiteSpace(stxPassword.Text.Trim()))
            {

                // Whitespace-only input also counts as blank, so DoLogin is never reached without
                // both values.
                MessageBoxEx.Show("用户名或密码不能为空！", "提示",MessageBoxButtons.OK,MessageBoxIcon.Warning);
                return;
            }
            DoLogin();
        }

        /// <summary>
        /// 用户登陆
        /// </summary>
        private void DoLogin()
        {
            TPlusAccountModel tplusAccountModel = new TPlusAccountModel();
            tplusAccountModel.Name = stxUserName.Text;
            tplusAccountModel.Password = stxPassword.Text;
            // The combo's ValueMember is cAcc_Num, so SelectedValue holds the account number. With
            // no account selected it is null: account 0, which no user has, so the login fails.
            tplusAccountModel.cAcc_Num = Convert.ToInt32(scbAccount.SelectedValue);
            // Reads the picker's lowercase text property, which BindingOthers fills as year,
            // unpadded month and unpadded day.
            tplusAccountModel.dBizDate = sdpBizDate.text.Trim();
            // Takes DsName from the row of the bound account table whose cAcc_Num matches the
            // selection. It is empty when no table was loaded, and null when no row matches.
            tplusAccountModel.DsName =
                this.dt_acccounts == null ? string.Empty : this.dt_acccounts.Rows.Cast<DataRow>()
                .Where(c => c["cAcc_Num"].ToString().Equals(Convert.ToString(scbAccount.SelectedValue)))
                .FirstOrDefault()?["DsName"].ToString();
            TPlusSystemApplication tsApp = new TPlusSystemApplication();
            System.Data.DataTable userInfoTable = tsApp.GetUserInfo(tplusAccountModel);
            // The names are set only when the lookup returns at least one row; GetLogin still runs
            // when they stay unset.
            if(userInfoTable.Rows.Count>0)
            {
                tplusAccountModel.RealName = userInfoTable.Rows[0]["RealName"].ToString();
                tplusAccountModel.GroupName = userInfoTable.Rows[0]["GroupName"].ToString();
            }

            if (tsApp.GetLogin(tplusAccountModel))
            {
                //Login success.
                //set session
                TPlusAccountSession.SetTPAccountSession(tplusAccountModel);
                //hide login window
                new FormMainWindow(){loginform = this }.Show();
                // The form is hidden rather than closed, so it stays alive as the main window's
                // loginform.
                this.Hide();

            }
            else
            {
                MessageBoxEx.Show("登陆失败！", "提示",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
            }

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void FormTPlusLogin_Load(object sender, EventArgs e)
        {
            // Runs on Load, after InitializeComponent has created the controls that both binding
            // methods fill.
            BindingComboAccounts();
            BindingOthers();
        }

        private void BindingOthers()
        {
            //sdpBizDate
            sdpBizDate.Text = DateTime.Today.ToString("yyyy-M-d");
        }

        /// <summary>
        /// UFIDA账套信息
        /// </summary>
        private void BindingComboAccounts()
        {
            TPlusSystemApplication tApp = new TPlusSystemApplication();
            DataTable dt = tApp.GetUfidaAccounts();
            dt_acccounts = dt;
            // With these members set, SelectedValue yields the row's cAcc_Num, and DoLogin uses it
            // to find the matching row in dt_acccounts.
            scbAccount.DataSource = dt;
            scbAccount.DisplayMember = "cAcc_FriendlyName";
            scbAccount.ValueMember = "cAcc_Num";
            scbAccount.Refresh();
            // Preselects the first account. With an empty table no index is set and SelectedValue
            // stays null.
            if (dt.Rows.Count > 0)
            {
                scbAccount.SelectedIndex = 0;
            }
        }

        private void scbAccount_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void sbtChangeIP_Click(object sender, EventArgs e)
        {
            MessageBox.Show(@"修改后请保存设置，并重启程序后方可生效！", @"温馨提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

            //打开记事本编辑连接
            string exeConfigPath = Application.ExecutablePath;
            // Opens the configuration tied to the running executable only to get the path of its
            // file.
            Configuration config = ConfigurationManager.OpenExeConfiguration(exeConfigPath);
            Process.Start("notepad.exe", config.FilePath);

            // Exits right after starting Notepad, which runs as its own process, so the program
            // has to be started again after the edit.
            Application.Exit();
        }

        /// <summary>
        /// Lays out a table of five columns and eight rows: the logo spans the top row, labels sit
        /// in column 1 and inputs in column 2 on rows 2 to 5, and the two buttons sit on row 6
        /// across three columns.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.stxPassword = new SkinTextBox();
            this.label4 = new Label();
            this.label3 = new Label();
            this.label2 = new Label();
            this.label1 = new Label();
            this.stxUserName = new SkinTextBox();
            this.sdpBizDate = new SkinDateTimePicker();
            this.scbAccount = new SkinComboBox();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.sbtLogin = new SkinButton();
            this.sbtChangeIP = new SkinButton();
            this.pictureBox1 = new PictureBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 5;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 40F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 220F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 40F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.stxPassword, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.label4, 1, 5);
            this.tableLayoutPanel1.Controls.Add(this.label3, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.label2, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.label1, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.stxUserName, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.sdpBizDate, 2, 5);
            this.tableLayoutPanel1.Controls.Add(this.scbAccount, 2, 4);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 1, 6);
            this.tableLayoutPanel1.Controls.Add(this.pictureBox1, 0, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(4, 28);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 8;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 80F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 36F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 36F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 36F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 36F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 48F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new Size(392, 308);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // stxPassword
            // 
            this.stxPassword.BackColor = Color.Transparent;
            this.stxPassword.Dock = DockStyle.Top;
            this.stxPassword.DownBack = null;
            this.stxPassword.Icon = null;
            this.stxPassword.IconIsButton = false;
            this.stxPassword.IconMouseState = ControlState.Normal;
            this.stxPassword.IsPasswordChat = '●';
            this.stxPassword.IsSystemPasswordChar = false;
            this.stxPassword.Lines = new string[0];
            this.stxPassword.Location = new Point(120, 126);
            this.stxPassword.Margin = new Padding(0);
            this.stxPassword.MaxLength = 32767;
            this.stxPassword.MinimumSize = new Size(28, 28);
            this.stxPassword.MouseBack = null;
            this.stxPassword.MouseState = ControlState.Normal;
            this.stxPassword.Multiline = false;
            this.stxPassword.Name = "stxPassword";
            this.stxPassword.NormlBack = null;
            this.stxPassword.Padding = new Padding(5);
            this.stxPassword.ReadOnly = false;
            this.stxPassword.ScrollBars = ScrollBars.None;
            this.stxPassword.Size = new Size(220, 28);
            this.stxPassword.SkinTxt.BorderStyle = BorderStyle.None;
            this.stxPassword.SkinTxt.Dock = DockStyle.Fill;
            this.stxPassword.SkinTxt.Font = new Font("微软雅黑", 9.75F);
            this.stxPassword.SkinTxt.Location = new Point(5, 5);
            this.stxPassword.SkinTxt.Name = "BaseText";
            this.stxPassword.SkinTxt.PasswordChar = '●';
            this.stxPassword.SkinTxt.Size = new Size(210, 18);
            this.stxPassword.SkinTxt.TabIndex = 0;
            this.stxPassword.SkinTxt.WaterColor = Color.FromArgb(127, 127, 127);
            this.stxPassword.SkinTxt.WaterText = "";
            this.stxPassword.TabIndex = 6;
            this.stxPassword.TextAlign = HorizontalAlignment.Left;
            this.stxPassword.WaterColor = Color.FromArgb(127, 127, 127);
            this.stxPassword.WaterText = "";
            this.stxPassword.WordWrap = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Dock = DockStyle.Fill;
            this.label4.Location = new Point(43, 198);
            this.label4.Name = "label4";
            this.label4.Size = new Size(74, 36);
            this.label4.TabIndex = 4;
            this.label4.Text = "业务日期";
            this.label4.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Dock = DockStyle.Fill;
            this.label3.Location = new Point(43, 162);
            this.label3.Name = "label3";
            this.label3.Size = new Size(74, 36);
            this.label3.TabIndex = 3;
            this.label3.Text = "账套";
            this.label3.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = DockStyle.Fill;
            this.label2.Location = new Point(43, 126);
            this.label2.Name = "label2";
            this.label2.Size = new Size(74, 36);
            this.label2.TabIndex = 2;
            this.label2.Text = "密码";
            this.label2.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = DockStyle.Fill;
            this.label1.Location = new Point(43, 90);
            this.label1.Name = "label1";
            this.label1.Size = new Size(74, 36);
            this.label1.TabIndex = 1;
            this.label1.Text = "用户名";
            this.label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // stxUserName
            // 
            this.stxUserName.BackColor = Color.Transparent;
            this.stxUserName.Dock = DockStyle.Top;
            this.stxUserName.DownBack = null;
            this.stxUserName.Icon = null;
            this.stxUserName.IconIsButton = false;
            this.stxUserName.IconMouseState = ControlState.Normal;
            this.stxUserName.IsPasswordChat = '\0';
            this.stxUserName.IsSystemPasswordChar = false;
            this.stxUserName.Lines = new string[0];
            this.stxUserName.Location = new Point(120, 90);
            this.stxUserName.Margin = new Padding(0);
            this.stxUserName.MaxLength = 32767;
            this.stxUserName.MinimumSize = new Size(28, 28);
            this.stxUserName.MouseBack = null;
            this.stxUserName.MouseState = ControlState.Normal;
            this.stxUserName.Multiline = false;
            this.stxUserName.Name = "stxUserName";
            this.stxUserName.NormlBack = null;
            this.stxUserName.Padding = new Padding(5);
            this.stxUserName.ReadOnly = false;
            this.stxUserName.ScrollBars = ScrollBars.None;
            this.stxUserName.Size = new Size(220, 28);
            this.stxUserName.SkinTxt.BorderStyle = BorderStyle.None;
            this.stxUserName.SkinTxt.Dock = DockStyle.Fill;
            this.stxUserName.SkinTxt.Font = new Font("微软雅黑", 9.75F);
            this.stxUserName.SkinTxt.Location = new Point(5, 5);
            this.stxUserName.SkinTxt.Name = "BaseText";
            this.stxUserName.SkinTxt.Size = new Size(210, 18);
            this.stxUserName.SkinTxt.TabIndex = 0;
            this.stxUserName.SkinTxt.WaterColor = Color.FromArgb(127, 127, 127);
            this.stxUserName.SkinTxt.WaterText = "";
            this.stxUserName.TabIndex = 5;
            this.stxUserName.TextAlign = HorizontalAlignment.Left;
            this.stxUserName.WaterColor = Color.FromArgb(127, 127, 127);
            this.stxUserName.WaterText = "";
            this.stxUserName.WordWrap = true;
            // 
            // sdpBizDate
            // 
            this.sdpBizDate.BackColor = Color.Transparent;
            this.sdpBizDate.Dock = DockStyle.Top;
            this.sdpBizDate.DropDownHeight = 180;
            this.sdpBizDate.DropDownStyle = ComboBoxStyle.DropDown;
            this.sdpBizDate.DropDownWidth = 120;
            this.sdpBizDate.font = new Font("微软雅黑", 9F);
            this.sdpBizDate.Items = null;
            this.sdpBizDate.Location = new Point(123, 201);
            this.sdpBizDate.Name = "sdpBizDate";
            this.sdpBizDate.Size = new Size(214, 25);
            this.sdpBizDate.TabIndex = 9;
            this.sdpBizDate.text = "2019-07-06";
            // 
            // scbAccount
            // 
            this.scbAccount.Dock = DockStyle.Top;
            this.scbAccount.DrawMode = DrawMode.OwnerDrawFixed;
            this.scbAccount.FormattingEnabled = true;
            this.scbAccount.Location = new Point(123, 165);
            this.scbAccount.Name = "scbAccount";
            this.scbAccount.Size = new Size(214, 22);
            this.scbAccount.TabIndex = 10;
            this.scbAccount.WaterText = "";
            this.scbAccount.SelectedIndexChanged += new EventHandler(this.scbAccount_SelectedIndexChanged);
            // 
            // flowLayoutPanel1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.flowLayoutPanel1, 3);
            this.flowLayoutPanel1.Controls.Add(this.sbtLogin);
            this.flowLayoutPanel1.Controls.Add(this.sbtChangeIP);
            this.flowLayoutPanel1.Dock = DockStyle.Fill;
            this.flowLayoutPanel1.Location = new Point(43, 237);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new Size(334, 42);
            this.flowLayoutPanel1.TabIndex = 13;
            this.flowLayoutPanel1.Paint += new PaintEventHandler(this.flowLayoutPanel1_Paint);
            // 
            // sbtLogin
            // 
            this.sbtLogin.BackColor = Color.Transparent;
            this.sbtLogin.BackRectangle = new Rectangle(100, 10, 10, 10);
            this.sbtLogin.BaseColor = Color.FromArgb(55, 136, 255);
            this.sbtLogin.ControlState = ControlState.Normal;
            this.sbtLogin.DownBack = null;
            this.sbtLogin.Location = new Point(3, 3);
            this.sbtLogin.MouseBack = null;
            this.sbtLogin.Name = "sbtLogin";
            this.sbtLogin.NormlBack = null;
            this.sbtLogin.Size = new Size(145, 32);
            this.sbtLogin.TabIndex = 13;
            this.sbtLogin.Text = "登陆";
            this.sbtLogin.UseVisualStyleBackColor = false;
            this.sbtLogin.Click += new EventHandler(this.sbtLogin_Click);
            // 
            // sbtChangeIP
            // 
            this.sbtChangeIP.BackColor = Color.Transparent;
            this.sbtChangeIP.BaseColor = Color.FromArgb(55, 136, 255);
            this.sbtChangeIP.ControlState = ControlState.Normal;
            this.sbtChangeIP.DownBack = null;
            this.sbtChangeIP.Location = new Point(154, 3);
            this.sbtChangeIP.MouseBack = null;
            this.sbtChangeIP.Name = "sbtChangeIP";
            this.sbtChangeIP.NormlBack = null;
            this.sbtChangeIP.Size = new Size(145, 32);
            this.sbtChangeIP.TabIndex = 14;
            this.sbtChangeIP.Text = "修改连接字符串";
            this.sbtChangeIP.UseVisualStyleBackColor = false;
            this.sbtChangeIP.Click += new EventHandler(this.sbtChangeIP_Click);
            // 
            // pictureBox1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.pictureBox1, 5);
            this.pictureBox1.Dock = DockStyle.Fill;
            this.pictureBox1.Image = ReadExcel.CSharp.Properties.Resources.logo_small;
            this.pictureBox1.Location = new Point(3, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(386, 74);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 14;
            this.pictureBox1.TabStop = false;
            // 
            // FormTPlusLogin
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(400, 340);
            this.Controls.Add(this.tableLayoutPanel1);
            this.MaximizeBox = false;
            this.Mobile = MobileStyle.TitleMobile;
            this.Name = "FormTPlusLogin";
            this.Radius = 10;
            this.Text = "请登陆";
            this.Load += new EventHandler(this.FormTPlusLogin_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
