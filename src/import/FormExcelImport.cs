/*
 * Previews the first sheet of a chosen .xls file in a grid. On import, each grid row becomes a new
 * FanliBasicConfigData, with cells read by column caption. Format and CheckData errors are
 * collected, keyed by the row's index. Only when no row has an error is the whole list passed to
 * FanliBasicConfigApp.SaveDatas. Any errors, from validation or from the save, are shown together
 * in one message with Excel row numbers.
 */
using CCWin.SkinControl;
using ReadExcel.CSharp.BusinessApplications.Common;
using ReadExcel.CSharp.BusinessApplications.Fanli;
using ReadExcel.CSharp.BusinessObjects.Fanli;
using ReadExcel.CSharp.helper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ReadExcel.CSharp.import
{
    /// <summary>
    /// 导入模板：按模板（标题行、列标题行、数据行）读取返利规则，全部通过校验才保存到 sm_fanli_basiccfg
    /// </summary>
    public class FormExcelImport : Form
    {
        private FlowLayoutPanel flowLayoutPanel1;
        private SkinButton btnOpen;
        private SkinButton btnImport;
        private SkinLabel lblFile;
        private DataGridView dgvPreview;

        public FormExcelImport()
        {
            InitializeComponent();
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            // Only .xls files are offered. Cancelling the dialog leaves the current preview and
            // file label unchanged.
            using (OpenFileDialog dialog = new OpenFileDialog() { Filter = "Excel文件|*.xls" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    LoadFile(dialog.FileName);
            }
        }

        /// <summary>
        /// The returned table is bound directly, so btnImport_Click later reads the same table back
        /// through DataSource.
        /// </summary>
        private void LoadFile(string path)
        {
            // 模板第二行为列标题，数据从第三行开始
            dgvPreview.DataSource = new NPOIHelper(path).ReadWorkSheetToDataTable(0, 2);
            dgvPreview.AutoResizeColumns();
            lblFile.Text = path;
        }

        /// <summary>
        /// A missing column yields empty text, and so does a null or DBNull cell, because
        /// Convert.ToString returns empty for both. Optional columns can therefore be absent and
        /// leave defaults. Surrounding spaces are dropped.
        /// </summary>
        private static string Cell(DataRow row, string caption)
        {
            return row.Table.Columns.Contains(caption) ? Convert.ToString(row[caption]).Trim() : string.Empty;
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            // The cast yields null when no file has been loaded or after a successful import has
            // cleared the grid.
            DataTable dt = dgvPreview.DataSource as DataTable;
            if (dt == null || dt.Rows.Count == 0)
            {
                MessageBox.Show(this, "请先选择有数据的模板文件！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            string user = TPlusAccountSession.GetTPAccountSession().Name;
            List<FanliBasicConfigData> datas = new List<FanliBasicConfigData>();
            List<KeyValuePair<string, string>> errorlists = new List<KeyValuePair<string, string>>();
            foreach (DataRow row in dt.Rows)
            {
                // Each row starts as a new record with a fresh GUID, version 0, and the session
                // user and current time as both creator and updater.
                FanliBasicConfigData data = new FanliBasicConfigData() { bIsNew = true, cDocUUID = Guid.NewGuid().ToString(), cCreate = user, cUpdate = user, dCreate = DateTime.Now, dUpdate = DateTime.Now, iDocVer = 0 };
                data.cInvCode = Cell(row, "存货编码");
                data.cInvName = Cell(row, "存货名称");
                data.cBPGroupCode = Cell(row, "客户类别编码");
                data.cBPGroupName = Cell(row, "客户类别名称");
                data.cFanliBasis = Cell(row, "返利依据");
                // 空单元格保留默认值（启用、2000-01-01 至 9999-12-31）
                if (Cell(row, "是否启用") != string.Empty)
                    data.bIsActivated = Cell(row, "是否启用");
                // The three conversions share one try block. A bad 返利值 therefore skips both date
                // conversions and gives the row a single format message. The row is still checked
                // and added below.
                try
                {
                    if (Cell(row, "返利值") != string.Empty)
                        data.cFanliValue = Convert.ToDecimal(Cell(row, "返利值"));
                    if (Cell(row, "开始日期") != string.Empty)
                        data.dActStartDate = Convert.ToDateTime(Cell(row, "开始日期"));
                    if (Cell(row, "结束日期") != string.Empty)
                        data.dActEndDate = Convert.ToDateTime(Cell(row, "结束日期"));
                }
                catch (FormatException)
                {
                    // datas.Count is read before this row is added, so it equals the row's
                    // zero-based index in the table.
                    errorlists.Add(new KeyValuePair<string, string>(datas.Count.ToString(), "返利值或日期格式不正确！"));
                }
                string msg;
                // CheckData still runs after a format error, so one row can report several
                // messages under the same index.
                if (!data.CheckData(out msg))
                    errorlists.Add(new KeyValuePair<string, string>(datas.Count.ToString(), msg));
                // String inequality is exact and case-sensitive. Any value other than the two flag
                // constants adds an error, including lowercase forms.
                if (data.bIsActivated != ConstStrings.FLAG_YES && data.bIsActivated != ConstStrings.FLAG_NO)
                    errorlists.Add(new KeyValuePair<string, string>(datas.Count.ToString(), "是否启用必须是Y或N！"));
                // Rows with errors are still added, which keeps datas.Count equal to the next
                // row's index.
                datas.Add(data);
            }
            // 所有行都通过校验才保存，否则一行也不写入
            if (errorlists.Count == 0 && new FanliBasicConfigApp().SaveDatas(datas, out errorlists))
            {
                MessageBox.Show(this, string.Format("成功导入{0}条返利规则！", datas.Count), "提示");
                // Clearing the preview makes a second click hit the empty-table prompt instead of
                // submitting the same rows again.
                dgvPreview.DataSource = null;
                return;
            }
            // 行号为Excel中的行号：标题行、列标题行之后为第3行
            MessageBox.Show(this, string.Join("\r\n", errorlists.Select(c => string.Format("第{0}行：{1}", int.Parse(c.Key) + 3, c.Value))),
                "导入失败，未写入任何数据", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void InitializeComponent()
        {
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.btnOpen = ReadExcel.CSharp.Fanli.FormFanliDetailCfg.NewButton("选择文件", this.btnOpen_Click);
            this.btnImport = ReadExcel.CSharp.Fanli.FormFanliDetailCfg.NewButton("导入", this.btnImport_Click);
            this.lblFile = new SkinLabel() { AutoSize = true, BackColor = Color.Transparent, Padding = new Padding(8, 9, 0, 0), Text = "请选择返利规则导入模板（.xls）" };
            this.dgvPreview = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dgvPreview)).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            this.flowLayoutPanel1.Controls.AddRange(new Control[] { this.btnOpen, this.btnImport, this.lblFile });
            this.flowLayoutPanel1.Dock = DockStyle.Top;
            this.flowLayoutPanel1.Size = new Size(900, 36);
            this.dgvPreview.AllowUserToAddRows = false;
            this.dgvPreview.AllowUserToDeleteRows = false;
            this.dgvPreview.ReadOnly = true;
            this.dgvPreview.Dock = DockStyle.Fill;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(900, 500);
            this.Controls.Add(this.dgvPreview);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "FormExcelImport";
            this.Text = "导入模板";
            ((System.ComponentModel.ISupportInitialize)(this.dgvPreview)).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
