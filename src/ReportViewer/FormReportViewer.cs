/*
 * Lets the user pick a voucher-date range and queries FanliSalesDeliveryApp for the report table,
 * which is bound to the grid. The range defaults to the session's business month. The export
 * button hands that grid, plus a file name built from the range, to ExcelOperate.
 */
using CCWin.SkinControl;
using ReadExcel.CSharp.BusinessApplications.Common;
using ReadExcel.CSharp.BusinessApplications.Fanli;
using ReadExcel.CSharp.helper;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ReadExcel.CSharp.ReportViewer
{
    /// <summary>
    /// 报表查看：凭证日期区间内已复制发货单的返利明细，可导出Excel
    /// </summary>
    public class FormReportViewer : Form
    {
        private FlowLayoutPanel flowLayoutPanel1;
        private Label lblStartDate;
        private DateTimePicker dpStartDate;
        private Label lblEndDate;
        private DateTimePicker dpEndDate;
        private SkinButton btnQuery;
        private SkinButton btnExport;
        private DataGridView dgvReport;

        public FormReportViewer()
        {
            InitializeComponent();
            // 默认取业务日期所在月份
            DateTime now = Convert.ToDateTime(TPlusAccountSession.GetTPAccountSession().dBizDate);
            dpStartDate.Value = new DateTime(now.Year, now.Month, 1);
            // Last day of the month: a business date in February gives 1 February, plus one month
            // is 1 March, less one day is the last day of February, so leap years need no special
            // case.
            dpEndDate.Value = new DateTime(now.Year, now.Month, 1).AddMonths(1).AddDays(-1);
        }

        private void btnQuery_Click(object sender, EventArgs e)
        {
            // Only the date parts are compared, so the same day with different times still passes.
            if (dpStartDate.Value.Date > dpEndDate.Value.Date)
            {
                MessageBox.Show(this, "开始日期不能晚于结束日期！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            dgvReport.DataSource = new FanliSalesDeliveryApp().GetFanliReportByDate(dpStartDate.Value, dpEndDate.Value);
            // The column is looked up by name, so the returned table must contain a 单据日期 column or
            // the indexer throws. The format only affects how its values are displayed.
            dgvReport.Columns["单据日期"].DefaultCellStyle.Format = "yyyy-MM-dd";
            dgvReport.AutoResizeColumns();
        }

        /// <summary>
        /// The file name comes from the pickers' current values, not from the range last queried.
        /// If the dates are changed without querying again, the file is named after the new range
        /// while holding the old rows.
        /// </summary>
        private void btnExport_Click(object sender, EventArgs e)
        {
            // 表格为空时 ExcelOperate 自行提示“表格里无数据”
            new ExcelOperate().Export(dgvReport, string.Format("返利报表{0:yyyyMMdd}-{1:yyyyMMdd}", dpStartDate.Value, dpEndDate.Value));
        }

        private void InitializeComponent()
        {
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.lblStartDate = new Label() { Text = "开始凭证日期：", Size = new Size(100, 30), TextAlign = ContentAlignment.MiddleRight };
            this.dpStartDate = new DateTimePicker() { Format = DateTimePickerFormat.Short, Size = new Size(120, 21), Margin = new Padding(3, 6, 3, 3) };
            this.lblEndDate = new Label() { Text = "结束凭证日期：", Size = new Size(100, 30), TextAlign = ContentAlignment.MiddleRight };
            this.dpEndDate = new DateTimePicker() { Format = DateTimePickerFormat.Short, Size = new Size(120, 21), Margin = new Padding(3, 6, 3, 3) };
            this.btnQuery = ReadExcel.CSharp.Fanli.FormFanliDetailCfg.NewButton("查询", this.btnQuery_Click);
            this.btnExport = ReadExcel.CSharp.Fanli.FormFanliDetailCfg.NewButton("导出Excel", this.btnExport_Click);
            this.dgvReport = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dgvReport)).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            this.flowLayoutPanel1.Controls.AddRange(new Control[] { this.lblStartDate, this.dpStartDate, this.lblEndDate, this.dpEndDate, this.btnQuery, this.btnExport });
            this.flowLayoutPanel1.Dock = DockStyle.Top;
            this.flowLayoutPanel1.Size = new Size(900, 36);
            this.dgvReport.AllowUserToAddRows = false;
            this.dgvReport.AllowUserToDeleteRows = false;
            this.dgvReport.ReadOnly = true;
            this.dgvReport.Dock = DockStyle.Fill;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(900, 500);
            this.Controls.Add(this.dgvReport);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "FormReportViewer";
            this.Text = "报表查看";
            ((System.ComponentModel.ISupportInitialize)(this.dgvReport)).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
