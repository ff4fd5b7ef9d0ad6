/*
 * Holds one generated rebate detail row for a single customer, with the customer code and name
 * alongside the class, basis, value and date range. Its defaults match the rule class. CheckData
 * reuses the rule checks and then requires a customer code.
 */
using System;
using ReadExcel.CSharp.BusinessApplications.Common;

namespace ReadExcel.CSharp.BusinessObjects.Fanli
{
    /// <summary>
    /// 存货与客户返利明细（sm_fanli_detailcfg），由返利关系与参与客户生成
    /// </summary>
    public class FanliDetailConfigData
    {
        public const string TableName = "sm_fanli_detailcfg";

        public bool bIsNew { get; set; }
        public bool bIsDelete { get; set; }

        public string cDocUUID { get; set; }
        public string cBasicUUID { get; set; }
        public string cInvCode { get; set; }
        public string cInvName { get; set; }
        public string cBPCode { get; set; }
        public string cBPName { get; set; }
        public string cBPGroupCode { get; set; }
        public string cBPGroupName { get; set; }
        public string bIsActivated { get; set; } = ConstStrings.FLAG_YES;
        public DateTime dActStartDate { get; set; } = Convert.ToDateTime(ConstStrings.MIN_DATE);
        public DateTime dActEndDate { get; set; } = Convert.ToDateTime(ConstStrings.MAX_DATE);
        public string cFanliBasis { get; set; } = ConstStrings.BASIS_VALUE_NOFANLI;
        public decimal cFanliValue { get; set; }
        public string cCreate { get; set; }
        public DateTime dCreate { get; set; } = DateTime.Now;
        public string cUpdate { get; set; }
        public DateTime dUpdate { get; set; } = DateTime.Now;
        public int iDocVer { get; set; }

        /// <summary>
        /// Unlike the rule class, this method does not skip rows marked for deletion;
        /// FanliDetailConfigApp.SaveDatas does not call it for them. The customer-code check runs
        /// only after every rule check passes, so only one message is ever returned.
        /// </summary>
        public bool CheckData(out string msg)
        {
            msg = FanliBasicConfigData.CheckRule(cInvCode, cBPGroupCode, cFanliBasis, cFanliValue, dActStartDate, dActEndDate);
            if (msg == null && string.IsNullOrWhiteSpace(cBPCode))
                msg = "客户编码不能为空！";
            return string.IsNullOrEmpty(msg);
        }
    }
}
