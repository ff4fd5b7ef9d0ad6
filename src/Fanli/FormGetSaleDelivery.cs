/*
 * Browses fetched sales delivery documents in a master grid and their lines in a detail grid,
 * where only the adjustment amount and rebate tax rate can be edited. Selecting a document loads
 * its lines, and editing either field recomputes the row's tax-inclusive and tax-exclusive rebate
 * amounts. Save converts the line grid back to objects and reloads while reselecting the same
 * document. Four job buttons open a stored-procedure dialog keyed by the enum in their Tag and
 * then re-run the search.
 */
using CCWin.SkinClass;
using CCWin.SkinControl;
using ReadExcel.CSharp.BusinessApplications.Common;
using ReadExcel.CSharp.BusinessApplications.Fanli;
using ReadExcel.CSharp.BusinessObjects.Fanli.SalesDelivery;
using ReadExcel.CSharp.Fanli.LiteForm;
using ReadExcel.CSharp.utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace ReadExcel.CSharp.Fanli
{
    /// <summary>
    /// 销货数据获取：查询已获取的发货单，查看并修改明细的返利字段，执行获取、计算、生成返利单、更新开票标记
    /// </summary>
    public class FormGetSaleDelivery : Form
    {
        private FanliSalesDeliveryApp app = new FanliSalesDeliveryApp();
        /// <summary>
        /// Kept so the business-type column can show names instead of keys in CellFormatting.
        /// </summary>
        private IList<KeyValuePair<string, string>> businessTypes;
        //明细中允许修改的返利字段，其余为复制的发货单字段只读
        private static readonly string[] editableColumns = { "fl_adjust_mny", "fl_tax_rate" };

        private IContainer components;
        private FlowLayoutPanel flpSearch;
        private FlowLayoutPanel flpButtons;
        private TextBox txtCode;
        private DateTimePicker dpStartDate;
        private DateTimePicker dpEndDate;
        private ComboBox cbBusinessType;
        private ComboBox cbBackFlag;
        private ComboBox cbDocStatus;
        private SplitContainer splitContainer1;
        private DataGridView dgvMain;
        private DataGridView dgvLines;

        public FormGetSaleDelivery()
        {
            InitializeComponent();
            //默认查询业务日期所在月份
            DateTime now = Convert.ToDateTime(TPlusAccountSession.GetTPAccountSession().dBizDate);
            dpStartDate.Value = new DateTime(now.Year, now.Month, 1);
            dpEndDate.Value = new DateTime(now.Year, now.Month, 1).AddMonths(1).AddDays(-1);
            businessTypes = app.GetBusinessTypeInSalesOrder();
            cbBusinessType.DataSource = businessTypes;
            cbBusinessType.DisplayMember = "Value";
            cbBusinessType.ValueMember = "Key";
            cbBackFlag.Items.AddRange(new object[] { "全部", ConstStrings.FLAG_YES, ConstStrings.FLAG_NO });
            cbDocStatus.Items.AddRange(new object[] { "全部", "已审核" });
            // Index 0 (全部) means no filter: Search then sends an empty string instead of the text.
            cbBackFlag.SelectedIndex = 0;
            cbDocStatus.SelectedIndex = 0;
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            Search(null);
        }

        /// <summary>
        /// 按查询条件刷新发货单列表，并重新选中指定的发货单
        /// </summary>
        private void Search(string selectUUID)
        {
            dgvMain.DataSource = app.GetListsForSearch(txtCode.Text.Trim(),
                dpStartDate.Value.ToString("yyyy-MM-dd"), dpEndDate.Value.ToString("yyyy-MM-dd"),
                Convert.ToString(cbBusinessType.SelectedValue),
                cbBackFlag.SelectedIndex > 0 ? cbBackFlag.Text : string.Empty,
                cbDocStatus.SelectedIndex > 0 ? cbDocStatus.Text : string.Empty);
            // A null selectUUID matches no row and leaves the default current row; a matching UUID
            // moves the current cell to that document's code.
            foreach (DataGridViewRow row in dgvMain.Rows)
                if (Convert.ToString(row.Cells["UUID"].Value) == selectUUID)
                    dgvMain.CurrentCell = row.Cells["tp_ref_doccode"];
            dgvMain.AutoResizeColumns();
            // ShowLines is called directly so the detail grid follows the current row even when no
            // SelectionChanged was raised.
            ShowLines();
        }

        private void dgvMain_SelectionChanged(object sender, EventArgs e)
        {
            ShowLines();
        }

        private void ShowLines()
        {
            DataGridViewRow row = dgvMain.CurrentRow;
            // With no current row, as after an empty result, the detail grid is cleared.
            dgvLines.DataSource = row == null ? null : app.List_GetSaleDeliveryItemsBySingle(Convert.ToString(row.Cells["UUID"].Value));
            dgvLines.AutoResizeColumns();
        }

        /// <summary>
        /// 调整金额或返利税率变化时同步含税、无税返利金额
        /// </summary>
        private void dgvLines_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Writes to fl_tax_mny and fl_notax_mny below raise this event again but stop here,
            // because those columns are not editable, so the handler does not recurse.
            if (e.RowIndex < 0 || !editableColumns.Contains(dgvLines.Columns[e.ColumnIndex].Name))
                return;
            DataGridViewRow row = dgvLines.Rows[e.RowIndex];
            // Example: rebate 100, adjustment -10 and rate 0.13 give a tax amount of 90 and a
            // tax-free amount of 90 / 1.13 = 79.646, rounded to 79.65; the rate check below also
            // keeps the divisor from reaching zero.
            decimal taxMny = Convert.ToDecimal(row.Cells["fl_total_mny"].Value) + Convert.ToDecimal(row.Cells["fl_adjust_mny"].Value);
            decimal taxRate = Convert.ToDecimal(row.Cells["fl_tax_rate"].Value);
            row.Cells["fl_tax_mny"].Value = taxMny;
            //负税率由保存时的校验提示
            if (taxRate >= 0)
                row.Cells["fl_notax_mny"].Value = Math.Round(taxMny / (1 + taxRate), 2, MidpointRounding.AwayFromZero);
        }

        private void dgvLines_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Raised when typed text cannot be converted to the column's value type, such as
            // letters in a decimal column; the row number is shown one-based.
            MessageBox.Show(this, "第" + (e.RowIndex + 1) + "行：" + dgvLines.Columns[e.ColumnIndex].HeaderText + "必须是数字！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            dgvLines.EndEdit();
            List<SaleDeliveryLine1> datas = DataGridViewPublicMethods.DirectSetValuesToBusinessObject<SaleDeliveryLine1>(dgvLines).ToList();
            // No lines, for example when no document is selected, means there is nothing to save.
            if (datas.Count == 0)
                return;
            List<KeyValuePair<string, string>> errorlists;
            if (app.SaveDatas(datas, out errorlists))
            {
                MessageBox.Show(this, "保存成功！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // The lines were loaded for one document, so the first line's docUUID reselects it
                // after the reload.
                Search(datas[0].docUUID);
            }
            else
                MessageBox.Show(this, string.Join("\r\n", errorlists.Select(c => "第" + (Convert.ToInt32(c.Key) + 1) + "行：" + c.Value)),
                    "保存失败", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// 四个作业按钮：按钮的Tag即作业类型，执行后重新查询
        /// </summary>
        private void btnProcedure_Click(object sender, EventArgs e)
        {
            // The cast needs a non-null enum Tag; only the four job buttons are wired to this
            // handler, each with its enum.
            new FormExecuteStoreProcedure((Enum_StoreProcedureType)((Control)sender).Tag).ShowDialog(this);
            Search(null);
        }

        private void dgvMain_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            //业务类型显示名称
            if (dgvMain.Columns[e.ColumnIndex].Name == "idbusinesstype")
                e.Value = businessTypes.Where(c => c.Key == Convert.ToString(e.Value)).Select(c => c.Value).FirstOrDefault() ?? e.Value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void AddField(string text, Control control)
        {
            flpSearch.Controls.Add(new Label { Text = text, AutoSize = true, Margin = new Padding(6, 9, 0, 0) });
            control.Margin = new Padding(3, 5, 3, 3);
            flpSearch.Controls.Add(control);
        }

        private void AddButton(string text, EventHandler handler, object tag = null)
        {
            SkinButton button = new SkinButton();
            button.BackColor = Color.Transparent;
            button.BaseColor = Color.DodgerBlue;
            button.BorderColor = Color.RoyalBlue;
            button.ControlState = ControlState.Normal;
            button.Size = new Size(110, 28);
            button.Text = text;
            button.Tag = tag;
            button.UseVisualStyleBackColor = false;
            button.Click += handler;
            flpButtons.Controls.Add(button);
        }

        private static DataGridView NewGrid()
        {
            return new DataGridView { Dock = DockStyle.Fill, AutoGenerateColumns = false, AllowUserToAddRows = false, AllowUserToDeleteRows = false, BackgroundColor = Color.White, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells };
        }

        private static void AddColumn(DataGridView dgv, string name, string header, Type type, bool visible)
        {
            // A null header falls back to the property name; the column is created by name and
            // then fetched through the returned index.
            DataGridViewColumn column = dgv.Columns[dgv.Columns.Add(name, header ?? name)];
            column.DataPropertyName = name;
            column.ValueType = type;
            column.Visible = visible;
            // Editability comes from editableColumns in both grids, but dgvMain is wholly
            // ReadOnly, so only the two line fields accept typing.
            column.ReadOnly = !editableColumns.Contains(name);
            // The format 0.00## shows two to four decimals, so 1.5 shows as 1.50 and 0.123456 as
            // 0.1235.
            if (type == typeof(decimal))
                column.DefaultCellStyle.Format = "0.00##";
        }

        /// <summary>
        /// The split container is added before the two Top panels so it takes only the space they
        /// leave. The line grid gets every other SaleDeliveryLine1 property as a hidden column,
        /// leaving out bIsNew and bIsDelete, and its two editable columns are tinted light yellow.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.flpSearch = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            this.flpButtons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            this.txtCode = new TextBox { Width = 100 };
            this.dpStartDate = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 100 };
            this.dpEndDate = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 100 };
            this.cbBusinessType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 90 };
            this.cbBackFlag = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 60 };
            this.cbDocStatus = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 80 };
            this.splitContainer1 = new SplitContainer { Size = new Size(1000, 520), Orientation = Orientation.Horizontal, SplitterDistance = 180, Dock = DockStyle.Fill };
            this.dgvMain = NewGrid();
            this.dgvLines = NewGrid();
            this.SuspendLayout();

            AddField("发货单号：", txtCode);
            AddField("开始凭证日期：", dpStartDate);
            AddField("结束凭证日期：", dpEndDate);
            AddField("业务类型：", cbBusinessType);
            AddField("返利标记：", cbBackFlag);
            AddField("单据状态：", cbDocStatus);
            AddButton("查询", btnSearch_Click);
            AddButton("保存", btnSave_Click);
            AddButton("获取审核发货单", btnProcedure_Click, Enum_StoreProcedureType.Get_SaleDeliveryOrder_By_Vouch_Date);
            AddButton("计算返利", btnProcedure_Click, Enum_StoreProcedureType.Compute_Fanli_Amount_By_Vouch_Date);
            AddButton("生成返利发货单", btnProcedure_Click, Enum_StoreProcedureType.Batch_Create_Fanli_SaleDeliveryOrder);
            AddButton("更新开票标记", btnProcedure_Click, Enum_StoreProcedureType.Update_Invoice_Flag_By_Vouch_Date);

            //发货单列表只读
            this.dgvMain.ReadOnly = true;
            this.dgvMain.MultiSelect = false;
            this.dgvMain.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            foreach (string[] c in new[] { new[] { "tp_ref_doccode", "发货单号" }, new[] { "voucherdate", "单据日期" }, new[] { "customerCode", "客户编码" },
                new[] { "customerName", "客户名称" }, new[] { "idbusinesstype", "业务类型" }, new[] { "tp_back_flag", "返利标记" }, new[] { "cDocStuats", "单据状态" },
                new[] { "cUpdate", "修改人" }, new[] { "dUpdate", "修改时间" }, new[] { "iDocVer", "版本" }, new[] { "UUID", null } })
                AddColumn(dgvMain, c[0], c[1], null, c[1] != null);
            this.dgvMain.SelectionChanged += new EventHandler(this.dgvMain_SelectionChanged);
            this.dgvMain.CellFormatting += new DataGridViewCellFormattingEventHandler(this.dgvMain_CellFormatting);

            //明细：显示的列带标题，其余为保存时需要的隐藏列
            Dictionary<string, string> headers = new Dictionary<string, string> {
                { "invCode", "存货编码" }, { "invName", "存货名称" }, { "unitName", "单位" }, { "whName", "仓库" }, { "quantity", "数量" },
                { "taxPrice", "含税单价" }, { "taxRate", "税率" }, { "taxAmount", "含税金额" }, { "bIsZengPin", "赠品" },
                { "ref_fl_basis", "返利依据" }, { "ref_fl_value", "返利值" }, { "fl_total_mny", "返利金额" }, { "fl_adjust_mny", "调整金额" },
                { "fl_tax_mny", "含税返利金额" }, { "fl_tax_rate", "返利税率" }, { "fl_notax_mny", "无税返利金额" }, { "fl_exec_date", "计算日期" } };
            foreach (string name in headers.Keys)
                AddColumn(dgvLines, name, headers[name], typeof(SaleDeliveryLine1).GetProperty(name).PropertyType, true);
            foreach (PropertyInfo p in typeof(SaleDeliveryLine1).GetProperties())
                if (!headers.ContainsKey(p.Name) && p.Name != "bIsNew" && p.Name != "bIsDelete")
                    AddColumn(dgvLines, p.Name, null, p.PropertyType, false);
            this.dgvLines.Columns["fl_adjust_mny"].DefaultCellStyle.BackColor = Color.LightYellow;
            this.dgvLines.Columns["fl_tax_rate"].DefaultCellStyle.BackColor = Color.LightYellow;
            this.dgvLines.CellValueChanged += new DataGridViewCellEventHandler(this.dgvLines_CellValueChanged);
            this.dgvLines.DataError += new DataGridViewDataErrorEventHandler(this.dgvLines_DataError);

            this.splitContainer1.Panel1.Controls.Add(this.dgvMain);
            this.splitContainer1.Panel2.Controls.Add(this.dgvLines);
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1000, 600);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.flpButtons);
            this.Controls.Add(this.flpSearch);
            this.Name = "FormGetSaleDelivery";
            this.Text = "销货数据获取";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
