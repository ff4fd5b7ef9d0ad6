/*
 * A dialog that collects a start date, an end date and a business date, then runs one of several
 * back-end operations selected by the Enum_StoreProcedureType given to the constructor.
 * SettingContent maps that value to a procedure name, which is shown in the note label, and to
 * captions for the three date pickers. It then seeds the pickers from the session's business date.
 * The execute button reads the pickers and dispatches to the matching application-layer method.
 * Retrieving approved sale delivery orders first asks for confirmation when rebate documents
 * already exist in the range.
 */
using CCWin.SkinClass;
using CCWin.SkinControl;
using ReadExcel.CSharp.BusinessApplications.Common;
using ReadExcel.CSharp.BusinessApplications.Fanli;
using ReadExcel.CSharp.BusinessObjects.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace ReadExcel.CSharp.Fanli.LiteForm
{
    public class FormExecuteStoreProcedure : Form
    {
        /// <summary>
        /// Read once, when the form is constructed. Its Name is passed as the operator to the
        /// create, compute and invoice-flag operations.
        /// </summary>
        TPlusAccountModel currentModel = TPlusAccountSession.GetTPAccountSession();
        /// <summary>
        /// Used here only to build the note text in SettingContent.
        /// </summary>
        private string storeProcedureName;
        private IList<KeyValuePair<string, string>> storeProcedureValue;
        private Enum_StoreProcedureType enumsptype;

        private IContainer components;
        private Panel panel1;
        private FlowLayoutPanel flowLayoutPanel2;
        private Label lblStartDate;
        private DateTimePicker dpStartDate;
        private Label lblEndDate;
        private DateTimePicker dpEndDate;
        private Label lblBizDate;
        private DateTimePicker dpBizDate;
        private FlowLayoutPanel flowLayoutPanel1;
        private SkinButton skinButton2;
        private SkinButton skinButton1;
        private FlowLayoutPanel flowLayoutPanel3;
        private SkinLabel cslblNote;

        /// <summary>
        /// InitializeComponent must run before SettingContent, because it creates the labels and
        /// pickers that SettingContent writes to.
        /// </summary>
        public FormExecuteStoreProcedure(Enum_StoreProcedureType e)
        {
            InitializeComponent();
            enumsptype = e;
            SettingContent();
        }

        private void FormExecuteStoreProcedure_Load(object sender, EventArgs e)
        {
            SettingContent();
        }

        private void SettingContent()
        {
            // Assigned rather than appended so that a second call does not duplicate the note; the
            // procedure name is appended below.
            cslblNote.Text = "输入参数值以执行。";
            switch (enumsptype)
            {
                case Enum_StoreProcedureType.Get_Fanli_Detail_Datas:
                    storeProcedureName = "U_FANLI_GET_DETAIL_CONFIG_DATA";
                    lblStartDate.Text = "生效日期：";
                    lblEndDate.Text = "失效日期：";
                    lblBizDate.Text = "业务日期：";
                    break;
                case Enum_StoreProcedureType.Get_SaleDeliveryOrder_By_Vouch_Date:
                    storeProcedureName = "U_FANLI_GET_APPROVED_SALEDELIVERY_BYDATE";
                    lblStartDate.Text = "开始凭证日期：";
                    lblEndDate.Text = "结束凭证日期：";
                    lblBizDate.Text = "业务日期：";
                    break;
                case Enum_StoreProcedureType.Batch_Create_Fanli_SaleDeliveryOrder:
                    storeProcedureName = "U_BATCH_CREATE_TPLUS_SALEDELIVERY";
                    lblStartDate.Text = "开始凭证日期：";
                    lblEndDate.Text = "结束凭证日期：";
                    lblBizDate.Text = "业务日期：";
                    break;
                case Enum_StoreProcedureType.Compute_Fanli_Amount_By_Vouch_Date:
                    storeProcedureName = "U_FANLI_COMPUTE_AMMOUNT";
                    lblStartDate.Text = "开始凭证日期：";
                    lblEndDate.Text = "结束凭证日期：";
                    lblBizDate.Text = "业务日期：";
                    break;
                case Enum_StoreProcedureType.Update_Invoice_Flag_By_Vouch_Date:
                    storeProcedureName = "UF_UPDATE_BACK_INVOICE_FLAG";
                    lblStartDate.Text = "发票开始单据日期：";
                    lblEndDate.Text = "发票结束单据日期：";
                    lblBizDate.Text = "业务日期：";
                    break;
                case Enum_StoreProcedureType.Upgrade_Get_Fanli_Detail_Datas:
                    storeProcedureName = "U_FANLI_UPGRADE_GET_DETAIL_CONFIG_DATA";
                    lblStartDate.Text = "生效日期：";
                    lblEndDate.Text = "失效日期：";
                    lblBizDate.Text = "业务日期：";
                    break;
                // An unmatched value leaves storeProcedureName at its previous value (null on
                // first use) and keeps the designer captions.
                default:
                    break;
            }
            cslblNote.Text += "\r\n操作标识：" + storeProcedureName;

            // The pickers are always reset from the session, not from currentModel, so each call
            // re-reads the current business date.
            DateTime now = Convert.ToDateTime(TPlusAccountSession.GetTPAccountSession().dBizDate);
            dpStartDate.Value = new DateTime(now.Year, now.Month, 1);
            // Adding one month and then subtracting one day yields the month's last day for any
            // month length. For example, day 15 of a 30-day month gives a start of day 1 and an
            // end of day 30.
            dpEndDate.Value = new DateTime(now.Year, now.Month, 1).AddMonths(1).AddDays(-1);
            dpBizDate.Value = now;
        }

        private void skinButton1_Click(object sender, EventArgs e)
        {
            DateTime start = dpStartDate.Value;
            DateTime end = dpEndDate.Value;
            DateTime bizLogDate = dpBizDate.Value;
            string username = currentModel.Name;
            // Only the amount computation branch fills this through its out parameter, so the
            // other operations never raise the warning below.
            string error = string.Empty;
            switch (enumsptype)
            {
                case Enum_StoreProcedureType.Get_Fanli_Detail_Datas:
                    new FanliDetailConfigApp().ExecuteStoreProcduce_GetFanliDetailDatas(start, end, bizLogDate);
                    break;
                case Enum_StoreProcedureType.Get_SaleDeliveryOrder_By_Vouch_Date:
                    // Answering No or Cancel skips the retrieval entirely.
                    DialogResult dr = BeforeExecuteGetSaleDeliveryOrder(start, end);
                    if (dr == System.Windows.Forms.DialogResult.Yes)
                    {
                        new FanliSalesDeliveryApp().ExecuteStoreProcduce_GetApprovedSaleDeliveryOrder(start, end);
                    }
                    break;
                case Enum_StoreProcedureType.Batch_Create_Fanli_SaleDeliveryOrder:
                    new TplusFanliOrderApp().ExecuteStoreProcduce_BatchCreateTplusFanliOrder(start, end, currentModel.Name);
                    break;
                case Enum_StoreProcedureType.Compute_Fanli_Amount_By_Vouch_Date:
                    // The first argument is passed as an empty string, and any error text comes
                    // back through error.
                    new FanliSalesDeliveryApp().ExecuteStoreProcduce_Compute_Fanli_Amount(string.Empty, start, end, currentModel.Name, out error);

                    break;
                case Enum_StoreProcedureType.Update_Invoice_Flag_By_Vouch_Date:
                    new TplusFanliOrderApp().ExecuteStoreProcduce_UpdateBackInvoiceFlag(start, end, currentModel.Name);
                    break;
                case Enum_StoreProcedureType.Upgrade_Get_Fanli_Detail_Datas:
                    new FanliDetailConfigApp().ExecuteStoreProcduce_UpgradeGetFanliDetailDatas(start, end, bizLogDate);
                    break;
                default:
                    break;
            }
            if (!string.IsNullOrWhiteSpace(error))
                MessageBox.Show(this, error, "执行时出现异常",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// 1)存储过程执行之前要校验待执行的日期内是否已经存在生成的返利销售出库单，
        /// 如果存在用户可以决定是否清空成功创建的单据，如果选择继续初始化将清空已生成的返利销售出库单。
        /// </summary>
        private DialogResult BeforeExecuteGetSaleDeliveryOrder(DateTime start, DateTime end)
        {
            // Returns Yes without prompting when the range holds no generated rebate documents.
            // Otherwise it returns the user's Yes/No/Cancel choice, and only Yes lets the caller
            // proceed.
            FanliSalesDeliveryApp app = new FanliSalesDeliveryApp();
            DataTable resultdt = app.GetListsByDate(start, end, true);
            if (resultdt.Rows.Count > 0)
            {
                var result = MessageBox.Show("查询期间内存在已经生成的返利单，是否清空后重新获取？\r\n此操作不可逆！", "提示", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                return result;
            }
            return DialogResult.Yes;
        }

        /// <summary>
        /// Nothing is done here; ending a modal dialog relies on the Cancel DialogResult assigned
        /// to this button in InitializeComponent.
        /// </summary>
        private void skinButton2_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Releases the designer's component container before the base form disposes its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: the note panel is docked at the top, the date pickers fill the
        /// middle, and the buttons are docked at the bottom. The buttons flow right to left, so
        /// Cancel sits rightmost. The designer date values are overwritten by SettingContent.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.panel1 = new Panel();
            this.flowLayoutPanel2 = new FlowLayoutPanel();
            this.lblStartDate = new Label();
            this.dpStartDate = new DateTimePicker();
            this.lblEndDate = new Label();
            this.dpEndDate = new DateTimePicker();
            this.lblBizDate = new Label();
            this.dpBizDate = new DateTimePicker();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.skinButton2 = new SkinButton();
            this.skinButton1 = new SkinButton();
            this.flowLayoutPanel3 = new FlowLayoutPanel();
            this.cslblNote = new SkinLabel();
            this.panel1.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.flowLayoutPanel2);
            this.panel1.Controls.Add(this.flowLayoutPanel1);
            this.panel1.Controls.Add(this.flowLayoutPanel3);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(334, 321);
            this.panel1.TabIndex = 0;
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.AutoScroll = true;
            this.flowLayoutPanel2.Controls.Add(this.lblStartDate);
            this.flowLayoutPanel2.Controls.Add(this.dpStartDate);
            this.flowLayoutPanel2.Controls.Add(this.lblEndDate);
            this.flowLayoutPanel2.Controls.Add(this.dpEndDate);
            this.flowLayoutPanel2.Controls.Add(this.lblBizDate);
            this.flowLayoutPanel2.Controls.Add(this.dpBizDate);
            this.flowLayoutPanel2.Dock = DockStyle.Fill;
            this.flowLayoutPanel2.Location = new Point(0, 70);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new Size(334, 215);
            this.flowLayoutPanel2.TabIndex = 2;
            // 
            // lblStartDate
            // 
            this.lblStartDate.BackColor = Color.Transparent;
            this.lblStartDate.Location = new Point(3, 0);
            this.lblStartDate.Name = "lblStartDate";
            this.lblStartDate.Padding = new Padding(10, 0, 0, 0);
            this.lblStartDate.Size = new Size(100, 30);
            this.lblStartDate.TabIndex = 0;
            this.lblStartDate.Text = "生效日期";
            this.lblStartDate.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // dpStartDate
            // 
            this.dpStartDate.Format = DateTimePickerFormat.Short;
            this.dpStartDate.Location = new Point(109, 6);
            this.dpStartDate.Margin = new Padding(3, 6, 3, 3);
            this.dpStartDate.Name = "dpStartDate";
            this.dpStartDate.Size = new Size(160, 21);
            this.dpStartDate.TabIndex = 3;
            this.dpStartDate.Value = new DateTime(2019, 7, 6, 0, 0, 0, 0);
            // 
            // lblEndDate
            // 
            this.lblEndDate.BackColor = Color.Transparent;
            this.lblEndDate.Location = new Point(3, 30);
            this.lblEndDate.Name = "lblEndDate";
            this.lblEndDate.Padding = new Padding(10, 0, 0, 0);
            this.lblEndDate.Size = new Size(100, 30);
            this.lblEndDate.TabIndex = 2;
            this.lblEndDate.Text = "失效日期";
            this.lblEndDate.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // dpEndDate
            // 
            this.dpEndDate.Format = DateTimePickerFormat.Short;
            this.dpEndDate.Location = new Point(109, 36);
            this.dpEndDate.Margin = new Padding(3, 6, 3, 3);
            this.dpEndDate.Name = "dpEndDate";
            this.dpEndDate.Size = new Size(160, 21);
            this.dpEndDate.TabIndex = 5;
            this.dpEndDate.Value = new DateTime(2019, 7, 6, 0, 0, 0, 0);
            // 
            // lblBizDate
            // 
            this.lblBizDate.BackColor = Color.Transparent;
            this.lblBizDate.Location = new Point(3, 60);
            this.lblBizDate.Name = "lblBizDate";
            this.lblBizDate.Padding = new Padding(10, 0, 0, 0);
            this.lblBizDate.Size = new Size(100, 30);
            this.lblBizDate.TabIndex = 4;
            this.lblBizDate.Text = "当前业务日期";
            this.lblBizDate.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // dpBizDate
            // 
            this.dpBizDate.Format = DateTimePickerFormat.Short;
            this.dpBizDate.Location = new Point(109, 66);
            this.dpBizDate.Margin = new Padding(3, 6, 3, 3);
            this.dpBizDate.Name = "dpBizDate";
            this.dpBizDate.Size = new Size(160, 21);
            this.dpBizDate.TabIndex = 1;
            this.dpBizDate.Value = new DateTime(2019, 7, 6, 0, 0, 0, 0);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.skinButton2);
            this.flowLayoutPanel1.Controls.Add(this.skinButton1);
            this.flowLayoutPanel1.Dock = DockStyle.Bottom;
            this.flowLayoutPanel1.FlowDirection = FlowDirection.RightToLeft;
            this.flowLayoutPanel1.Location = new Point(0, 285);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new Size(334, 36);
            this.flowLayoutPanel1.TabIndex = 1;
            // 
            // skinButton2
            // 
            this.skinButton2.BackColor = Color.Transparent;
            this.skinButton2.BaseColor = Color.DodgerBlue;
            this.skinButton2.BorderColor = Color.RoyalBlue;
            this.skinButton2.ControlState = ControlState.Normal;
            this.skinButton2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.skinButton2.DownBack = null;
            this.skinButton2.Location = new Point(231, 3);
            this.skinButton2.MouseBack = null;
            this.skinButton2.Name = "skinButton2";
            this.skinButton2.NormlBack = null;
            this.skinButton2.Size = new Size(100, 28);
            this.skinButton2.TabIndex = 1;
            this.skinButton2.Text = "取消";
            this.skinButton2.UseVisualStyleBackColor = false;
            this.skinButton2.Click += new EventHandler(this.skinButton2_Click);
            // 
            // skinButton1
            // 
            this.skinButton1.BackColor = Color.Transparent;
            this.skinButton1.BaseColor = Color.DodgerBlue;
            this.skinButton1.BorderColor = Color.RoyalBlue;
            this.skinButton1.ControlState = ControlState.Normal;
            this.skinButton1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.skinButton1.DownBack = null;
            this.skinButton1.Location = new Point(125, 3);
            this.skinButton1.MouseBack = null;
            this.skinButton1.Name = "skinButton1";
            this.skinButton1.NormlBack = null;
            this.skinButton1.Size = new Size(100, 28);
            this.skinButton1.TabIndex = 0;
            this.skinButton1.Text = "执行";
            this.skinButton1.UseVisualStyleBackColor = false;
            this.skinButton1.Click += new EventHandler(this.skinButton1_Click);
            // 
            // flowLayoutPanel3
            // 
            this.flowLayoutPanel3.Controls.Add(this.cslblNote);
            this.flowLayoutPanel3.Dock = DockStyle.Top;
            this.flowLayoutPanel3.Location = new Point(0, 0);
            this.flowLayoutPanel3.Name = "flowLayoutPanel3";
            this.flowLayoutPanel3.Size = new Size(334, 70);
            this.flowLayoutPanel3.TabIndex = 3;
            // 
            // cslblNote
            // 
            this.cslblNote.AutoEllipsis = true;
            this.cslblNote.BackColor = Color.Transparent;
            this.cslblNote.BorderColor = Color.White;
            this.cslblNote.Dock = DockStyle.Top;
            this.cslblNote.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.cslblNote.Location = new Point(3, 0);
            this.cslblNote.Name = "cslblNote";
            this.cslblNote.Padding = new Padding(8, 8, 0, 0);
            this.cslblNote.Size = new Size(310, 64);
            this.cslblNote.TabIndex = 0;
            this.cslblNote.Text = "说明";
            // 
            // FormExecuteStoreProcedure
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.ClientSize = new Size(334, 321);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "FormExecuteStoreProcedure";
            this.Text = "FormExecuteStoreProcedure";
            this.panel1.ResumeLayout(false);
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel3.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
