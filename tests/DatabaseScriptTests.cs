/*
 * Runs the rebate stored procedures end to end through the App classes on a fresh company per
 * test. Rules and participating customers are saved, approved deliveries of a period are copied
 * with their lines, rebate amounts are computed, host rebate deliveries are created, and flags are
 * reset. FetchWithRules builds the shared scenario and must follow TestSession.UseNewCompany,
 * because each test starts from new seed data. The assertions fix the seed's delivery codes,
 * amounts and counts, so a change to the seed or to a procedure's filter shows up here. The last
 * two tests check SqlHelper and the list-to-table conversion used for debug output.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using ReadExcel.CSharp.BusinessApplications.Common;
using ReadExcel.CSharp.BusinessApplications.Fanli;
using ReadExcel.CSharp.BusinessObjects.Fanli;
using ReadExcel.CSharp.BusinessObjects.Fanli.SalesDelivery;
using ReadExcel.CSharp.helper;
using ReadExcel.CSharp.utils;
using Xunit;

namespace ReadExcel.CSharp.Tests
{
    /// <summary>
    /// sql/ReadExcel.CSharp.sql 的存储过程，按程序调用它们的方式（App 类）在替身种子数据上执行
    /// </summary>
    public class DatabaseScriptTests
    {
        /// <summary>
        /// July 2019 is the period most fetches and computations use; the date-range test adds
        /// August to check that batches stay inside the chosen period.
        /// </summary>
        static readonly DateTime Start = new DateTime(2019, 7, 1), End = new DateTime(2019, 7, 31);

        /// <summary>
        /// Each call builds a new SqlHelper on the company database connection string, so no helper
        /// state carries from one query to the next.
        /// </summary>
        static SqlHelper Db()
        {
            return new SqlHelper(new TPlusSystemApplication().CompanyDBConnectionString, 120);
        }

        /// <summary>
        /// Saves one rule through the application's own save path with a fresh UUID, reusing the
        /// codes as names and "demo" as creator and updater, and fails the test if SaveDatas
        /// reports errors.
        /// </summary>
        static void SaveRule(string inv, string cls, string basis, decimal value, string active = "Y")
        {
            List<KeyValuePair<string, string>> errors;
            var rule = new FanliBasicConfigData { bIsNew = true, cDocUUID = Guid.NewGuid().ToString(), cInvCode = inv, cInvName = inv, cBPGroupCode = cls, cBPGroupName = cls, cFanliBasis = basis, cFanliValue = value, bIsActivated = active, cCreate = "demo", cUpdate = "demo" };
            Assert.True(new FanliBasicConfigApp().SaveDatas(new List<FanliBasicConfigData> { rule }, out errors));
        }

        /// <summary>规则：CP001 行数量×5、PJ001 行总金额×0.02、CP002 无返利（类别01）；PJ002 无规则；参与客户为全部客户；取7月发货单并生成明细</summary>
        static void FetchWithRules()
        {
            SaveRule("CP001", "01", ConstStrings.BASIS_VALUE_LINEQTY, 5);
            SaveRule("PJ001", "01", ConstStrings.BASIS_VALUE_LINEAMOUNT, 0.02m);
            SaveRule("CP002", "01", ConstStrings.BASIS_VALUE_NOFANLI, 0);
            // Joining partners to their classes gives one participation row per partner that has a
            // class; 4 is the seed's partner count, so this fails if the seed changes.
            Assert.Equal(4, Db().ExecuteNonQuery("insert into sm_fanli_bpcfg (cBPCode, cBPName, cBPGroupCode, cBPGroupName, bIsActivated) select p.code, p.name, c.code, c.name, @y from AA_Partner p join AA_PartnerClass c on c.id = p.idpartnerclass",
                new[] { new SqlParameter("@y", "Y") }));
            // The rules and participants must exist first, because the detail procedure builds its
            // rows from them for the July range.
            Assert.True(new FanliDetailConfigApp().ExecuteStoreProcduce_GetFanliDetailDatas(Start, End, new DateTime(2019, 7, 15)));
            Assert.True(new FanliSalesDeliveryApp().ExecuteStoreProcduce_GetApprovedSaleDeliveryOrder(Start, End));
        }

        static string Uuid(string code)
        {
            // Single() throws unless exactly one copied delivery has this code, so a duplicate
            // fetch also fails the caller.
            return new FanliSalesDeliveryApp().GetListsBySingle(code).Single().UUID;
        }

        static int HostRebateDeliveries()
        {
            // Counts rebate deliveries written into the host delivery table (isfanli = Y); the
            // batch-create and refetch steps are checked against this count.
            return Convert.ToInt32(Db().GetDataTable("select count(*) from sa_saledelivery where isfanli = @y", new SqlParameter("@y", "Y")).Rows[0][0]);
        }

        [Fact]
        public void CheckNoBasicData_ListsHostInventoriesWithoutActiveRule()
        {
            // A new company has four inventories and no rules, so all four are listed at first.
            TestSession.UseNewCompany();
            var app = new FanliBasicConfigApp();
            Assert.Equal(4, app.StoreProceduce_Check_No_Basic_Datas().Rows.Count);
            SaveRule("CP001", "01", ConstStrings.BASIS_VALUE_LINEQTY, 1);
            // CP002 gets a rule that is not activated, so the check still lists it, while CP001
            // drops out; the "CP" filter leaves out the PJ inventories.
            SaveRule("CP002", "01", ConstStrings.BASIS_VALUE_LINEQTY, 1, "N");
            var dt = app.StoreProceduce_Check_No_Basic_Datas("CP");
            Assert.Equal("CP002", dt.Rows.Cast<DataRow>().Single()["cInvCode"]);
            Assert.Equal("成品", dt.Rows[0]["cInvClsName"]);
            Assert.Equal("01", dt.Rows[0]["cInvClsCode"]);
        }

        [Fact]
        public void FetchApprovedDeliveries_CopiesApprovedOfRangeWithLines()
        {
            TestSession.UseNewCompany();
            var app = new FanliSalesDeliveryApp();
            Assert.True(app.ExecuteStoreProcduce_GetApprovedSaleDeliveryOrder(Start, End));
            // The second fetch must not fail after the first, and the three assertions below only
            // hold if it also does not duplicate the copies.
            Assert.True(app.ExecuteGetSalesDelivery(Start, End));
            // Only approved July deliveries are copied; the seed's other July delivery does not
            // appear among the three codes.
            var all = app.GetListsForSearch("", "2019-07-01", "2019-07-31", "", "N", "已审核");
            Assert.Equal(new[] { "XS-2019-07-001", "XS-2019-07-002", "XS-2019-07-004" },
                all.Rows.Cast<DataRow>().Select(r => (string)r["tp_ref_doccode"]).OrderBy(c => c));
            // A code fragment together with the "2" filter narrows the copies to exactly one
            // delivery.
            Assert.Equal(1, app.GetListsForSearch("07-00", "", "", "2", "", "").Rows.Count);

            var head = app.GetListsBySingle("XS-2019-07-002").Single();
            Assert.Equal("C002", head.customerCode);
            Assert.Equal(new DateTime(2019, 7, 12), head.voucherdate);
            var lines = app.List_GetSaleDeliveryItemsBySingle(head.UUID);
            Assert.Equal(new[] { "CP002", "PJ001" }, lines.Select(l => l.invCode));
            var l0 = lines[0];
            // A freshly copied line takes the tax rate into fl_tax_rate and has no rule reference,
            // basis or execution date until the amount is computed.
            Assert.Equal(new object[] { "台", "成品仓", 5m, 11300m, 0.13m, 0.13m, "N", "", "", null },
                new object[] { l0.unitName, l0.whName, l0.quantity, l0.taxAmount, l0.taxRate, l0.fl_tax_rate, l0.bIsZengPin, l0.ref_fl_uuid, l0.ref_fl_basis, l0.fl_exec_date });
            Assert.Equal("Y", lines[1].bIsZengPin);
        }

        [Fact]
        public void ComputeAmount_ByBasis_NamesInventoriesWithoutRule()
        {
            TestSession.UseNewCompany();
            FetchWithRules();
            var app = new FanliSalesDeliveryApp();
            string msg;
            // Computing all deliveries ("" as the UUID) returns false when an inventory has no
            // rule. PJ002 is named, while CP002 is not, because a no-rebate rule counts as a rule.
            Assert.False(app.ExecuteStoreProcduce_Compute_Fanli_Amount("", Start, End, "demo", out msg));
            Assert.Contains("PJ002", msg);
            Assert.DoesNotContain("CP00", msg);

            var uuid = Uuid("XS-2019-07-001");
            var lines = app.List_GetSaleDeliveryItemsBySingle(uuid).ToList();
            // Line quantity basis: 50 = 10 units × 5. Line amount basis: 22.6 = 1130 × 0.02.
            Assert.Equal(new[] { 50m, 22.6m }, lines.Select(l => l.fl_total_mny));
            Assert.Equal(ConstStrings.BASIS_VALUE_LINEQTY, lines[0].ref_fl_basis);
            // The amount without tax is the rebate divided by 1.13: 50 / 1.13 = 44.247…, rounded
            // to 44.25.
            Assert.Equal(44.25m, lines[0].fl_notax_mny);
            Assert.NotNull(lines[0].fl_exec_date);
            var noFanli = app.List_GetSaleDeliveryItemsBySingle(Uuid("XS-2019-07-002"))[0];
            // A no-rebate line is still marked as computed, with zero amounts and a reference to
            // its rule.
            Assert.Equal(new object[] { ConstStrings.BASIS_VALUE_NOFANLI, 0m, 0m }, new object[] { noFanli.ref_fl_basis, noFanli.fl_total_mny, noFanli.fl_tax_mny });
            Assert.NotEqual("", noFanli.ref_fl_uuid);

            // 调整金额保存后，仅重算这一张发货单：含税返利 = 返利金额 + 调整金额
            lines[0].fl_adjust_mny = 10;
            // 60 is the 50 rebate plus the 10 adjustment; it is set here so that the saved line
            // already matches what the recompute should give.
            lines[0].fl_tax_mny = 60;
            List<KeyValuePair<string, string>> errors;
            Assert.True(app.SaveDatas(lines, out errors));
            // Only this delivery is recomputed, and its lines all have rules, so PJ002 no longer
            // makes the call fail and the message stays empty.
            Assert.True(app.ExecuteStoreProcduce_Compute_Fanli_Amount(uuid, Start, End, "demo", out msg));
            Assert.Equal("", msg);
            var line = app.List_GetSaleDeliveryItemsBySingle(uuid)[0];
            // The rebate stays 50, the tax amount keeps 60, and the amount without tax follows it:
            // 60 / 1.13 = 53.097…, which rounds to 53.10.
            Assert.Equal(new[] { 50m, 60m, 53.10m }, new[] { line.fl_total_mny, line.fl_tax_mny, line.fl_notax_mny });
        }

        [Fact]
        public void BatchCreateRebateDeliveries_FlagsThem_ResetAndRefetchClear()
        {
            TestSession.UseNewCompany();
            FetchWithRules();
            var app = new FanliSalesDeliveryApp();
            var order = new TplusFanliOrderApp();
            string msg;
            // The result is ignored: the call reports PJ002 as missing, yet the lines that do have
            // rules still get their amounts.
            app.ExecuteStoreProcduce_Compute_Fanli_Amount("", Start, End, "demo", out msg);

            Assert.True(order.ExecuteStoreProcduce_BatchCreateTplusFanliOrder(Start, End, "demo"));
            // After the batch, only XS-2019-07-001 is flagged as having a rebate delivery.
            Assert.Equal(new[] { "XS-2019-07-001" }, app.GetListsByDate(Start, End, true).Rows.Cast<DataRow>().Select(r => (string)r["tp_ref_doccode"]));
            var host = Db().GetDataTable("select h.code, h.idcustomer, h.maker, sum(b.taxamount) as amount from sa_saledelivery h join sa_saledelivery_b b on b.idsaledelivery = h.id where h.isfanli = @y group by h.code, h.idcustomer, h.maker", new SqlParameter("@y", "Y")).Rows.Cast<DataRow>().Single();
            // The host rebate delivery takes the source code with an "FL-" prefix, the customer
            // and the maker. Its line total is 72.6 = 50 + 22.6.
            Assert.Equal(new object[] { "FL-XS-2019-07-001", 1, "demo", 72.6m }, new object[] { host["code"], host["idcustomer"], host["maker"], Convert.ToDecimal(host["amount"]) });
            // 已生成返利单的发货单不再参与计算：明细改到2020年后重算，只有其余发货单的存货找不到规则
            Assert.True(new FanliDetailConfigApp().ExecuteStoreProcduce_GetFanliDetailDatas(new DateTime(2020, 1, 1), new DateTime(2020, 12, 31), End));
            // With the details moved to 2020, no rule matches July. The already flagged delivery
            // is skipped, so CP001 is missing from the message and its 50 is kept.
            Assert.False(app.ExecuteStoreProcduce_Compute_Fanli_Amount("", Start, End, "demo", out msg));
            Assert.DoesNotContain("CP001", msg);
            Assert.Contains("CP002", msg);
            Assert.Equal(50m, app.List_GetSaleDeliveryItemsBySingle(Uuid("XS-2019-07-001"))[0].fl_total_mny);

            // Resetting the flags for the range clears every July delivery back to unflagged.
            Assert.True(order.ExecuteStoreProcduce_UpdateBackInvoiceFlag(Start, End, "demo"));
            Assert.Equal(0, app.GetListsByDate(Start, End, true).Rows.Count);
            Assert.Equal(3, app.GetListsByDate(Start, End, false).Rows.Count);

            Assert.True(order.ExecuteStoreProcduce_BatchCreateTplusFanliOrder(Start, End, "demo"));
            // The second batch adds a host rebate delivery beside the first one, which the reset
            // left in place, giving two.
            Assert.Equal(2, HostRebateDeliveries());
            Assert.True(app.ExecuteStoreProcduce_GetApprovedSaleDeliveryOrder(Start, End));
            // Refetching the range removes both host rebate deliveries and leaves the three copies
            // unflagged.
            Assert.Equal(0, HostRebateDeliveries());
            Assert.Equal(3, app.GetListsByDate(Start, End, false).Rows.Count);
            Assert.Equal(0, app.GetListsByDate(Start, End, true).Rows.Count);
        }

        /// <summary>日/月/年的区域设置下，各批处理只处理所选期间（七月），八月的发货单不受影响</summary>
        [Fact]
        public void DateRangesHoldUnderADayFirstCulture()
        {
            TestSession.UseNewCompany();
            var culture = Thread.CurrentThread.CurrentCulture;
            // en-GB reads dates day first; the old culture is restored in finally so that later
            // tests on this thread keep theirs.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            try
            {
                DateTime aug1 = new DateTime(2019, 8, 1), aug31 = new DateTime(2019, 8, 31);
                var app = new FanliSalesDeliveryApp();
                var order = new TplusFanliOrderApp();
                Func<string, string> flag = code => app.GetListsBySingle(code).Single().tp_back_flag;
                string msg;
                FetchWithRules();
                Assert.Equal(3, app.GetLists().Rows.Count);
                // Fetching August adds XS-2019-08-001 beside the July copies, so the following
                // steps can show that July batches leave it alone.
                Assert.True(app.ExecuteStoreProcduce_GetApprovedSaleDeliveryOrder(aug1, aug31));
                Assert.True(new FanliDetailConfigApp().ExecuteStoreProcduce_GetFanliDetailDatas(Start, aug31, End));
                app.ExecuteStoreProcduce_Compute_Fanli_Amount("", Start, End, "demo", out msg);
                // The July computation leaves the August line without an execution date.
                Assert.Null(app.List_GetSaleDeliveryItemsBySingle(Uuid("XS-2019-08-001"))[0].fl_exec_date);
                app.ExecuteStoreProcduce_Compute_Fanli_Amount("", aug1, aug31, "demo", out msg);

                Assert.True(order.ExecuteStoreProcduce_BatchCreateTplusFanliOrder(Start, End, "demo"));
                Assert.Equal(new[] { "Y", "N" }, new[] { flag("XS-2019-07-001"), flag("XS-2019-08-001") });
                // Creating July's rebate deliveries flags nothing in August.
                Assert.Equal(0, app.GetListsByDate(aug1, aug31, true).Rows.Count);
                Assert.True(order.ExecuteStoreProcduce_BatchCreateTplusFanliOrder(aug1, aug31, "demo"));
                Assert.True(order.ExecuteStoreProcduce_UpdateBackInvoiceFlag(Start, End, "demo"));
                // The July reset clears only July, so August keeps the flag its own batch set.
                Assert.Equal(new[] { "N", "Y" }, new[] { flag("XS-2019-07-001"), flag("XS-2019-08-001") });
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SqlHelperThrowsErrorsCommitsMultiRowBatchesAndReturnsAnOpenReader()
        {
            TestSession.UseNewCompany();
            var db = Db();
            // Both the plain and the parameterized paths let the SqlException reach the caller.
            Assert.Throws<SqlException>(() => db.ExecuteNonQuery("update no_such_table set x = 1"));
            Assert.Throws<SqlException>(() => db.ExecuteNonQuery("insert into no_such_table (x) values (@x)", new[] { new SqlParameter("@x", 1) }));
            // The batch returns the rows it changed, 4 partners here, and the reader below sees
            // the new names, so the batch has been committed.
            Assert.Equal(4, db.BatchExecuteNonQuery(new List<BatchSQL> { new BatchSQL { SqlString = "update AA_Partner set name = name + N'店'", SqlPrams = new OleDbParameter[0] } }));
            // The reader comes back still open and is closed by the using block.
            using (var reader = db.ExecuteReader("select name from AA_Partner order by code"))
            {
                Assert.True(reader.Read());
                Assert.EndsWith("店", reader.GetString(0));
            }
        }

        [Fact]
        public void DeliveryLinesMakeATableThatTheDebugConsolePrints()
        {
            TestSession.UseNewCompany();
            var app = new FanliSalesDeliveryApp();
            Assert.True(app.ExecuteStoreProcduce_GetApprovedSaleDeliveryOrder(Start, End));
            // The converted table types fl_exec_date as DateTime and keeps the list order of the
            // lines.
            DataTable table = new DataSetConvertor<SaleDeliveryLine1>().ListToDt(app.List_GetSaleDeliveryItemsBySingle(Uuid("XS-2019-07-001")));
            Assert.Equal(typeof(DateTime), table.Columns["fl_exec_date"].DataType);
            Assert.Equal(new object[] { "CP001", "PJ001" }, table.Rows.Cast<DataRow>().Select(r => r["invCode"]));
            var console = Console.Out;
            var output = new StringWriter();
            // Console output is redirected to capture what WriteMessage prints and is restored in
            // finally even when it throws.
            Console.SetOut(output);
            try { Debuger.WriteMessage(table); }
            finally { Console.SetOut(console); }
            // The printed table shows each value as an element named after its column.
            Assert.Contains("<invCode>PJ001</invCode>", output.ToString());
        }
    }
}
