/*
 * Checks the sales-delivery rebate flow from fetch to invoice flag. Rebate details are inserted
 * directly into sm_fanli_detailcfg, and the batch dialog is driven for July to fetch deliveries,
 * compute rebates, create rebate orders and update invoice flags. After each step the delivery
 * form's search, line grid and save are inspected. RunJob and Save return the dialogs they raise,
 * Lines selects a delivery so its lines load, and Version reads a delivery's stored iDocVer.
 * Another test covers the search filters one by one, and the last checks
 * SaleDeliveryLine1.CheckData on a single line object.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using ReadExcel.CSharp.BusinessApplications.Fanli;
using ReadExcel.CSharp.BusinessObjects.Fanli.SalesDelivery;
using ReadExcel.CSharp.Fanli;
using ReadExcel.CSharp.Fanli.LiteForm;
using ReadExcel.CSharp.helper;
using Xunit;

namespace ReadExcel.CSharp.Tests
{
    public class SaleDeliveryTests
    {
        // 七月已审核的种子发货单（003 未审核，08-001 在八月）
        static readonly string[] July = { "XS-2019-07-001", "XS-2019-07-002", "XS-2019-07-004" };

        // 如窗体的按钮那样运行批处理对话框（七月），返回其间弹出的对话框
        static string RunJob(Enum_StoreProcedureType type, DialogResult answer = DialogResult.Yes)
        {
            // Each call uses a fresh dialog of the given type, which is disposed after the run.
            using (var dlg = new FormExecuteStoreProcedure(type))
            {
                // Fixed to July 2019 to match the seeded deliveries.
                TestSession.Field<DateTimePicker>(dlg, "dpStartDate").Value = new DateTime(2019, 7, 1);
                TestSession.Field<DateTimePicker>(dlg, "dpEndDate").Value = new DateTime(2019, 7, 31);
                // The answer matters for the fetch job: answering No declines when rebate orders
                // already exist in the period.
                return TestSession.AnswerDialogs(answer, () => TestSession.Call(dlg, "skinButton1_Click", dlg, EventArgs.Empty));
            }
        }

        static void AddDetail(string bp, string inv, string basis, decimal value)
        {
            // Written with plain SQL and a 120-second timeout instead of through the detail
            // screens, so each test sets exactly the basis and value it needs; the dates cover all
            // of 2019.
            int n = new SqlHelper(new FanliSalesDeliveryApp().CompanyDBConnectionString, 120).ExecuteNonQuery(
                "insert into sm_fanli_detailcfg (cDocUUID, cInvCode, cBPCode, bIsActivated, dActStartDate, dActEndDate, cFanliBasis, cFanliValue) values (@id, @inv, @bp, 'Y', @s, @e, @basis, @v)",
                new[] { new SqlParameter("@id", Guid.NewGuid().ToString()), new SqlParameter("@inv", inv), new SqlParameter("@bp", bp),
                    new SqlParameter("@s", new DateTime(2019, 1, 1)), new SqlParameter("@e", new DateTime(2019, 12, 31)),
                    new SqlParameter("@basis", basis), new SqlParameter("@v", value) });
            // ExecuteNonQuery returns the rows affected, and exactly one must be inserted.
            Assert.Equal(1, n);
        }

        static DataGridView Grid(Form f, string name) { return TestSession.Field<DataGridView>(f, name); }

        static string[] Search(Form f)
        {
            TestSession.Call(f, "btnSearch_Click", null, EventArgs.Empty);
            // Codes are sorted so the comparisons don't depend on the grid's order.
            return Grid(f, "dgvMain").Rows.Cast<DataGridViewRow>().Select(r => r.Cells["tp_ref_doccode"].Value.ToString()).OrderBy(c => c).ToArray();
        }

        static decimal[] Lines(Form f, string code, string column)
        {
            var g = Grid(f, "dgvMain");
            // Making a cell of the delivery current is what loads its lines into dgvLines; the
            // chosen column is then read as decimals.
            g.CurrentCell = g.Rows.Cast<DataGridViewRow>().First(r => r.Cells["tp_ref_doccode"].Value.ToString() == code).Cells["tp_ref_doccode"];
            return Grid(f, "dgvLines").Rows.Cast<DataGridViewRow>().Select(r => (decimal)r.Cells[column].Value).ToArray();
        }

        static string Save(Form f)
        {
            return TestSession.AnswerDialogs(DialogResult.OK, () => TestSession.Call(f, "btnSave_Click", null, EventArgs.Empty));
        }

        /// <summary>
        /// Index 0 is the single delivery with that code; its iDocVer is 0 before any save and
        /// rises by one with each save.
        /// </summary>
        static int Version(string code) { return new FanliSalesDeliveryApp().GetListsBySingle(code)[0].iDocVer; }

        [Fact]
        public void FetchComputeAdjustCreateAndReset()
        {
            TestSession.UseNewCompany();
            // C001 gets 50 per unit of CP001 and 2% of its PJ001 amount; C002 gets 1% of CP002 and
            // nothing on PJ001; no detail covers PJ002.
            AddDetail("C001", "CP001", "行数量", 50m);
            AddDetail("C001", "PJ001", "行总金额", 0.02m);
            AddDetail("C002", "CP002", "行总金额", 0.01m);
            AddDetail("C002", "PJ001", "无返利", 0m);
            using (var form = new FormGetSaleDelivery())
            {
                form.Show();
                // A fetch in a new company raises no dialog; widening the search end to August
                // shows that the August delivery and the unaudited 003 were not fetched.
                Assert.Equal("", RunJob(Enum_StoreProcedureType.Get_SaleDeliveryOrder_By_Vouch_Date));
                TestSession.Field<DateTimePicker>(form, "dpEndDate").Value = new DateTime(2019, 8, 31);
                Assert.Equal(July, Search(form));

                // 未计算就保存：按行提示，不写入
                Lines(form, "XS-2019-07-001", "quantity");
                // Saving before computing refuses each line by its row number and stores nothing,
                // so the version stays 0.
                string seen = Save(form);
                Assert.Contains("第1行：请先计算返利！", seen);
                Assert.Contains("第2行：请先计算返利！", seen);
                Assert.Equal(0, Version("XS-2019-07-001"));

                // 计算：PJ002 (C003) 没有返利明细
                Assert.Contains("以下存货没有返利明细：PJ002", RunJob(Enum_StoreProcedureType.Compute_Fanli_Amount_By_Vouch_Date));
                // For example, 07-002 (C002) gets 113 on CP002 at 1% and 0 on PJ001, 07-004 gets 0
                // because PJ002 has no detail, and 07-001 (C001) gets 500 on CP001 at 50 per unit
                // and 22.6 on PJ001 at 2%.
                Assert.Equal(new[] { 113m, 0m }, Lines(form, "XS-2019-07-002", "fl_total_mny"));
                Assert.Equal(new[] { 0m }, Lines(form, "XS-2019-07-004", "fl_total_mny"));
                Assert.Equal(new[] { 500m, 22.6m }, Lines(form, "XS-2019-07-001", "fl_total_mny"));

                // 调整第一行并保存：含税、无税返利随之变化，主表版本加一
                var row = Grid(form, "dgvLines").Rows[0];
                row.Cells["fl_adjust_mny"].Value = -100m;
                // The tax-included rebate follows the adjustment at once: 500 + (−100) = 400.
                Assert.Equal(400m, row.Cells["fl_tax_mny"].Value);
                Assert.Contains("保存成功", Save(form));
                Assert.Equal(1, Version("XS-2019-07-001"));
                var line = new FanliSalesDeliveryApp().List_GetSaleDeliveryItemsBySingle(new FanliSalesDeliveryApp().GetListsBySingle("XS-2019-07-001")[0].UUID)[0];
                // The no-tax amount is 400 / 1.13 = 353.98 after rounding, which matches the 13%
                // rate used in CheckData's baseline line below.
                Assert.Equal(new[] { -100m, 400m, 353.98m }, new[] { line.fl_adjust_mny, line.fl_tax_mny, line.fl_notax_mny });

                // 生成返利发货单：有返利的两张标记为 Y
                RunJob(Enum_StoreProcedureType.Batch_Create_Fanli_SaleDeliveryOrder);
                // Index 1 of the back-flag box shows only deliveries marked Y; only the two
                // deliveries with a non-zero rebate get marked.
                TestSession.Field<ComboBox>(form, "cbBackFlag").SelectedIndex = 1;
                Assert.Equal(new[] { "XS-2019-07-001", "XS-2019-07-002" }, Search(form));

                // 再次获取先询问；选“否”则不动
                Assert.Contains("查询期间内存在已经生成的返利单", RunJob(Enum_StoreProcedureType.Get_SaleDeliveryOrder_By_Vouch_Date, DialogResult.No));
                // Answering No leaves both marks in place.
                Assert.Equal(2, Search(form).Length);

                // 更新开票标记：标记还原为 N
                RunJob(Enum_StoreProcedureType.Update_Invoice_Flag_By_Vouch_Date);
                // After the invoice-flag update, no delivery is marked Y; index 2 shows the N
                // ones, which is all three July deliveries again.
                Assert.Empty(Search(form));
                TestSession.Field<ComboBox>(form, "cbBackFlag").SelectedIndex = 2;
                Assert.Equal(July, Search(form));
            }
        }

        [Fact]
        public void SearchFilters()
        {
            TestSession.UseNewCompany();
            RunJob(Enum_StoreProcedureType.Get_SaleDeliveryOrder_By_Vouch_Date);
            using (var form = new FormGetSaleDelivery())
            {
                form.Show();
                // Every call sets all six filters, so no filter carries over from one call to the
                // next.
                Func<string, DateTime, DateTime, string, int, int, string[]> find = (code, start, end, type, flag, status) =>
                {
                    TestSession.Field<TextBox>(form, "txtCode").Text = code;
                    TestSession.Field<DateTimePicker>(form, "dpStartDate").Value = start;
                    TestSession.Field<DateTimePicker>(form, "dpEndDate").Value = end;
                    TestSession.Field<ComboBox>(form, "cbBusinessType").SelectedValue = type;
                    TestSession.Field<ComboBox>(form, "cbBackFlag").SelectedIndex = flag;
                    TestSession.Field<ComboBox>(form, "cbDocStatus").SelectedIndex = status;
                    return Search(form);
                };
                DateTime d1 = new DateTime(2019, 7, 1), d31 = new DateTime(2019, 7, 31);
                Assert.Equal(July, find("", d1, d31, "", 0, 0));
                // The code text is trimmed and matched as part of the code, so " 07-002 " finds
                // XS-2019-07-002.
                Assert.Equal(new[] { "XS-2019-07-002" }, find(" 07-002 ", d1, d31, "", 0, 0));
                // Of the July deliveries, 07-001 and 07-002 fall between 5 and 12 July, and 07-004
                // falls after the 13th.
                Assert.Equal(new[] { "XS-2019-07-001", "XS-2019-07-002" }, find("", new DateTime(2019, 7, 5), new DateTime(2019, 7, 12), "", 0, 0));
                Assert.Equal(new[] { "XS-2019-07-004" }, find("", new DateTime(2019, 7, 13), d31, "", 0, 0));
                // In the seed, business type 2 matches only 07-002.
                Assert.Equal(new[] { "XS-2019-07-002" }, find("", d1, d31, "2", 0, 0));
                // No delivery is flagged Y before a rebate order has been created.
                Assert.Empty(find("", d1, d31, "", 1, 0));
                // Flag index 2 with status index 1 still returns all three audited July
                // deliveries.
                Assert.Equal(July, find("", d1, d31, "", 2, 1));
            }
        }

        [Fact]
        public void LineCheckDataRules()
        {
            // Builds a line that passes, applies one change, and returns CheckData's message, or
            // null when the line still passes.
            Func<Action<SaleDeliveryLine1>, string> check = change =>
            {
                // Baseline: total 10 plus adjustment 2 equals tax-included 12, and the rate 0.13
                // lies between 0 and 1.
                var l = new SaleDeliveryLine1 { docUUID = "d", fl_exec_date = DateTime.Now, ref_fl_basis = "行数量", fl_total_mny = 10m, fl_adjust_mny = 2m, fl_tax_mny = 12m, fl_tax_rate = 0.13m };
                change(l);
                string msg;
                return l.CheckData(out msg) ? null : msg;
            };
            Assert.Null(check(l => { }));
            // An empty basis is accepted, while an unknown one such as 按件 is refused.
            Assert.Null(check(l => l.ref_fl_basis = ""));
            Assert.Equal("明细未关联发货单！", check(l => l.docUUID = " "));
            // A null fl_exec_date means the rebate was never computed.
            Assert.Equal("请先计算返利！", check(l => l.fl_exec_date = null));
            Assert.StartsWith("返利依据必须是", check(l => l.ref_fl_basis = "按件"));
            Assert.StartsWith("返利税率必须在0到1之间", check(l => l.fl_tax_rate = -0.01m));
            // 13 is outside 0 to 1, so it gives the same message as a negative rate.
            Assert.StartsWith("返利税率必须在0到1之间", check(l => l.fl_tax_rate = 13m));
            // 10 is not 10 + 2, so the sum rule fails.
            Assert.Equal("含税返利金额必须等于返利金额加调整金额！", check(l => l.fl_tax_mny = 10m));
        }
    }
}
