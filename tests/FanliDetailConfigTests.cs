/*
 * Drives the rebate detail screens through their private handlers and checks what ends up stored.
 * A customer's join flag decides which customers get a detail row when rules are generated. Grid
 * edits are saved and survive an incremental update. The batch editor applies values to the picked
 * rows and refuses, row by row, an end date before the start. Generated builds the shared setup: a
 * new company, class 01's customers joined, one rule per inventory and details built for July.
 * Each test then opens a form over that same session's database.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using CCWin.SkinControl;
using ReadExcel.CSharp.BasicSettings;
using ReadExcel.CSharp.BusinessApplications.Common;
using ReadExcel.CSharp.BusinessApplications.Fanli;
using ReadExcel.CSharp.BusinessObjects.Fanli;
using ReadExcel.CSharp.Fanli;
using ReadExcel.CSharp.Fanli.LiteForm;
using Xunit;

namespace ReadExcel.CSharp.Tests
{
    /// <summary>
    /// 存货与客户返利明细, 返利参与客户配置, 批量修改客户返利明细, on the seed's customers:
    /// class 01 批发客户 holds C001, C002 and (in its subclass 0101) C004; class 02 零售客户 holds C003.
    /// </summary>
    public class FanliDetailConfigTests
    {
        /// <summary>
        /// The activity window every generated detail should carry; Generated passes these two
        /// dates to the generating procedure, and J9 compares each row's start and end to them.
        /// </summary>
        static readonly DateTime July1 = new DateTime(2019, 7, 1), July31 = new DateTime(2019, 7, 31);

        // as the rules screen saves a rule
        static void AddRule(string invCode, string groupCode, string groupName)
        {
            // SaveDatas reports problems through this list, but only the boolean is asserted, so a
            // failed save shows as a plain assertion failure without the messages.
            List<KeyValuePair<string, string>> errors;
            // Every rule made here uses line quantity with value 2, which is why untouched rows in
            // J8 read 行数量 2 and 2.
            Assert.True(new FanliBasicConfigApp().SaveDatas(new List<FanliBasicConfigData> { new FanliBasicConfigData {
                bIsNew = true, cDocUUID = Guid.NewGuid().ToString(), cInvCode = invCode, cInvName = invCode, cBPGroupCode = groupCode, cBPGroupName = groupName,
                cFanliBasis = ConstStrings.BASIS_VALUE_LINEQTY, cFanliValue = 2, cCreate = "demo", cUpdate = "demo" } }, out errors));
        }

        // class 01's customers (C001, C002, C004) take part, one rule per inventory, details generated for July
        static FanliDetailConfigApp Generated(params string[] invCodes)
        {
            // Must come first: it switches the session to a new, randomly named company database,
            // so the partner list, rules and details below are not affected by other tests.
            TestSession.UseNewCompany();
            var app = new FanliDetailConfigApp();
            // Class 01 with an empty second filter returns its three customers, including C004
            // from subclass 0101, as the grid check in J9 shows.
            var partners = app.GetBusinessPartnerLists("01", "");
            // Marking bJoin on every row and saving the table joins all three customers; J9 shows
            // joined customers read back with bIsActivated Y.
            foreach (System.Data.DataRow dr in partners.Rows) dr["bJoin"] = true;
            Assert.True(app.SaveBusinessPartnerConfig(partners));
            // Partners and rules must both exist before the generation call below, which pairs
            // each rule with the joined customers of its class; two inventories give six rows in
            // J10.
            foreach (var inv in invCodes) AddRule(inv, "01", "批发客户");
            Assert.True(app.ExecuteStoreProcduce_GetFanliDetailDatas(July1, July31, new DateTime(2019, 7, 15)));
            return app;
        }

        // runs a 生成/增量更新 handler and presses 执行 in the dialog it opens
        static void RunWithProcedureDialog(Form form, string handler)
        {
            // A WinForms timer ticks on this thread's message loop, so it can fire only while the
            // handler below is pumping messages, such as inside the modal dialog it opens.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // Only a visible dialog counts; ticks before it appears return early, and the
                // timer keeps polling every 200 ms.
                var dialog = Application.OpenForms.OfType<FormExecuteStoreProcedure>().FirstOrDefault(f => f.Visible);
                if (dialog == null) return;
                // Stopped before the click so the button is pressed only once, even if the dialog
                // stays open while the procedure runs.
                timer.Stop();
                // skinButton1 is the dialog's run button, the same one SaleDeliveryTests invokes
                // through skinButton1_Click.
                TestSession.Field<SkinButton>(dialog, "skinButton1").PerformClick();
            };
            timer.Start();
            // Blocks until the handler returns, with the timer doing the clicking from inside the
            // dialog's message loop; disposing afterwards stops a timer that never found a dialog.
            TestSession.Call(form, handler, null, EventArgs.Empty);
            timer.Dispose();
        }

        /// <summary>
        /// Invokes a handler while every modal dialog it opens is answered OK, and returns the
        /// dialogs' texts so a test can look for a message such as 保存成功.
        /// </summary>
        static string Click(Form form, string handler)
        {
            return TestSession.AnswerDialogs(DialogResult.OK, () => TestSession.Call(form, handler, null, EventArgs.Empty));
        }

        /// <summary>
        /// The cast assumes dgvDetail is bound to a BindingList of details; ToList copies the rows,
        /// so later grid changes don't alter the returned list.
        /// </summary>
        static List<FanliDetailConfigData> Shown(Form form)
        {
            return ((BindingList<FanliDetailConfigData>)TestSession.Field<DataGridView>(form, "dgvDetail").DataSource).ToList();
        }

        /// <summary>
        /// Only C001 and C002 of class 01 are checked, and rules are added for class 01 and class
        /// 02; generation must then give exactly CP001 for C001 and C002, because C004 is not
        /// joined and no class 02 customer is.
        /// </summary>
        [Fact]
        public void J9_CheckedCustomersOfAClassGetOneDetailRowEach()
        {
            TestSession.UseNewCompany();
            var bp = new FormFanliBusinessPartnerConfig();
            bp.Show();
            TestSession.Field<ComboBox>(bp, "cbBPGroup").SelectedValue = "01";
            TestSession.Call(bp, "sbtQuery_Click", null, EventArgs.Empty);
            var grid = TestSession.Field<DataGridView>(bp, "dgvPartner");
            // The grid's order C001, C002, C004 is what lets rows 0 and 1 below stand for C001 and
            // C002.
            Assert.Equal(new[] { "C001", "C002", "C004" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["cBPCode"].Value));
            grid.Rows[0].Cells["bJoin"].Value = true;
            grid.Rows[1].Cells["bJoin"].Value = true;
            Assert.Contains("保存成功", Click(bp, "sbtSave_Click"));
            // Empty filters list every customer of every class, which is how C003 and C004 show up
            // as N.
            var all = new FanliDetailConfigApp().GetBusinessPartnerLists("", "").Rows.Cast<System.Data.DataRow>();
            Assert.Equal("C001:Y C002:Y C003:N C004:N", string.Join(" ", all.Select(r => r["cBPCode"] + ":" + r["bIsActivated"])));
            bp.Close();

            AddRule("CP001", "01", "批发客户");
            AddRule("PJ001", "02", "零售客户");
            var form = new FormFanliDetailCfg();
            form.Show();
            RunWithProcedureDialog(form, "sbtGenerate_Click");
            var rows = Shown(form);
            Assert.Equal(new[] { "CP001 C001 01", "CP001 C002 01" }, rows.Select(d => d.cInvCode + " " + d.cBPCode + " " + d.cBPGroupCode));
            // Start and end are joined as text so one comparison checks both dates on each row.
            Assert.All(rows, d => Assert.Equal(July1 + "~" + July31, d.dActStartDate + "~" + d.dActEndDate));
            form.Close();
        }

        [Fact]
        public void J8_EditsAreSavedAndKeptWhileUpgradeAddsTheNewPairs()
        {
            var app = Generated("CP001");
            var form = new FormFanliDetailCfg();
            form.Show();
            var grid = TestSession.Field<DataGridView>(form, "dgvDetail");
            // Row 0 is C001; setting cells on the bound grid writes into the underlying detail
            // object, which the save then stores.
            grid.Rows[0].Cells["cFanliBasis"].Value = ConstStrings.BASIS_VALUE_LINEAMOUNT;
            grid.Rows[0].Cells["cFanliValue"].Value = 7.5m;
            ((BindingList<FanliDetailConfigData>)grid.DataSource).RemoveAt(1); // what the Delete key does
            Assert.Contains("保存成功", Click(form, "sbtSave_Click"));
            // The edited row and the untouched C004 both read back with iDocVer 1, and C002 is
            // gone; the 0.## format drops trailing zeros, so 7.50 reads 7.5.
            Assert.Equal(new[] { "C001 行总金额 7.5 1", "C004 行数量 2 1" },
                app.GetListsForSearch("", "", "").Select(d => d.cBPCode + " " + d.cFanliBasis + " " + d.cFanliValue.ToString("0.##") + " " + d.iDocVer));

            // The new rule leaves CP002 pairs missing for all three customers, and the deleted
            // CP001/C002 pair is missing again; the update is expected to add all four with value
            // 2 and keep C001's 7.5.
            AddRule("CP002", "01", "批发客户");
            RunWithProcedureDialog(form, "sbtUpgrade_Click");
            Assert.Equal(new[] { "CP001 C001 7.5", "CP001 C002 2", "CP001 C004 2", "CP002 C001 2", "CP002 C002 2", "CP002 C004 2" },
                Shown(form).Select(d => d.cInvCode + " " + d.cBPCode + " " + d.cFanliValue.ToString("0.##")));

            // Inventory, partner text and class filters combine: of CP002's three rows, only C002
            // matches the partner text in the seed.
            TestSession.Field<TextBox>(form, "txtInvCode").Text = "CP002";
            TestSession.Field<TextBox>(form, "txtBP").Text = "北京";
            TestSession.Field<ComboBox>(form, "cbBPGroup").SelectedValue = "01";
            TestSession.Call(form, "sbtQuery_Click", null, EventArgs.Empty);
            Assert.Equal("CP002 C002", string.Join(",", Shown(form).Select(d => d.cInvCode + " " + d.cBPCode)));
            form.Close();
        }

        [Fact]
        public void J10_BatchSetsThePickedRowsAndRefusesAnEndBeforeTheStart()
        {
            var app = Generated("CP001", "CP002");
            var form = new FormFanliBatchEdit();
            form.Show();
            var grid = TestSession.Field<DataGridView>(form, "dgvDetail");
            var value = TestSession.Field<TextBox>(form, "txtValue");
            // SelectAll picks all six generated rows (two inventories times three customers), so
            // the apply sets value 8 on each and, with activation index 2, N.
            grid.SelectAll();
            value.Text = "8";
            TestSession.Field<ComboBox>(form, "cbActive").SelectedIndex = 2;
            TestSession.Call(form, "sbtApply_Click", null, EventArgs.Empty);
            Assert.Contains("保存成功", Click(form, "sbtSave_Click"));
            var saved = app.GetListsForSearch("", "", "");
            Assert.Equal(6, saved.Count);
            Assert.All(saved, d => Assert.Equal("8 N", d.cFanliValue.ToString("0.##") + " " + d.bIsActivated));

            grid.ClearSelection();
            grid.Rows[1].Selected = true;
            // A non-numeric value is refused at apply time with a message, before anything reaches
            // the save.
            value.Text = "x";
            Assert.Contains("返利值必须是数字", Click(form, "sbtApply_Click"));
            // With the value cleared, only the end date is applied to the single picked row; 30
            // June falls before that row's 1 July start.
            value.Text = "";
            var end = TestSession.Field<DateTimePicker>(form, "dpEndDate");
            end.Checked = true;
            end.Value = new DateTime(2019, 6, 30);
            TestSession.Call(form, "sbtApply_Click", null, EventArgs.Empty);
            var said = Click(form, "sbtSave_Click");
            // Refusals name rows by their 1-based number: only the second row is reported, and row
            // 1, whose dates are valid, raises nothing.
            Assert.Contains("第2行：开始日期不能晚于结束日期", said);
            Assert.DoesNotContain("第1行", said);
            // Every stored end date is still 31 July, so the refused row's change was not written.
            Assert.All(app.GetListsForSearch("", "", ""), d => Assert.Equal(July31, d.dActEndDate));
            form.Close();
        }
    }
}
