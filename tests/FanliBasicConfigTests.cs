/*
 * Drives FormFanliBasicCfg as a user would, through private handlers and fields reached by
 * TestSession, and checks what the rule table holds after each save. Add, Pick and Type fill a
 * grid row by the same clicks and edits a user makes; Save answers the result dialog and returns
 * its text. Later tests check row-numbered validation on save, the grid-to-object mapping, and the
 * field rules of FanliBasicConfigData.CheckData.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ReadExcel.CSharp.BusinessApplications.Common;
using ReadExcel.CSharp.BusinessApplications.Fanli;
using ReadExcel.CSharp.BusinessObjects.Fanli;
using ReadExcel.CSharp.Fanli;
using ReadExcel.CSharp.utils;
using Xunit;

namespace ReadExcel.CSharp.Tests
{
    public class FanliBasicConfigTests
    {
        // 编码框输入存货编码，点【新增】，需要时从弹出的可选值里选客户类别
        static DataGridViewRow Add(FormFanliBasicCfg form, string invCode, string className)
        {
            TestSession.Field<TextBox>(form, "txtInvCode").Text = invCode;
            // Dialogs that open while adding are answered with OK.
            TestSession.AnswerDialogs(DialogResult.OK, () => TestSession.Call(form, "sbtAdd_Click", null, EventArgs.Empty));
            var grid = TestSession.Field<DataGridView>(form, "dgvBasicCfg");
            // The added row is taken to be the last row of the grid.
            var row = grid.Rows[grid.Rows.Count - 1];
            if (className != null) Pick(form, row, "cBPGroupName", className);
            return row;
        }

        static void Pick(FormFanliBasicCfg form, DataGridViewRow row, string column, string choice)
        {
            // Clicking the cell fills the cmsChoices menu, and the item whose text equals the
            // choice is clicked; this throws if there is no such item.
            TestSession.Call(form, "dgvBasicCfg_CellClick", null, new DataGridViewCellEventArgs(row.Cells[column].ColumnIndex, row.Index));
            var menu = TestSession.Field<ContextMenuStrip>(form, "cmsChoices");
            menu.Items.Cast<ToolStripItem>().First(i => i.Text == choice).PerformClick();
            menu.Close();
        }

        // 像用户一样在单元格里输入文本
        static void Type(DataGridViewRow row, string column, string text)
        {
            var grid = row.DataGridView;
            grid.CurrentCell = row.Cells[column];
            // EndEdit returns false when the grid refuses the typed value, so the assert catches
            // text that will not parse.
            grid.BeginEdit(true);
            grid.EditingControl.Text = text;
            Assert.True(grid.EndEdit());
        }

        static string Save(FormFanliBasicCfg form)
        {
            return TestSession.AnswerDialogs(DialogResult.OK, () => TestSession.Call(form, "sbtSave_Click", null, EventArgs.Empty));
        }

        static DataGridViewRow RowOf(DataGridView grid, string invCode)
        {
            return grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["cInvCode"].Value == invCode);
        }

        [Fact]
        public void AddEditDeleteAndSearchRulesThroughTheForm()
        {
            TestSession.UseNewCompany();
            var app = new FanliBasicConfigApp();
            var invs = app.GetTplusInventoryListsByItemCode("", true);
            string inv1 = invs.Rows[0]["cInvCode"].ToString(), inv2 = invs.Rows[1]["cInvCode"].ToString();
            var cls = app.GetAllPartnerClassData().Rows[0];
            using (var form = new FormFanliBasicCfg())
            {
                form.Show();
                var grid = TestSession.Field<DataGridView>(form, "dgvBasicCfg");
                var row = Add(form, inv1, cls["name"].ToString());
                Pick(form, row, "cFanliBasis", ConstStrings.BASIS_VALUE_LINEQTY);
                Type(row, "cFanliValue", "2.5");
                Type(row, "dActStartDate", "2019-07-01");
                Add(form, inv2, cls["name"].ToString());
                Assert.Contains("保存成功", Save(form));

                var saved = app.GetListsByItemCodeForList(inv1, false).Single();
                // The end date defaults to 9999-12-31, the rule is active, both users are "demo",
                // and a new rule starts at version 0.
                Assert.Equal(new object[] { cls["code"], cls["name"], "行数量", 2.5m, new DateTime(2019, 7, 1), new DateTime(9999, 12, 31), "Y", "demo", "demo", 0 },
                    new object[] { saved.cBPGroupCode, saved.cBPGroupName, saved.cFanliBasis, saved.cFanliValue, saved.dActStartDate, saved.dActEndDate, saved.bIsActivated, saved.cCreate, saved.cUpdate, saved.iDocVer });
                Assert.Equal(2, grid.Rows.Count);

                // 编辑一行、删除另一行，再保存
                Type(RowOf(grid, inv1), "cFanliValue", "3");
                grid.ClearSelection();
                RowOf(grid, inv2).Selected = true;
                TestSession.Call(form, "sbtDelete_Click", null, EventArgs.Empty);
                Assert.Contains("保存成功", Save(form));
                saved = app.GetListsByItemCodeForList(inv1, false).Single();
                Assert.Equal(3m, saved.cFanliValue);
                // Editing raised the version to 1, and the deleted rule no longer exists.
                Assert.Equal(1, saved.iDocVer);
                Assert.Empty(app.GetListsByItemCodeForList(inv2, false));
                Assert.Equal(1, grid.Rows.Count);
                Assert.Contains("保存成功", Save(form));
                // Saving again with no change still raises the version, to 2.
                Assert.Equal(2, app.GetListsByItemCodeForList(inv1, false).Single().iDocVer);

                // 按部分编码查询，再从左侧选中存货
                TestSession.Field<TextBox>(form, "txtInvCode").Text = inv1.Substring(1);
                TestSession.Call(form, "sbtSearch_Click", null, EventArgs.Empty);
                Assert.Equal(inv1, RowOf(grid, inv1).Cells["cInvCode"].Value);
                TestSession.Field<TextBox>(form, "txtInvCode").Text = "";
                TestSession.Call(form, "sbtSearch_Click", null, EventArgs.Empty);
                var inventories = TestSession.Field<DataGridView>(form, "dgvInventory");
                // After the empty search, the inventory list holds only inv1, the one inventory
                // that has a rule.
                Assert.Equal(inv1, inventories.Rows.Cast<DataGridViewRow>().Single().Cells["cInvCode"].Value);
                grid.Rows.Clear();
                // With the grid cleared, clicking the inventory reloads its saved rule, value 3,
                // from the database.
                TestSession.Call(form, "dgvInventory_CellClick", null, new DataGridViewCellEventArgs(0, 0));
                Assert.Equal(3m, RowOf(grid, inv1).Cells["cFanliValue"].Value);
            }
        }

        [Fact]
        public void SaveRefusesARuleWithoutCustomerClassByRowNumber()
        {
            TestSession.UseNewCompany();
            var app = new FanliBasicConfigApp();
            var inv = app.GetTplusInventoryListsByItemCode("", true).Rows[0]["cInvCode"].ToString();
            using (var form = new FormFanliBasicCfg())
            {
                form.Show();
                Add(form, inv, app.GetAllPartnerClassData().Rows[0]["name"].ToString());
                Add(form, inv, null);
                var seen = Save(form);
                // Errors name the grid row, 1-based; the first row is valid and is not mentioned.
                Assert.Contains("第2行：客户类别不能为空！", seen);
                Assert.DoesNotContain("第1行", seen);
                // One refused row stops the save, so the valid rule is not written either.
                Assert.Empty(app.GetListsByItemCodeForList(inv, false));
            }
        }

        /// <summary>
        /// Shown has no setter, which tests that read-only properties are skipped in the mapping.
        /// </summary>
        private class GridItem
        {
            public string cInvCode { get; set; }
            public string Shown { get { return "shown"; } }
        }

        [Fact]
        public void GridRowsMapOntoObjectsWithoutTheNewRowOrReadOnlyProperties()
        {
            var grid = new DataGridView();
            grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "code", DataPropertyName = "cInvCode" });
            grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "text", DataPropertyName = "Shown" });
            grid.Rows.Add("CP001", "typed");
            // A new DataGridView allows added rows, so the mapping must drop that empty new row,
            // and it must not write "typed" into Shown.
            var items = DataGridViewPublicMethods.DirectSetValuesToBusinessObject<GridItem>(grid);
            Assert.Equal(new[] { "CP001" }, items.Select(i => i.cInvCode));
        }

        [Fact]
        public void CheckDataRules()
        {
            // Starts from data that passes, code "A" and class "01", applies one change, and
            // asserts that CheckData returns true exactly when the message is null.
            Func<Action<FanliBasicConfigData>, string> check = change =>
            {
                var data = new FanliBasicConfigData { cInvCode = "A", cBPGroupCode = "01" };
                change(data);
                string msg;
                var ok = data.CheckData(out msg);
                Assert.Equal(msg == null, ok);
                return msg;
            };
            Assert.Null(check(d => { }));
            Assert.Equal("存货编码不能为空！", check(d => d.cInvCode = ""));
            // A class of only whitespace counts as empty.
            Assert.Equal("客户类别不能为空！", check(d => d.cBPGroupCode = " "));
            Assert.StartsWith("返利依据必须是", check(d => d.cFanliBasis = "按金额"));
            Assert.Equal("返利值不能小于0！", check(d => d.cFanliValue = -0.01m));
            Assert.Null(check(d => d.cFanliValue = 0m));
            Assert.Equal("开始日期不能晚于结束日期！", check(d => d.dActEndDate = d.dActStartDate.AddDays(-1)));
            // A start date equal to the end date is allowed.
            Assert.Null(check(d => d.dActStartDate = d.dActEndDate));
            // A deleted row skips the checks, so its missing class passes.
            Assert.Null(check(d => { d.bIsDelete = true; d.cBPGroupCode = null; }));
        }
    }
}
