/*
 * Edits the rebate rules that link inventory items to customer classes, with an item list on the
 * left and an unbound rule grid on the right. Load reads the customer classes and fills the pop-up
 * choice lists before the first search. AddRow writes each FanliBasicConfigData into a row through
 * reflection, and DataGridViewPublicMethods reads the rows back on save. Hidden columns for every
 * other property carry the keys and flags through that round trip. New rows are marked by bIsNew
 * and deletions by bIsDelete, and FanliBasicConfigApp.SaveDatas validates and writes both.
 */
using CCWin.SkinControl;
using ReadExcel.CSharp.BusinessApplications.Common;
using ReadExcel.CSharp.BusinessApplications.Fanli;
using ReadExcel.CSharp.BusinessObjects.Fanli;
using ReadExcel.CSharp.utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ReadExcel.CSharp.Fanli
{
    /// <summary>
    /// 存货与客户类别关系：按存货维护各客户类别的返利规则（sm_fanli_basiccfg）
    /// </summary>
    public class FormFanliBasicCfg : Form
    {
        private FanliBasicConfigApp app = new FanliBasicConfigApp();
        /// <summary>
        /// Customer classes with name and code columns. It stays null until Load, which is why the
        /// value-changed handler checks it.
        /// </summary>
        private DataTable partnerClasses;
        /// <summary>
        /// Pop-up choices keyed by grid column name; only these columns open the menu when clicked.
        /// </summary>
        private Dictionary<string, object[]> choices = new Dictionary<string, object[]>();

        private FlowLayoutPanel flowLayoutPanel1;
        private Label lblInvCode;
        private TextBox txtInvCode;
        private SkinButton sbtSearch;
        private SkinButton sbtAdd;
        private SkinButton sbtDelete;
        private SkinButton sbtSave;
        private DataGridView dgvInventory;
        private DataGridView dgvBasicCfg;
        private ContextMenuStrip cmsChoices;

        public FormFanliBasicCfg()
        {
            InitializeComponent();
        }

        private void FormFanliBasicCfg_Load(object sender, EventArgs e)
        {
            partnerClasses = app.GetAllPartnerClassData();
            // Class names become the choices, and the matching code is looked up again by name
            // when one is picked.
            choices["cBPGroupName"] = partnerClasses.Rows.Cast<DataRow>().Select(c => c["name"]).ToArray();
            choices["cFanliBasis"] = ConstStrings.LIST_OF_FANLI_BASIS;
            choices["bIsActivated"] = new object[] { ConstStrings.FLAG_YES, ConstStrings.FLAG_NO };
            // Runs the first search with whatever the text box holds, normally empty.
            sbtSearch_Click(sender, e);
        }

        /// <summary>
        /// 按存货编码查询：左侧列出编码以此开头的存货，右侧列出编码包含此文本的全部规则
        /// </summary>
        private void sbtSearch_Click(object sender, EventArgs e)
        {
            var code = txtInvCode.Text.Trim();
            dgvInventory.DataSource = app.GetInventoryListsByItemCode(code);
            ShowDatas(app.GetListsByItemCodeForList(code, true));
        }

        /// <summary>
        /// 选中一个存货，只列出它的规则
        /// </summary>
        private void dgvInventory_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // e.RowIndex is -1 for the header row, which is ignored.
            if (e.RowIndex < 0) return;
            // Replaces every rule shown, including unsaved edits, with the clicked item's rules.
            ShowDatas(app.GetListsByItemCodeForList(dgvInventory.Rows[e.RowIndex].Cells["cInvCode"].Value.ToString(), false));
        }

        /// <summary>
        /// 新增：按编码或名称找到T+存货，为它加一行规则（启用、无返利、日期取默认范围）
        /// </summary>
        private void sbtAdd_Click(object sender, EventArgs e)
        {
            var text = txtInvCode.Text.Trim();
            if (string.IsNullOrEmpty(text))
            {
                MessageBox.Show(this, "请先输入存货编码或名称！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The result of the false lookup is kept only when it finds exactly one item;
            // otherwise the true lookup is used. Its row count then decides between adding
            // directly, asking the user to pick, or reporting the item as not found.
            var dt = app.GetTplusInventoryListsByItemCode(text, false);
            if (dt.Rows.Count != 1)
                dt = app.GetTplusInventoryListsByItemCode(text, true);
            if (dt.Rows.Count == 0)
            {
                MessageBox.Show(this, "未找到存货：" + text, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            var inv = dt.Rows.Count == 1 ? dt.Rows[0] : PickInventory(dt);
            if (inv == null) return;
            var user = TPlusAccountSession.GetTPAccountSession().Name;
            // The new row has no class yet, so saving it unchanged fails CheckRule. The current
            // cell moves to the class column so the user picks one.
            AddRow(new FanliBasicConfigData
            {
                bIsNew = true,
                cDocUUID = Guid.NewGuid().ToString(),
                cInvCode = inv["cInvCode"].ToString(),
                cInvName = inv["cInvName"].ToString(),
                bIsActivated = ConstStrings.FLAG_YES,
                cFanliBasis = ConstStrings.BASIS_VALUE_NOFANLI,
                dActStartDate = Convert.ToDateTime(ConstStrings.MIN_DATE),
                dActEndDate = Convert.ToDateTime(ConstStrings.MAX_DATE),
                cCreate = user,
                cUpdate = user,
                dCreate = DateTime.Now,
                dUpdate = DateTime.Now
            });
            NumberRows();
            // The last row is the new one, because AddRow appends.
            dgvBasicCfg.CurrentCell = dgvBasicCfg.Rows[dgvBasicCfg.Rows.Count - 1].Cells["cBPGroupName"];
        }

        /// <summary>
        /// 多个存货符合时由用户选择一个
        /// </summary>
        private DataRow PickInventory(DataTable dt)
        {
            // Builds a temporary modal picker. Double-clicking a row or pressing OK closes it with
            // OK, and the current row is returned; cancelling, or having no current row, returns
            // null.
            var grid = new DataGridView { Dock = DockStyle.Fill, AutoGenerateColumns = false, ReadOnly = true, AllowUserToAddRows = false, MultiSelect = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect };
            string[] names = { "cInvCode", "cInvName", "cInvClsCode", "cInvClsName" }, headers = { "存货编码", "存货名称", "分类编码", "分类名称" };
            for (int i = 0; i < names.Length; i++)
                grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = names[i], HeaderText = headers[i] });
            grid.DataSource = dt;
            var ok = new SkinButton { Text = "确定", Dock = DockStyle.Bottom, Height = 28, BaseColor = Color.DodgerBlue, DialogResult = DialogResult.OK };
            using (var frm = new Form { Text = "选择存货", Size = new Size(520, 360), StartPosition = FormStartPosition.CenterParent, AcceptButton = ok })
            {
                frm.Controls.Add(grid);
                frm.Controls.Add(ok);
                grid.CellDoubleClick += (s, a) => frm.DialogResult = DialogResult.OK;
                if (frm.ShowDialog(this) != DialogResult.OK || grid.CurrentRow == null) return null;
                // DataBoundItem is a DataRowView because the grid is bound to a DataTable.
                return ((DataRowView)grid.CurrentRow.DataBoundItem).Row;
            }
        }

        /// <summary>
        /// 删除：未保存的新行直接移除，已保存的行标记删除（置灰），保存时删除
        /// </summary>
        private void sbtDelete_Click(object sender, EventArgs e)
        {
            // Selection is by cell, so rows are collected from the selected cells and
            // de-duplicated.
            var rows = dgvBasicCfg.SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningRow).Distinct().ToList();
            foreach (var row in rows)
            {
                // A removed new row never reaches the database. A saved row stays, locked and
                // greyed, until Save sends its delete.
                if ((bool)row.Cells["bIsNew"].Value)
                {
                    dgvBasicCfg.Rows.Remove(row);
                    continue;
                }
                row.Cells["bIsDelete"].Value = true;
                row.ReadOnly = true;
                row.DefaultCellStyle.BackColor = Color.LightGray;
            }
            // Renumbers the rows because removals shift their indexes.
            NumberRows();
        }

        /// <summary>
        /// 保存：表格读回为对象后校验并保存，有错误时按行号提示且不写入；成功后重新读取这些存货的规则
        /// </summary>
        private void sbtSave_Click(object sender, EventArgs e)
        {
            // EndEdit returns false when the pending value cannot be committed, such as text that
            // does not convert in the value column; nothing is saved then.
            if (!dgvBasicCfg.EndEdit()) return;
            var datas = DataGridViewPublicMethods.DirectSetValuesToBusinessObject<FanliBasicConfigData>(dgvBasicCfg).ToList();
            // An empty grid does nothing and shows no message.
            if (datas.Count == 0) return;
            var user = TPlusAccountSession.GetTPAccountSession().Name;
            foreach (var data in datas)
            {
                data.cUpdate = user;
                data.dUpdate = DateTime.Now;
            }
            List<KeyValuePair<string, string>> errorlists;
            if (!app.SaveDatas(datas, out errorlists))
            {
                // Keys are zero-based row indexes, so key "2" is shown as 第3行.
                MessageBox.Show(this, string.Join("\r\n", errorlists.Select(c => "第" + (int.Parse(c.Key) + 1) + "行：" + c.Value)), "保存失败", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            MessageBox.Show(this, "保存成功！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            dgvInventory.DataSource = app.GetInventoryListsByItemCode(txtInvCode.Text.Trim());
            // Reloads the rules of each distinct item among the saved rows, so deleted rows
            // disappear and versions and update stamps come from the database.
            ShowDatas(datas.Select(c => c.cInvCode).Distinct().SelectMany(c => app.GetListsByItemCodeForList(c, false)).ToList());
        }

        /// <summary>
        /// 单击客户类别、返利依据、是否启用单元格时弹出可选值（Mono 下的下拉列单元格首次编辑会清空原值，故不用）
        /// </summary>
        private void dgvBasicCfg_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Ignores headers, locked deleted rows and columns without a choice list. The choice
            // columns are read-only, so this menu is their only editor.
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || dgvBasicCfg.Rows[e.RowIndex].ReadOnly || !choices.ContainsKey(dgvBasicCfg.Columns[e.ColumnIndex].Name)) return;
            var cell = dgvBasicCfg.Rows[e.RowIndex].Cells[e.ColumnIndex];
            cmsChoices.Items.Clear();
            foreach (var item in choices[cell.OwningColumn.Name])
                cmsChoices.Items.Add(item.ToString(), null, (s, a) => cell.Value = ((ToolStripItem)s).Text);
            var rect = dgvBasicCfg.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
            // Opens the menu at the bottom-left corner of the clicked cell.
            cmsChoices.Show(dgvBasicCfg, rect.Left, rect.Bottom);
        }

        /// <summary>
        /// 按名称选择客户类别时同时记下类别编码
        /// </summary>
        private void dgvBasicCfg_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || dgvBasicCfg.Columns[e.ColumnIndex].Name != "cBPGroupName" || partnerClasses == null) return;
            var row = dgvBasicCfg.Rows[e.RowIndex];
            foreach (DataRow c in partnerClasses.Rows)
            {
                // object.Equals compares the stored name with the cell value. If two classes share
                // a name, the code of the last one wins.
                if (Equals(c["name"], row.Cells[e.ColumnIndex].Value))
                    row.Cells["cBPGroupCode"].Value = c["code"];
            }
        }

        private void dgvBasicCfg_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Shown instead of the grid's default error dialog, for example when typed text cannot
            // convert to the column's ValueType.
            MessageBox.Show(this, "第" + (e.RowIndex + 1) + "行【" + dgvBasicCfg.Columns[e.ColumnIndex].HeaderText + "】的值无效，请重新输入！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void ShowDatas(IList<FanliBasicConfigData> datas)
        {
            // Clears the grid, discarding any unsaved edits, then appends each object and
            // renumbers.
            dgvBasicCfg.Rows.Clear();
            foreach (var data in datas)
                AddRow(data);
            NumberRows();
        }

        /// <summary>
        /// 按列绑定的属性名把对象的值放入新行（列类型与属性类型一致）
        /// </summary>
        private void AddRow(FanliBasicConfigData data)
        {
            var row = dgvBasicCfg.Rows[dgvBasicCfg.Rows.Add()];
            foreach (DataGridViewColumn col in dgvBasicCfg.Columns)
                row.Cells[col.Index].Value = typeof(FanliBasicConfigData).GetProperty(col.DataPropertyName).GetValue(data, null);
        }

        private void NumberRows()
        {
            foreach (DataGridViewRow row in dgvBasicCfg.Rows)
                row.HeaderCell.Value = (row.Index + 1).ToString();
        }

        private DataGridViewColumn AddColumn(DataGridViewColumn col, string name, string header, bool readOnly = false)
        {
            // Name and DataPropertyName are both the property name, which AddRow and the handlers
            // rely on. ValueType is set to the property's type so the grid converts edited text
            // into a decimal or a date.
            col.Name = col.DataPropertyName = name;
            col.HeaderText = header;
            col.ReadOnly = readOnly;
            col.ValueType = typeof(FanliBasicConfigData).GetProperty(name).PropertyType;
            dgvBasicCfg.Columns.Add(col);
            return col;
        }

        /// <summary>
        /// Builds the controls. The rule grid gets its visible columns first and then a hidden
        /// column for every remaining property of FanliBasicConfigData, so AddRow finds a column
        /// for each property. Columns marked ▼ are read-only and are changed through the pop-up
        /// menu.
        /// </summary>
        private void InitializeComponent()
        {
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.lblInvCode = new Label();
            this.txtInvCode = new TextBox();
            this.sbtSearch = new SkinButton();
            this.sbtAdd = new SkinButton();
            this.sbtDelete = new SkinButton();
            this.sbtSave = new SkinButton();
            this.dgvInventory = new DataGridView();
            this.dgvBasicCfg = new DataGridView();
            this.cmsChoices = new ContextMenuStrip();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            this.flowLayoutPanel1.Controls.Add(this.lblInvCode);
            this.flowLayoutPanel1.Controls.Add(this.txtInvCode);
            this.flowLayoutPanel1.Dock = DockStyle.Top;
            this.flowLayoutPanel1.Size = new Size(900, 36);
            this.lblInvCode.Size = new Size(70, 30);
            this.lblInvCode.Text = "存货编码：";
            this.lblInvCode.TextAlign = ContentAlignment.MiddleLeft;
            this.txtInvCode.Margin = new Padding(3, 6, 3, 3);
            this.txtInvCode.Size = new Size(160, 21);
            var buttons = new[] { sbtSearch, sbtAdd, sbtDelete, sbtSave };
            var texts = new[] { "查询", "新增", "删除", "保存" };
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].BaseColor = Color.DodgerBlue;
                buttons[i].Size = new Size(80, 28);
                buttons[i].Text = texts[i];
                this.flowLayoutPanel1.Controls.Add(buttons[i]);
            }
            this.sbtSearch.Click += new EventHandler(this.sbtSearch_Click);
            this.sbtAdd.Click += new EventHandler(this.sbtAdd_Click);
            this.sbtDelete.Click += new EventHandler(this.sbtDelete_Click);
            this.sbtSave.Click += new EventHandler(this.sbtSave_Click);
            this.dgvInventory.AllowUserToAddRows = false;
            this.dgvInventory.AutoGenerateColumns = false;
            this.dgvInventory.Columns.Add(new DataGridViewTextBoxColumn { Name = "cInvCode", DataPropertyName = "cInvCode", HeaderText = "存货编码" });
            this.dgvInventory.Columns.Add(new DataGridViewTextBoxColumn { Name = "cInvName", DataPropertyName = "cInvName", HeaderText = "存货名称" });
            this.dgvInventory.Dock = DockStyle.Left;
            this.dgvInventory.ReadOnly = true;
            this.dgvInventory.RowHeadersVisible = false;
            this.dgvInventory.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvInventory.Size = new Size(250, 464);
            this.dgvInventory.CellClick += new DataGridViewCellEventHandler(this.dgvInventory_CellClick);
            this.dgvBasicCfg.AllowUserToAddRows = false;
            this.dgvBasicCfg.Dock = DockStyle.Fill;
            this.dgvBasicCfg.RowHeadersWidth = 50;
            this.dgvBasicCfg.DefaultCellStyle.DataSourceNullValue = null;
            AddColumn(new DataGridViewTextBoxColumn(), "cInvCode", "存货编码", true);
            AddColumn(new DataGridViewTextBoxColumn(), "cInvName", "存货名称", true);
            AddColumn(new DataGridViewTextBoxColumn(), "cBPGroupName", "客户类别▼", true).Width = 120;
            AddColumn(new DataGridViewTextBoxColumn(), "cBPGroupCode", "类别编码", true);
            AddColumn(new DataGridViewTextBoxColumn(), "cFanliBasis", "返利依据▼", true);
            AddColumn(new DataGridViewTextBoxColumn(), "cFanliValue", "返利值");
            AddColumn(new DataGridViewTextBoxColumn(), "dActStartDate", "开始日期").DefaultCellStyle.Format = "yyyy-MM-dd";
            AddColumn(new DataGridViewTextBoxColumn(), "dActEndDate", "结束日期").DefaultCellStyle.Format = "yyyy-MM-dd";
            AddColumn(new DataGridViewTextBoxColumn(), "bIsActivated", "是否启用▼", true);
            AddColumn(new DataGridViewTextBoxColumn(), "cUpdate", "修改人", true);
            AddColumn(new DataGridViewTextBoxColumn(), "dUpdate", "修改时间", true).DefaultCellStyle.Format = "yyyy-MM-dd HH:mm";
            foreach (var p in typeof(FanliBasicConfigData).GetProperties())
            {
                if (!this.dgvBasicCfg.Columns.Contains(p.Name))
                    AddColumn(new DataGridViewTextBoxColumn(), p.Name, p.Name).Visible = false;
            }
            this.dgvBasicCfg.CellClick += new DataGridViewCellEventHandler(this.dgvBasicCfg_CellClick);
            this.dgvBasicCfg.CellValueChanged += new DataGridViewCellEventHandler(this.dgvBasicCfg_CellValueChanged);
            this.dgvBasicCfg.DataError += new DataGridViewDataErrorEventHandler(this.dgvBasicCfg_DataError);
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1000, 500);
            this.Controls.Add(this.dgvBasicCfg);
            this.Controls.Add(this.dgvInventory);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Text = "存货与客户类别关系";
            this.Load += new EventHandler(this.FormFanliBasicCfg_Load);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
