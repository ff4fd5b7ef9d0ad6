/*
 * Holds one rebate rule linking an inventory item to a customer class. Its defaults suit a new
 * rule: activated, unlocked, no-rebate basis, MIN_DATE to MAX_DATE, and creation times of now.
 * bIsNew and bIsDelete mark rows that were added or marked for deletion in the editing grid. The
 * checks live in the static CheckRule so the detail rows can reuse them.
 */
using System;
using System.Linq;
using ReadExcel.CSharp.BusinessApplications.Common;

namespace ReadExcel.CSharp.BusinessObjects.Fanli
{
    /// <summary>
    /// 存货与客户类别返利关系（sm_fanli_basiccfg）
    /// </summary>
    public class FanliBasicConfigData
    {
        public const string TableName = "sm_fanli_basiccfg";

        public bool bIsNew { get; set; }
        public bool bIsDelete { get; set; }

        public string cInvCode { get; set; }
        public string cInvName { get; set; }
        public string cDocType { get; set; } = "FANLI_BASIC";
        public string cDocUUID { get; set; }
        public string bIsActivated { get; set; } = ConstStrings.FLAG_YES;
        public DateTime dActStartDate { get; set; } = Convert.ToDateTime(ConstStrings.MIN_DATE);
        public DateTime dActEndDate { get; set; } = Convert.ToDateTime(ConstStrings.MAX_DATE);
        public string cBPGroupCode { get; set; }
        public string cBPGroupName { get; set; }
        public string cFanliBasis { get; set; } = ConstStrings.BASIS_VALUE_NOFANLI;
        /// <summary>
        /// A decimal rebate value. CheckRule only requires it to be zero or more, so 0 is allowed.
        /// </summary>
        public decimal cFanliValue { get; set; }
        public string bIsLock { get; set; } = ConstStrings.FLAG_NO;
        public string cCreate { get; set; }
        public DateTime dCreate { get; set; } = DateTime.Now;
        public string cUpdate { get; set; }
        public DateTime dUpdate { get; set; } = DateTime.Now;
        public int iDocVer { get; set; }

        /// <summary>
        /// 数据校验：存货、客户类别必填，返利依据在列表内，返利值不小于0，开始日期不晚于结束日期；待删除的行不校验
        /// </summary>
        public bool CheckData(out string msg)
        {
            msg = bIsDelete ? null : CheckRule(cInvCode, cBPGroupCode, cFanliBasis, cFanliValue, dActStartDate, dActEndDate);
            return string.IsNullOrEmpty(msg);
        }

        /// <summary>
        /// 返利规则的公共校验，明细数据同样使用
        /// </summary>
        public static string CheckRule(string invCode, string groupCode, string basis, decimal value, DateTime start, DateTime end)
        {
            // Checks run in a fixed order and only the first failure is returned, while null means
            // every check passed. For example, a blank item code together with a negative value
            // returns only the item-code message.
            if (string.IsNullOrWhiteSpace(invCode))
                return "存货编码不能为空！";
            if (string.IsNullOrWhiteSpace(groupCode))
                return "客户类别不能为空！";
            // This is an exact, case-sensitive string match against the basis list.
            if (!ConstStrings.LIST_OF_FANLI_BASIS.Contains(basis))
                return "返利依据必须是：" + string.Join("、", ConstStrings.LIST_OF_FANLI_BASIS) + "！";
            if (value < 0)
                return "返利值不能小于0！";
            // Equal dates pass, so a range of a single day is valid.
            if (start > end)
                return "开始日期不能晚于结束日期！";
            return null;
        }
    }
}
