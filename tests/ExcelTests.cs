/*
 * Tests Excel export and import and the forms that use them. Sheet writes .xls files with NPOI,
 * and Import round-trips rule rows through the export and the import form. The report test builds
 * computed rebate lines first, then drives FormReportViewer and its export dialog. SaveAs answers
 * the modal save dialog from a WinForms timer, because the export blocks until the dialog closes.
 * Files go to unique temp paths and are read back with NPOIHelper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ReadExcel.CSharp.BusinessApplications.Fanli;
using ReadExcel.CSharp.BusinessObjects.Fanli;
using ReadExcel.CSharp.helper;
using ReadExcel.CSharp.import;
using ReadExcel.CSharp.ReportViewer;
using NPOI.HSSF.UserModel;
using Xunit;

namespace ReadExcel.CSharp.Tests
{
    public class ExcelTests
    {
        /// <summary>
        /// A new GUID per call keeps files of different tests apart.
        /// </summary>
        static string NewPath() { return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xls"); }

        /// <summary>
        /// Depth first: each control comes before its children, so controls nested inside panels of
        /// a dialog are reached too.
        /// </summary>
        static IEnumerable<Control> All(Control c) { return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x))); }

        /// <summary>Answers the save dialog as a user would: types the path as the file name and presses Save.</summary>
        static void SaveAs(string path, Action action)
        {
            // A WinForms timer ticks on the UI thread, so it still runs while action is blocked
            // inside the dialog's modal loop.
            var timer = new Timer { Interval = 150 };
            timer.Tick += (s, e) =>
            {
                // Ticks before the dialog is shown find no form and keep waiting; the first modal,
                // visible form with an accept button is taken as the dialog.
                var f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Modal && x.Visible && x.AcceptButton != null);
                if (f == null) return;
                timer.Stop();
                // The file name box is found by its default text, which starts with 返利报表.
                All(f).OfType<ComboBox>().First(c => c.Text.StartsWith("返利报表")).Text = path;
                f.AcceptButton.PerformClick();
            };
            timer.Start();
            // The timer is stopped and disposed even when action throws, so it cannot answer a
            // dialog of a later test.
            try { action(); } finally { timer.Stop(); timer.Dispose(); }
        }

        /// <summary>
        /// Writes a sheet: a null row is left out (an empty row), a null value leaves its cell out;
        /// "=…" is a formula, whose result is computed before saving.
        /// </summary>
        static string Sheet(params object[][] rows)
        {
            var book = new HSSFWorkbook();
            var sheet = book.CreateSheet();
            var dateStyle = book.CreateCellStyle();
            // The date format makes DateTime cells read back as dates rather than as bare numbers.
            dateStyle.DataFormat = book.CreateDataFormat().GetFormat("yyyy-mm-dd");
            for (int i = 0; i < rows.Length; i++)
            {
                if (rows[i] == null) continue;
                var row = sheet.CreateRow(i);
                for (int j = 0; j < rows[i].Length; j++)
                {
                    object v = rows[i][j];
                    if (v == null) continue;
                    var cell = row.CreateCell(j);
                    // Values other than double, DateTime or string hit the string cast and throw.
                    if (v is double) cell.SetCellValue((double)v);
                    else if (v is DateTime) { cell.SetCellValue((DateTime)v); cell.CellStyle = dateStyle; }
                    else if (((string)v).StartsWith("=")) cell.SetCellFormula(((string)v).Substring(1));
                    else cell.SetCellValue((string)v);
                }
            }
            // Evaluating stores each formula's result in the file, so readers that only read
            // cached values see 5 for "=2+3".
            HSSFFormulaEvaluator.EvaluateAllFormulaCells(book);
            string path = NewPath();
            using (var fs = File.Create(path)) book.Write(fs);
            return path;
        }

        static FanliBasicConfigData Rule(string inv, string group, string basis, decimal value)
        {
            // bIsActivated is left at the class default.
            return new FanliBasicConfigData { bIsNew = true, cDocUUID = Guid.NewGuid().ToString(), cInvCode = inv, cInvName = inv, cBPGroupCode = group, cBPGroupName = group, cFanliBasis = basis, cFanliValue = value, cCreate = "demo", cUpdate = "demo" };
        }

        [Fact]
        public void ReportListsComputedLinesOfTheRangeAndExportsEveryRow()
        {
            TestSession.UseNewCompany();
            DateTime jul1 = new DateTime(2019, 7, 1), jul31 = new DateTime(2019, 7, 31);
            List<KeyValuePair<string, string>> errors;
            Assert.True(new FanliBasicConfigApp().SaveDatas(new List<FanliBasicConfigData> {
                Rule("CP001", "01", "行数量", 5), Rule("PJ001", "01", "行数量", 1), Rule("CP002", "01", "行数量", 10), Rule("PJ002", "02", "行数量", 2) }, out errors));
            var detailApp = new FanliDetailConfigApp();
            DataTable bp = detailApp.GetBusinessPartnerLists("", "");
            foreach (DataRow r in bp.Rows) r["bJoin"] = true;
            Assert.True(detailApp.SaveBusinessPartnerConfig(bp));
            Assert.True(detailApp.ExecuteStoreProcduce_GetFanliDetailDatas(jul1, jul31, jul1));
            var app = new FanliSalesDeliveryApp();
            Assert.True(app.ExecuteStoreProcduce_GetApprovedSaleDeliveryOrder(jul1, jul31));
            string error;
            // The error text is passed as the failure message, so a missing rule shows up in the
            // test output.
            Assert.True(app.ExecuteStoreProcduce_Compute_Fanli_Amount("", jul1, jul31, "demo", out error), error);

            // the form opens on the business date's month (July 2019)
            var form = new FormReportViewer();
            var grid = TestSession.Field<DataGridView>(form, "dgvReport");
            TestSession.Call(form, "btnQuery_Click", null, EventArgs.Empty);
            var dt = (DataTable)grid.DataSource;
            Assert.Equal(new[] { "XS-2019-07-001", "XS-2019-07-002", "XS-2019-07-004" }, dt.Rows.Cast<DataRow>().Select(r => r["发货单号"].ToString()).Distinct());
            var cp001 = dt.Rows.Cast<DataRow>().Single(r => r["存货编码"].ToString() == "CP001");
            // 50 = 10 units × the rule value 5 on the line quantity basis.
            Assert.Equal(50m, Convert.ToDecimal(cp001["返利金额"]));
            Assert.Equal("行数量", cp001["返利依据"]);

            // a one-day range keeps that day's deliveries, whatever the pickers' time of day
            TestSession.Field<DateTimePicker>(form, "dpStartDate").Value = new DateTime(2019, 7, 12, 15, 0, 0);
            TestSession.Field<DateTimePicker>(form, "dpEndDate").Value = new DateTime(2019, 7, 12);
            TestSession.Call(form, "btnQuery_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { "XS-2019-07-002" }, ((DataTable)grid.DataSource).Rows.Cast<DataRow>().Select(r => r["发货单号"].ToString()).Distinct());

            string path = NewPath();
            TestSession.Field<DateTimePicker>(form, "dpStartDate").Value = jul1;
            TestSession.Field<DateTimePicker>(form, "dpEndDate").Value = jul31;
            TestSession.Call(form, "btnQuery_Click", null, EventArgs.Empty);
            // The form is shown before the export.
            form.Show();
            SaveAs(path, () => TestSession.Call(form, "btnExport_Click", null, EventArgs.Empty));
            DataTable sheet = new NPOIHelper(path).ReadWorkSheetToDataTable(0, 2);
            // The exported sheet must match the grid's table row for row and column for column,
            // and its last row being XS-2019-07-004 shows the order is kept.
            Assert.Equal(dt.Rows.Count, sheet.Rows.Count);
            Assert.Equal(dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName), sheet.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal("XS-2019-07-004", sheet.Rows[sheet.Rows.Count - 1]["发货单号"]);
            form.Dispose();
        }

        [Fact]
        public void ExportKeepsLongNumbersAndLongTexts()
        {
            var dt = new DataTable();
            dt.Columns.Add("编号", typeof(long));
            dt.Columns.Add("说明");
            // 5000000000 is above the Int32 range, and 300 characters is longer than a short text
            // field.
            dt.Rows.Add(5000000000L, new string('长', 300));
            string path = NewPath();
            new ExcelOperate().Export(dt, "导出", path);
            // Both come back as text: the number in full, not rounded or in exponent form, and the
            // text uncut.
            Assert.Equal(new object[] { "5000000000", new string('长', 300) }, new NPOIHelper(path).ReadWorkSheetToDataTable(0, 2).Rows[0].ItemArray);
        }

        [Fact]
        public void ExcelOperateImportReadsTextNumbersDatesGapsAndEmptyRows()
        {
            // The null third row is written as a missing sheet row, and the null cell as a missing
            // cell.
            string path = Sheet(new object[] { "存货编码", "数量", "开始日期" }, new object[] { "CP001", 5.0, new DateTime(2019, 7, 1) }, null, new object[] { "CP002", null, "2019-08-01" });
            DataTable dt = new ExcelOperate().Import(path);
            Assert.Equal(new[] { "存货编码", "数量", "开始日期" }, dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // The header row gives the column names. A number reads as "5", and a date cell as its
            // DateTime.ToString() in the current culture.
            Assert.Equal(new object[] { "CP001", "5", new DateTime(2019, 7, 1).ToString() }, dt.Rows[0].ItemArray);
            Assert.All(dt.Rows[1].ItemArray, v => Assert.Equal(DBNull.Value, v));
            // A missing cell gives DBNull, and a date typed as text stays the same text.
            Assert.Equal(new object[] { "CP002", DBNull.Value, "2019-08-01" }, dt.Rows[2].ItemArray);
        }

        [Fact]
        public void ImportPreviewPutsEachCellUnderItsCaptionWithFormulaResultsAndEmptyRows()
        {
            // The first row is a title; captions come from the second. The fifth value 7.0 has no
            // caption, so it drops out, which is why the rows hold four items.
            string path = Sheet(new object[] { "返利规则" }, new object[] { "存货编码", "返利值", "开始日期", "是否启用" },
                new object[] { "CP001", "=2+3", null, "Y", 7.0 }, null, new object[] { "CP002", 1.0, "", "N" });
            using (var form = new FormExcelImport())
            {
                TestSession.Call(form, "LoadFile", path);
                var dt = (DataTable)TestSession.Field<DataGridView>(form, "dgvPreview").DataSource;
                Assert.Equal(new object[] { "CP001", "5", DBNull.Value, "Y" }, dt.Rows[0].ItemArray);
                Assert.All(dt.Rows[1].ItemArray, v => Assert.Equal(DBNull.Value, v));
                // An empty string cell stays "" instead of DBNull, and 1.0 reads as "1".
                Assert.Equal(new object[] { "CP002", "1", "", "N" }, dt.Rows[2].ItemArray);
            }
        }

        /// <summary>
        /// Builds a table with the nine template columns from pipe-separated rows, where empty
        /// fields become empty strings, exports it, loads it in the import form and clicks import.
        /// It returns the dialog text that AnswerDialogs collected, answering every dialog with OK.
        /// </summary>
        static string Import(params string[] rows)
        {
            var dt = new DataTable();
            foreach (var c in "存货编码|存货名称|客户类别编码|客户类别名称|返利依据|返利值|开始日期|结束日期|是否启用".Split('|')) dt.Columns.Add(c);
            foreach (var r in rows) dt.Rows.Add(r.Split('|'));
            string path = NewPath();
            new ExcelOperate().Export(dt, "返利规则导入模板", path);
            using (var form = new FormExcelImport())
            {
                TestSession.Call(form, "LoadFile", path);
                return TestSession.AnswerDialogs(DialogResult.OK, () => TestSession.Call(form, "btnImport_Click", null, EventArgs.Empty));
            }
        }

        [Fact]
        public void ImportSavesEveryRuleOfTheTemplate()
        {
            TestSession.UseNewCompany();
            // Empty dates and an empty flag are left for the import to fill in.
            string msg = Import("CP001|A型净水器|0101|华东批发|行数量|5|2019-07-01|2019-12-31|Y", "CP002|B型净水器|0102|华北批发|行总金额|0.02|||", "PJ002|水龙头|02|零售客户|无返利|0|||N");
            Assert.Contains("成功导入3条", msg);
            var saved = new FanliBasicConfigApp().GetListsByItemCodeForList("").ToDictionary(c => c.cInvCode);
            Assert.Equal(new[] { "CP001", "CP002", "PJ002" }, saved.Keys.OrderBy(c => c));
            Assert.Equal(5m, saved["CP001"].cFanliValue);
            Assert.Equal(new DateTime(2019, 12, 31), saved["CP001"].dActEndDate);
            // A missing end date becomes 9999-12-31.
            Assert.Equal(new DateTime(9999, 12, 31), saved["CP002"].dActEndDate);
            Assert.Equal("N", saved["PJ002"].bIsActivated);
            Assert.Equal("demo", saved["PJ002"].cCreate);
        }

        [Fact]
        public void ImportRefusesBadRowsByExcelRowAndWritesNothing()
        {
            TestSession.UseNewCompany();
            // The second row has an unknown basis, and the third has a non-numeric value and 是 as
            // its flag.
            string msg = Import("CP001|A型净水器|0101|华东批发|行数量|5|||Y", "CP002|B型净水器|0102|华北批发|按金额|1|||Y", "PJ001|滤芯|0101|华东批发|行数量|五|||是");
            // Messages count Excel rows: the first data row is row 3, so the bad rows are 4 and 5,
            // and row 5 gets one message per fault.
            Assert.Contains("第4行：返利依据必须是", msg);
            Assert.Contains("第5行：返利值或日期格式不正确", msg);
            Assert.Contains("第5行：是否启用必须是Y或N", msg);
            Assert.DoesNotContain("第3行", msg);
            // One bad row stops the whole import, so even the valid first row is not saved.
            Assert.Empty(new FanliBasicConfigApp().GetListsByItemCodeForList(""));
        }
    }
}
