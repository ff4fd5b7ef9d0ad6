/*
 * Lets the user tick which customers take part in rebates, filtered by customer class and by code
 * or name text. The constructor runs BindPartnerClass on the class combo before the first
 * LoadDatas. LoadDatas binds the DataTable from GetBusinessPartnerLists, and the check-box column
 * edits its bJoin column. Save passes that same table to SaveBusinessPartnerConfig and reloads it
 * when the save succeeds.
 */
using CCWin.SkinControl;
using ReadExcel.CSharp.BusinessApplications.Fanli;
using ReadExcel.CSharp.Fanli;
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace ReadExcel.CSharp.BasicSettings
{
    /// <summary>
    /// 返利参与客户配置：'客户'下级类别中的客户，勾选参与的客户；生成返利明细时只用参与的客户
    /// </summary>
    public class FormFanliBusinessPartnerConfig : Form
    {
        private FanliDetailConfigApp app = new FanliDetailConfigApp();

        private FlowLayoutPanel flpFilter;
        private ComboBox cbBPGroup;
        private TextBox txtBPName;
        private SkinButton sbtQuery;
        private SkinButton sbtSave;
        private DataGridView dgvPartner;

        public FormFanliBusinessPartnerConfig()
        {
            InitializeComponent();
            FormFanliDetailCfg.BindPartnerClass(cbBPGroup);
            LoadDatas();
        }

        private void LoadDatas()
        {
            // SelectedValue as string gives null when nothing or a non-string is selected, and
            // GetBusinessPartnerLists treats a blank value as no class filter.
            dgvPartner.DataSource = app.GetBusinessPartnerLists(cbBPGroup.SelectedValue as string, txtBPName.Text);
        }

        private void sbtQuery_Click(object sender, EventArgs e)
        {
            LoadDatas();
        }

        private void sbtSave_Click(object sender, EventArgs e)
        {
            // Commits a check box still in edit mode into its cell before the row edit is ended.
            dgvPartner.EndEdit();
            // 提交当前行的编辑，DataTable才拿到最后一次勾选
            BindingContext[dgvPartner.DataSource].EndCurrentEdit();
            // The cast holds because LoadDatas only ever binds the DataTable returned by
            // GetBusinessPartnerLists.
            if (app.SaveBusinessPartnerConfig((DataTable)dgvPartner.DataSource))
            {
                MessageBox.Show(this, "保存成功！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Reloads so each tick reflects the bIsActivated value that was stored.
                LoadDatas();
            }
            else
                MessageBox.Show(this, "没有可保存的客户或执行保存失败！", "保存失败", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void InitializeComponent()
        {
            this.cbBPGroup = new ComboBox { Width = 130, DropDownStyle = ComboBoxStyle.DropDownList, Margin = new Padding(3, 5, 3, 3) };
            this.txtBPName = new TextBox { Width = 130, Margin = new Padding(3, 5, 3, 3) };
            this.sbtQuery = FormFanliDetailCfg.NewButton("查询", this.sbtQuery_Click);
            this.sbtSave = FormFanliDetailCfg.NewButton("保存", this.sbtSave_Click);
            this.flpFilter = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(4) };
            this.flpFilter.Controls.AddRange(new Control[] { FormFanliDetailCfg.NewLabel("客户类别："), cbBPGroup, FormFanliDetailCfg.NewLabel("客户："), txtBPName, sbtQuery, sbtSave });
            this.dgvPartner = new DataGridView { Dock = DockStyle.Fill, AutoGenerateColumns = false, AllowUserToAddRows = false, AllowUserToDeleteRows = false, BackgroundColor = Color.White, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            this.dgvPartner.Columns.Add(new DataGridViewCheckBoxColumn { Name = "bJoin", DataPropertyName = "bJoin", HeaderText = "参与" });
            this.dgvPartner.Columns.Add(new DataGridViewTextBoxColumn { Name = "cBPCode", DataPropertyName = "cBPCode", HeaderText = "客户编码", ReadOnly = true });
            this.dgvPartner.Columns.Add(new DataGridViewTextBoxColumn { Name = "cBPName", DataPropertyName = "cBPName", HeaderText = "客户名称", ReadOnly = true });
            this.dgvPartner.Columns.Add(new DataGridViewTextBoxColumn { Name = "cBPGroupName", DataPropertyName = "cBPGroupName", HeaderText = "客户类别", ReadOnly = true });
            this.ClientSize = new Size(720, 520);
            this.Controls.Add(this.dgvPartner);
            this.Controls.Add(this.flpFilter);
            this.Text = "返利参与客户配置";
        }
    }
}
