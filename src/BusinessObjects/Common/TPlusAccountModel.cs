/*
 * Plain data holder for the logged-in account set: its number, database name, business date kept
 * as a string, and user details.
 */
namespace ReadExcel.CSharp.BusinessObjects.Common
{
    /// <summary>
    /// 登陆账套信息：账套号、数据库、业务日期与用户
    /// </summary>
    public class TPlusAccountModel
    {
        public int cAcc_Num { get; set; }
        public string DsName { get; set; }
        public string dBizDate { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public string RealName { get; set; }
        public string GroupName { get; set; }
    }
}
