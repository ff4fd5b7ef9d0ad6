/*
 * Edits rebate detail rows in an editable grid and supplies the grid columns, save routine,
 * partner-class binding and styled controls that FormFanliBatchEdit reuses. Loading keeps the
 * queried list and binds a separate copy, so rows removed from the grid can be found by difference
 * and sent as deletions on save. Generate and incremental update run stored-procedure jobs in a
 * modal dialog and then reload.
 */
using CCWin.SkinClass;
using CCWin.SkinControl;
using ReadExcel.CSharp.BusinessApplications.Common;
using ReadExcel.CSharp.BusinessApplications.Fanli;
using ReadExcel.CSharp.BusinessObjects.Fanli;
using ReadExcel.CSharp.Fanli.LiteForm;
using ReadExcel.CSharp.utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ReadExcel.CSharp.Fanli
{
    /// <summary>
    /// 存货与客户返利明细：按存货、客户、客户类别查询，修改返利依据、返利值、日期与启用后保存，
    /// 按返利关系生成或增量更新明细。表格列与保存也供批量修改窗口使用。
    /// </summary>
    public class FormFanliDetailCfg : Form
    {
        private FanliDetailConfigApp app = new FanliDetailConfigApp();
        // 查询得到的明细；不在表格绑定列表中的（用Delete键删除的）保存时以删除提交
        private List<FanliDetailConfigData> loadedDatas;

        private FlowLayoutPanel flpFilter;
        private TextBox txtInvCode;
        private TextBox txtBP;
        private ComboBox cbBPGroup;
        private SkinButton sbtQuery;
        private SkinButton sbtSave;
        private SkinButton sbtGenerate;
        private SkinButton sbtUpgrade;
        private DataGridView dgvDetail;

        public FormFanliDetailCfg()
        {
            InitializeComponent();
            BindPartnerClass(cbBPGroup);
            LoadDatas();
        }

        private void LoadDatas()
        {
            // loadedDatas and the bound BindingList are two lists holding the same objects, so
            // deleting a grid row removes it only from the bound copy.
            loadedDatas = app.GetListsForSearch(txtInvCode.Text, txtBP.Text, cbBPGroup.SelectedValue as string).ToList();
            dgvDetail.DataSource = new BindingList<FanliDetailConfigData>(loadedDatas.ToList());
        }

        private void sbtQuery_Click(object sender, EventArgs e)
        {
            LoadDatas();
        }

        private void sbtSave_Click(object sender, EventArgs e)
        {
            // Except yields the loaded items that are no longer bound, compared by the type's
            // default equality; edited rows are still bound and are not flagged.
            var deletedDatas = loadedDatas.Except((BindingList<FanliDetailConfigData>)dgvDetail.DataSource).ToList();
            deletedDatas.ForEach(c => c.bIsDelete = true);
            if (SaveGrid(this, dgvDetail, deletedDatas))
                LoadDatas();
        }

        private void sbtGenerate_Click(object sender, EventArgs e)
        {
            // ShowDialog blocks until the job dialog closes, so the reload runs only afterwards.
            new FormExecuteStoreProcedure(Enum_StoreProcedureType.Get_Fanli_Detail_Datas).ShowDialog(this);
            LoadDatas();
        }

        private void sbtUpgrade_Click(object sender, EventArgs e)
        {
            new FormExecuteStoreProcedure(Enum_StoreProcedureType.Upgrade_Get_Fanli_Detail_Datas).ShowDialog(this);
            LoadDatas();
        }

        /// <summary>
        /// 客户类别下拉：'客户'的下级类别，首项为空（不过滤）
        /// </summary>
        internal static void BindPartnerClass(ComboBox cb)
        {
            DataTable dt = new FanliBasicConfigApp().GetAllPartnerClassData();
            // The blank row inserted at index 0 provides the no-filter choice.
            dt.Rows.InsertAt(dt.NewRow(), 0);
            cb.DisplayMember = "name";
            cb.ValueMember = "code";
            cb.DataSource = dt;
        }

        /// <summary>
        /// 明细表格的列：只有返利依据、返利值、日期、启用可编辑，隐藏列带上保存需要的属性
        /// </summary>
        internal static void AddDetailColumns(DataGridView dgv, bool readOnly)
        {
            var basis = new DataGridViewComboBoxColumn();
            basis.Items.AddRange(ConstStrings.LIST_OF_FANLI_BASIS);
            var active = new DataGridViewComboBoxColumn();
            active.Items.AddRange(ConstStrings.FLAG_YES, ConstStrings.FLAG_NO);
            // 属性名:表头；表头以*开头的列可编辑，表头为空的列隐藏
            string[] names = { "cInvCode:存货编码", "cInvName:存货名称", "cBPCode:客户编码", "cBPName:客户名称", "cBPGroupName:客户类别",
                "cFanliBasis:*返利依据", "cFanliValue:*返利值", "dActStartDate:*开始日期", "dActEndDate:*结束日期", "bIsActivated:*启用(Y/N)",
                "cBPGroupCode:", "cDocUUID:", "iDocVer:" };
            foreach (var name in names)
            {
                var pair = name.Split(':');
                // basis and active are single column instances, so each call adds one combo column
                // for the basis and one for the Y/N flag; every other name gets a text column.
                DataGridViewColumn col = pair[0] == "cFanliBasis" ? basis : pair[0] == "bIsActivated" ? (DataGridViewColumn)active : new DataGridViewTextBoxColumn();
                col.Name = col.DataPropertyName = pair[0];
                // Each name must be a public property of FanliDetailConfigData; otherwise
                // GetProperty returns null and reading PropertyType throws.
                col.ValueType = typeof(FanliDetailConfigData).GetProperty(pair[0]).PropertyType;
                col.HeaderText = pair[1].TrimStart('*');
                // For example "cFanliBasis:*返利依据" gives header 返利依据, visible and editable unless
                // readOnly is set, while "iDocVer:" gives an empty header and a hidden read-only
                // column.
                col.Visible = pair[1] != "";
                col.ReadOnly = readOnly || !pair[1].StartsWith("*");
                // Only an exact DateTime type gets the yyyy-MM-dd format; a nullable DateTime
                // column keeps the default format.
                if (col.ValueType == typeof(DateTime))
                    col.DefaultCellStyle.Format = "yyyy-MM-dd";
                dgv.Columns.Add(col);
            }
        }

        /// <summary>
        /// 保存表格中的明细（及删除的明细）；校验失败时按行提示，不写入任何数据
        /// </summary>
        internal static bool SaveGrid(IWin32Window owner, DataGridView dgv, List<FanliDetailConfigData> deletedDatas)
        {
            // EndEdit commits a cell that is still being edited so its value is read into the
            // objects.
            dgv.EndEdit();
            var datas = DataGridViewPublicMethods.DirectSetValuesToBusinessObject<FanliDetailConfigData>(dgv).ToList();
            // Deleted items are appended after the grid rows, carrying the bIsDelete flag set by
            // the caller.
            datas.AddRange(deletedDatas);
            List<KeyValuePair<string, string>> errorlists;
            if (new FanliDetailConfigApp().SaveDatas(datas, out errorlists))
            {
                MessageBox.Show(owner, "保存成功！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return true;
            }
            // Each error key is parsed as a zero-based row number and shown one-based, so key "0"
            // reads 第1行; a non-numeric key makes Convert.ToInt32 throw.
            MessageBox.Show(owner, string.Join("\r\n", errorlists.Select(c => string.Format("第{0}行：{1}", Convert.ToInt32(c.Key) + 1, c.Value))),
                "保存失败", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        internal static SkinButton NewButton(string text, EventHandler click)
        {
            var button = new SkinButton { Text = text, Size = new Size(90, 28), BackColor = Color.Transparent, BaseColor = Color.DodgerBlue, BorderColor = Color.RoyalBlue, ControlState = ControlState.Normal };
            button.Click += click;
            return button;
        }

        internal static SkinLabel NewLabel(string text)
        {
            return new SkinLabel { Text = text, AutoSize = true, BackColor = Color.Transparent, BorderColor = Color.White, Margin = new Padding(8, 9, 0, 0) };
        }

        /// <summary>
        /// Unlike the batch form, this grid allows editing and row deletion, and its columns are
        /// added with readOnly false.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtInvCode = new TextBox { Width = 110, Margin = new Padding(3, 5, 3, 3) };
            this.txtBP = new TextBox { Width = 110, Margin = new Padding(3, 5, 3, 3) };
            this.cbBPGroup = new ComboBox { Width = 130, DropDownStyle = ComboBoxStyle.DropDownList, Margin = new Padding(3, 5, 3, 3) };
            this.sbtQuery = NewButton("查询", this.sbtQuery_Click);
            this.sbtSave = NewButton("保存", this.sbtSave_Click);
            this.sbtGenerate = NewButton("生成", this.sbtGenerate_Click);
            this.sbtUpgrade = NewButton("增量更新", this.sbtUpgrade_Click);
            this.flpFilter = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(4) };
            this.flpFilter.Controls.AddRange(new Control[] { NewLabel("存货编码："), txtInvCode, NewLabel("客户："), txtBP, NewLabel("客户类别："), cbBPGroup, sbtQuery, sbtSave, sbtGenerate, sbtUpgrade });
            this.dgvDetail = new DataGridView { Dock = DockStyle.Fill, AutoGenerateColumns = false, AllowUserToAddRows = false, BackgroundColor = Color.White, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            AddDetailColumns(this.dgvDetail, false);
            this.ClientSize = new Size(1000, 560);
            this.Controls.Add(this.dgvDetail);
            this.Controls.Add(this.flpFilter);
            this.Text = "存货与客户返利明细";
        }
    }
}
