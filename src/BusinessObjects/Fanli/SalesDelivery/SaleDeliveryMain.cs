/*
 * Carries the header of one approved delivery copied into the rebate working table: the source
 * document's id and code, voucher date, customer, business type and the creator, updater and
 * version fields. It has no behaviour, and unlike the line class it has no grid-state flags.
 */
using System;

namespace ReadExcel.CSharp.BusinessObjects.Fanli.SalesDelivery
{
    /// <summary>
    /// 返利中间表：复制的审核发货单主表（sm_mid_saledelivery）
    /// </summary>
    public class SaleDeliveryMain
    {
        public const string TableName = "sm_mid_saledelivery";

        public string UUID { get; set; }
        public int tp_ref_docid { get; set; }
        public string tp_ref_doccode { get; set; }
        public DateTime voucherdate { get; set; }
        public int customerID { get; set; }
        public string customerCode { get; set; }
        public string customerName { get; set; }
        public int idbusinesstype { get; set; }
        public string tp_back_flag { get; set; }
        public string cDocStuats { get; set; }
        public string cCreate { get; set; }
        public DateTime dCreate { get; set; }
        public string cUpdate { get; set; }
        public DateTime dUpdate { get; set; }
        public int iDocVer { get; set; }
    }
}
