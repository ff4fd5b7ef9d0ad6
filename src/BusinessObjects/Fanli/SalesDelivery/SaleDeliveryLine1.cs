/*
 * Carries one copied delivery line in the rebate working table. It holds source document
 * references, item, unit, warehouse, quantity and prices, plus the linked rebate basis and value,
 * the computed rebate amounts and the date they were computed. CheckData checks, in order, that
 * the line belongs to a delivery, that the rebate was computed, that the basis is valid and that
 * the tax figures agree.
 */
using System;
using ReadExcel.CSharp.BusinessApplications.Common;

namespace ReadExcel.CSharp.BusinessObjects.Fanli.SalesDelivery
{
    /// <summary>
    /// 返利中间表：复制的发货单明细与返利字段（sm_mid_saledelivery_lines1）
    /// </summary>
    public class SaleDeliveryLine1
    {
        public const string TableName = "sm_mid_saledelivery_lines1";

        public bool bIsNew { get; set; }
        public bool bIsDelete { get; set; }

        public int id { get; set; }
        public string tpref_doctype { get; set; }
        public int tpref_docid { get; set; }
        public int tpref_doclineid { get; set; }
        public string docUUID { get; set; }
        public int invID { get; set; }
        public int unitID { get; set; }
        public string invCode { get; set; }
        public string invName { get; set; }
        public string unitCode { get; set; }
        public string unitName { get; set; }
        public int whID { get; set; }
        public string whCode { get; set; }
        public string whName { get; set; }
        public decimal quantity { get; set; }
        public decimal discountPrice { get; set; }
        public decimal taxPrice { get; set; }
        public decimal taxRate { get; set; }
        public decimal discountAmmount { get; set; }
        public decimal taxAmount { get; set; }
        public string ref_fl_uuid { get; set; }
        public string ref_fl_basis { get; set; }
        public decimal ref_fl_value { get; set; }
        public decimal fl_total_mny { get; set; }
        public decimal fl_adjust_mny { get; set; }
        /// <summary>
        /// Nullable; null means the rebate has not been computed yet, and CheckData rejects that
        /// case.
        /// </summary>
        public DateTime? fl_exec_date { get; set; }
        public string bIsZengPin { get; set; }
        public decimal fl_tax_mny { get; set; }
        public decimal fl_notax_mny { get; set; }
        public decimal fl_tax_rate { get; set; }

        /// <summary>
        /// 数据校验：明细须属于发货单；须先计算返利；返利依据为空（无返利明细）或在列表内；税率为0到1之间的小数（如0.13）；
        /// 含税返利 = 返利金额 + 调整金额
        /// </summary>
        public bool CheckData(out string msg)
        {
            msg = null;
            // In this else-if chain, the first failing check sets msg and the remaining checks are
            // skipped.
            if (string.IsNullOrWhiteSpace(docUUID))
                msg = "明细未关联发货单！";
            else if (fl_exec_date == null)
                msg = "请先计算返利！";
            else if (!string.IsNullOrEmpty(ref_fl_basis) && Array.IndexOf(ConstStrings.LIST_OF_FANLI_BASIS, ref_fl_basis) < 0)
                msg = "返利依据必须是：" + string.Join("、", ConstStrings.LIST_OF_FANLI_BASIS) + "！";
            else if (fl_tax_rate < 0 || fl_tax_rate >= 1)
                msg = "返利税率必须在0到1之间（如0.13）！";
            else if (fl_tax_mny != fl_total_mny + fl_adjust_mny)
                msg = "含税返利金额必须等于返利金额加调整金额！";
            return msg == null;
        }
    }
}
