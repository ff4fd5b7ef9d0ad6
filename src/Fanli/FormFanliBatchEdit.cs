/*
 * Lets the user filter rebate details, select rows in a read-only grid and stamp the same values
 * onto all of them, then save through the shared SaveGrid of FormFanliDetailCfg. Apply only
 * changes bound cells in memory, so nothing is stored until Save, and a successful save reloads
 * the grid from the filters.
 */
using CCWin.SkinControl;
using ReadExcel.CSharp.BusinessApplications.Common;
using ReadExcel.CSharp.BusinessApplications.Fanli;
using ReadExcel.CSharp.BusinessObjects.Fanli;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ReadExcel.CSharp.Fanli
{
    /// <summary>
    /// 批量修改客户返利明细：按存货、客户、客户类别查询，在表格中选中要改的行，
    /// 填写要改的项（留空或不勾选的项不改）后应用到选中行，再保存。
    /// </summary>
    public class FormFanliBatchEdit : Form
    {
        private FanliDetailConfigApp app = new FanliDetailConfigApp();

        private FlowLayoutPanel flpFilter;
        private TextBox txtInvCode;
        private TextBox txtBP;
        private ComboBox cbBPGroup;
        private SkinButton sbtQuery;
        private FlowLayoutPanel flpEdit;
        private ComboBox cbBasis;
        private TextBox txtValue;
        private DateTimePicker dpStartDate;
        private DateTimePicker dpEndDate;
        private ComboBox cbActive;
        private SkinButton sbtApply;
        private SkinButton sbtSave;
        private DataGridView dgvDetail;

        public FormFanliBatchEdit()
        {
            InitializeComponent();
            FormFanliDetailCfg.BindPartnerClass(cbBPGroup);
            // The blank first item lets 返利依据 stay unchanged, since Apply writes the basis only
            // when the combo text is non-empty.
            cbBasis.Items.Add(string.Empty);
            cbBasis.Items.AddRange(ConstStrings.LIST_OF_FANLI_BASIS);
            cbActive.Items.AddRange(new object[] { string.Empty, "是", "否" });
            LoadDatas();
        }

        private void LoadDatas()
        {
            // Each load binds a fresh list, discarding applied but unsaved changes; SelectedValue
            // as string turns any non-string value into null.
            dgvDetail.DataSource = new BindingList<FanliDetailConfigData>(app.GetListsForSearch(txtInvCode.Text, txtBP.Text, cbBPGroup.SelectedValue as string));
        }

        private void sbtQuery_Click(object sender, EventArgs e)
        {
            LoadDatas();
        }

        /// <summary>
        /// 把填写的项写入所有选中行；返利值不是数字时不改任何行
        /// </summary>
        private void sbtApply_Click(object sender, EventArgs e)
        {
            decimal value = 0;
            bool setValue = txtValue.Text.Trim().Length > 0;
            // Parsing before the loop means a bad value aborts the whole apply with no row
            // touched, while an empty box just skips the value.
            if (setValue && !decimal.TryParse(txtValue.Text.Trim(), out value))
            {
                MessageBox.Show(this, "返利值必须是数字！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            foreach (DataGridViewRow row in dgvDetail.SelectedRows)
            {
                if (cbBasis.Text.Length > 0)
                    row.Cells["cFanliBasis"].Value = cbBasis.Text;
                if (setValue)
                    row.Cells["cFanliValue"].Value = value;
                // A date is written only when its picker's checkbox is ticked, and only the date
                // part is kept.
                if (dpStartDate.Checked)
                    row.Cells["dActStartDate"].Value = dpStartDate.Value.Date;
                if (dpEndDate.Checked)
                    row.Cells["dActEndDate"].Value = dpEndDate.Value.Date;
                // Index 0 is the blank item and means no change; index 1 (是) stores FLAG_YES and
                // index 2 (否) stores FLAG_NO.
                if (cbActive.SelectedIndex > 0)
                    row.Cells["bIsActivated"].Value = cbActive.SelectedIndex == 1 ? ConstStrings.FLAG_YES : ConstStrings.FLAG_NO;
            }
            dgvDetail.Refresh();
        }

        private void sbtSave_Click(object sender, EventArgs e)
        {
            // The grid cannot delete rows, so the deleted list is empty; on failure the grid keeps
            // the applied values for correction.
            if (FormFanliDetailCfg.SaveGrid(this, dgvDetail, new List<FanliDetailConfigData>()))
                LoadDatas();
        }

        /// <summary>
        /// The Fill grid is added before the two Top panels so it takes only the space they leave;
        /// being ReadOnly, its rows change only through Apply.
        /// </summary>
        private void InitializeComponent()
        {
            var margin = new Padding(3, 5, 3, 3);
            this.txtInvCode = new TextBox { Width = 110, Margin = margin };
            this.txtBP = new TextBox { Width = 110, Margin = margin };
            this.cbBPGroup = new ComboBox { Width = 130, DropDownStyle = ComboBoxStyle.DropDownList, Margin = margin };
            this.sbtQuery = FormFanliDetailCfg.NewButton("查询", this.sbtQuery_Click);
            this.flpFilter = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(4) };
            this.flpFilter.Controls.AddRange(new Control[] { FormFanliDetailCfg.NewLabel("存货编码："), txtInvCode, FormFanliDetailCfg.NewLabel("客户："), txtBP, FormFanliDetailCfg.NewLabel("客户类别："), cbBPGroup, sbtQuery });
            this.cbBasis = new ComboBox { Width = 90, DropDownStyle = ComboBoxStyle.DropDownList, Margin = margin };
            this.txtValue = new TextBox { Width = 80, Margin = margin };
            this.dpStartDate = new DateTimePicker { Width = 130, Format = DateTimePickerFormat.Short, ShowCheckBox = true, Checked = false, Margin = margin };
            this.dpEndDate = new DateTimePicker { Width = 130, Format = DateTimePickerFormat.Short, ShowCheckBox = true, Checked = false, Margin = margin };
            this.cbActive = new ComboBox { Width = 60, DropDownStyle = ComboBoxStyle.DropDownList, Margin = margin };
            this.sbtApply = FormFanliDetailCfg.NewButton("应用到选中行", this.sbtApply_Click);
            this.sbtSave = FormFanliDetailCfg.NewButton("保存", this.sbtSave_Click);
            this.flpEdit = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(4) };
            this.flpEdit.Controls.AddRange(new Control[] { FormFanliDetailCfg.NewLabel("返利依据："), cbBasis, FormFanliDetailCfg.NewLabel("返利值："), txtValue, FormFanliDetailCfg.NewLabel("开始日期："), dpStartDate, FormFanliDetailCfg.NewLabel("结束日期："), dpEndDate, FormFanliDetailCfg.NewLabel("启用："), cbActive, sbtApply, sbtSave });
            this.dgvDetail = new DataGridView { Dock = DockStyle.Fill, AutoGenerateColumns = false, AllowUserToAddRows = false, AllowUserToDeleteRows = false, ReadOnly = true, SelectionMode = DataGridViewSelectionMode.FullRowSelect, BackgroundColor = Color.White, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            FormFanliDetailCfg.AddDetailColumns(this.dgvDetail, true);
            this.ClientSize = new Size(1120, 560);
            this.Controls.Add(this.dgvDetail);
            this.Controls.Add(this.flpEdit);
            this.Controls.Add(this.flpFilter);
            this.Text = "批量修改客户返利明细";
        }
    }
}
