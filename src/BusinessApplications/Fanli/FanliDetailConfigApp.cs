/*
 * Reads and writes rebate detail rows and the list of rebate-participating customers in the
 * company database through SqlHelper. Two public methods run stored procedures that rebuild or top
 * up the details, and both share ExecuteStoreProcduce. GetListsForSearch builds a parameterised
 * filter and maps the rows to FanliDetailConfigData. SaveDatas validates every row before sending
 * one batch of delete or update statements built by MakeupSql. GetBusinessPartnerLists adds a bool
 * bJoin column for grid check boxes, which SaveBusinessPartnerConfig turns back into the Y/N flag
 * and writes as a delete followed by an insert for each customer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using ReadExcel.CSharp.BusinessApplications.Common;
using ReadExcel.CSharp.BusinessObjects.Fanli;
using ReadExcel.CSharp.helper;
using ReadExcel.CSharp.utils;

namespace ReadExcel.CSharp.BusinessApplications.Fanli
{
    /// <summary>
    /// 存货与客户返利明细（sm_fanli_detailcfg）与返利参与客户（sm_fanli_bpcfg）
    /// </summary>
    public class FanliDetailConfigApp : TPlusSystemApplication
    {
        /// <summary>
        /// 执行存储过程 按返利关系与参与客户重新生成返利明细
        /// </summary>
        public bool ExecuteStoreProcduce_GetFanliDetailDatas(DateTime StartDate, DateTime EndDate, DateTime BizDate)
        {
            return ExecuteStoreProcduce("U_FANLI_GET_DETAIL_CONFIG_DATA", StartDate, EndDate, BizDate);
        }

        /// <summary>
        /// 执行存储过程 只补充尚无明细的存货与客户，已有明细保持不变
        /// </summary>
        public bool ExecuteStoreProcduce_UpgradeGetFanliDetailDatas(DateTime StartDate, DateTime EndDate, DateTime BizDate)
        {
            return ExecuteStoreProcduce("U_FANLI_UPGRADE_GET_DETAIL_CONFIG_DATA", StartDate, EndDate, BizDate);
        }

        /// <summary>
        /// The three dates are passed as parameters. The first cell of the first result row is read
        /// as a status, where 0 means success, and a procedure that returns no rows also counts as
        /// success.
        /// </summary>
        private bool ExecuteStoreProcduce(string procName, DateTime StartDate, DateTime EndDate, DateTime BizDate)
        {
            SqlHelper sqlHelper = new SqlHelper(CompanyDBConnectionString, 180);
            // Only the procedure name is formatted into the text, because a name cannot be
            // supplied as a SqlParameter; the date values stay parameters.
            string sSql = string.Format("EXECUTE [dbo].[{0}] @StartDate, @EndDate, @BizDate ", procName);
            DataTable dt = sqlHelper.GetDataTable(sSql, new SqlParameter("@StartDate", StartDate),
                new SqlParameter("@EndDate", EndDate), new SqlParameter("@BizDate", BizDate));
            if (dt.Rows.Count > 0)
            {
                // Example: a first cell of "0" gives true, while "1" or "-1" gives false. A
                // non-numeric value makes Convert.ToInt32 throw FormatException.
                return Convert.ToInt32(dt.Rows[0][0].ToString()) == 0;
            }
            return true;
        }

        /// <summary>
        /// 按存货编码、客户（编码或名称）、客户类别查询返利明细，空条件不参与过滤
        /// </summary>
        public IList<FanliDetailConfigData> GetListsForSearch(string cInvCode, string cBP, string cBPGroupCode)
        {
            // Each non-blank filter appends an "and" clause after the fixed "where 1=1" together
            // with its parameter. Any combination of filters, including none, therefore yields
            // valid SQL.
            string conditionStrings = string.Empty;
            var parameters = new List<SqlParameter>();
            if (!string.IsNullOrWhiteSpace(cInvCode))
            {
                // The trimmed text is matched anywhere in the code; for example, "A01" finds both
                // "A01" and "XA012".
                conditionStrings += " and cInvCode like '%' + @cInvCode + '%' ";
                parameters.Add(new SqlParameter("@cInvCode", cInvCode.Trim()));
            }
            if (!string.IsNullOrWhiteSpace(cBP))
            {
                conditionStrings += " and (cBPCode like '%' + @cBP + '%' or cBPName like '%' + @cBP + '%') ";
                parameters.Add(new SqlParameter("@cBP", cBP.Trim()));
            }
            if (!string.IsNullOrWhiteSpace(cBPGroupCode))
            {
                conditionStrings += " and cBPGroupCode = @cBPGroupCode ";
                // The class code is matched exactly and, unlike the other two filters, it is not
                // trimmed.
                parameters.Add(new SqlParameter("@cBPGroupCode", cBPGroupCode));
            }
            var sqlHelper = new SqlHelper(CompanyDBConnectionString, 120);
            var sql = string.Format("select * from [{0}] where 1=1 {1} order by cInvCode, cBPCode ", FanliDetailConfigData.TableName, conditionStrings);
            var datas = new DataSetConvertor<FanliDetailConfigData>().ConvertToModel(sqlHelper.GetDataTable(sql, parameters.ToArray()));
            // Rows read from the table are existing records, so both grid-state flags are cleared.
            datas.ForEach(c => { c.bIsNew = false; c.bIsDelete = false; });
            return datas;
        }

        /// <summary>
        /// 保存修改与删除的明细；有校验错误时按行返回，不写入任何数据
        /// </summary>
        public bool SaveDatas(List<FanliDetailConfigData> datas, out List<KeyValuePair<string, string>> errorlists)
        {
            // errorlists is always created, so callers can read it on either result. Its keys are
            // zero-based row indexes held as strings.
            errorlists = new List<KeyValuePair<string, string>>();
            var batchs = new List<BatchSql4MSSQL>();
            for (int i = 0; i < datas.Count; i++)
            {
                string msg = null;
                // Rows marked for deletion skip validation. Every row still gets a statement, but
                // none runs until all rows pass.
                if (!datas[i].bIsDelete && !datas[i].CheckData(out msg))
                {
                    errorlists.Add(new KeyValuePair<string, string>(i.ToString(), msg));
                }
                batchs.Add(MakeupSql(datas[i]));
            }
            // Nothing is written when any row fails validation.
            if (errorlists.Count > 0)
            {
                return false;
            }
            var sqlHelper = new SqlHelper(CompanyDBConnectionString, 120);
            // Success means BatchExecuteNonQuery4MSSQL returned more than zero. Otherwise a single
            // failure entry is added under key "0".
            if (sqlHelper.BatchExecuteNonQuery4MSSQL(batchs) > 0)
            {
                return true;
            }
            errorlists.Add(new KeyValuePair<string, string>("0", "执行保存失败！"));
            return false;
        }

        /// <summary>
        /// 组装Sql：删除按cDocUUID，其余为修改，版本号加1
        /// </summary>
        private BatchSql4MSSQL MakeupSql(FanliDetailConfigData data)
        {
            var batch = new BatchSql4MSSQL();
            // A delete needs only the key. Every other row becomes an UPDATE keyed by cDocUUID
            // that changes only the activation, date range, basis, value and audit columns.
            if (data.bIsDelete)
            {
                batch.SqlString = "delete from [dbo].[sm_fanli_detailcfg] where [cDocUUID] = @cDocUUID";
                batch.SqlPrams = new[] { new SqlParameter("@cDocUUID", data.cDocUUID) };
                return batch;
            }
            batch.SqlString = @"UPDATE [dbo].[sm_fanli_detailcfg]
   SET [bIsActivated]   = @bIsActivated 
      ,[dActStartDate]  = @dActStartDate
      ,[dActEndDate]    = @dActEndDate 
      ,[cFanliBasis]    = @cFanliBasis 
      ,[cFanliValue]    = @cFanliValue 
      ,[cUpdate]        = @cUpdate 
      ,[dUpdate]        = @dUpdate 
      ,[iDocVer]        = @iDocVer      
 WHERE cDocUUID = @cDocUUID;";
            // cUpdate and dUpdate are stamped here from the session user and the current time
            // rather than taken from the object. iDocVer is written as the loaded version plus
            // one, so 3 becomes 4.
            batch.SqlPrams = new[] {
                new SqlParameter("@bIsActivated", data.bIsActivated),
                new SqlParameter("@dActStartDate", data.dActStartDate),
                new SqlParameter("@dActEndDate", data.dActEndDate),
                new SqlParameter("@cFanliBasis", data.cFanliBasis),
                new SqlParameter("@cFanliValue", data.cFanliValue),
                new SqlParameter("@cUpdate", TPlusAccountSession.GetTPAccountSession().Name),
                new SqlParameter("@dUpdate", DateTime.Now),
                new SqlParameter("@iDocVer", data.iDocVer + 1),
                new SqlParameter("@cDocUUID", data.cDocUUID) };
            return batch;
        }

        /// <summary>
        /// 获取'客户'下级类别（含其各级子类别，按编码前缀）中的客户及其是否参与返利（未配置视为不参与），
        /// 类别取'客户'的下级类别，与返利关系的客户类别一致
        /// </summary>
        public DataTable GetBusinessPartnerLists(string cBPGroupCode, string cBPName)
        {
            // The join on b.code like g.code + '%' links each customer to every class whose code
            // prefixes its own class code. The where clause then keeps only classes directly under
            // the class named '客户', so a customer in class 0101 is listed under 01. The left join
            // with isnull turns customers that have no sm_fanli_bpcfg row into 'N'.
            var sql = @"select isnull(c.bIsActivated, 'N') as bIsActivated, a.code as cBPCode, a.name as cBPName, g.code as cBPGroupCode, g.name as cBPGroupName
from AA_Partner a join AA_PartnerClass b on b.id = a.idpartnerclass join AA_PartnerClass g on b.code like g.code + '%'
left join sm_fanli_bpcfg c on c.cBPCode = a.code
where g.idparent in (select id from AA_PartnerClass where name = '客户' ) ";
            var parameters = new List<SqlParameter>();
            if (!string.IsNullOrWhiteSpace(cBPGroupCode))
            {
                // Matches the upper class code exactly, so choosing 01 also includes customers of
                // 0101 and 010101.
                sql += " and g.code = @cBPGroupCode ";
                parameters.Add(new SqlParameter("@cBPGroupCode", cBPGroupCode));
            }
            if (!string.IsNullOrWhiteSpace(cBPName))
            {
                sql += " and (a.code like '%' + @cBPName + '%' or a.name like '%' + @cBPName + '%') ";
                parameters.Add(new SqlParameter("@cBPName", cBPName.Trim()));
            }
            var sqlHelper = new SqlHelper(CompanyDBConnectionString, 120);
            var dt = sqlHelper.GetDataTable(sql + " order by a.code ", parameters.ToArray());
            // 表格勾选用的布尔列，保存时换回'Y'/'N'
            dt.Columns.Add("bJoin", typeof(bool));
            // A row is ticked only when bIsActivated equals FLAG_YES. 'N', any other value and
            // DBNull all give false.
            foreach (DataRow dr in dt.Rows)
            {
                dr["bJoin"] = ConstStrings.FLAG_YES.Equals(dr["bIsActivated"]);
            }
            return dt;
        }

        /// <summary>
        /// 保存返利参与客户（bJoin为勾选）：每个客户先删除原配置，再写入当前选择
        /// </summary>
        public bool SaveBusinessPartnerConfig(DataTable dt)
        {
            var batchs = new List<BatchSql4MSSQL>();
            string[] cols = { "cBPCode", "cBPName", "cBPGroupCode", "cBPGroupName", "bIsActivated" };
            // Every row of the table is written, not only the changed ones. Saving a filtered list
            // therefore touches only the customers shown.
            foreach (DataRow dr in dt.Rows)
            {
                // Writes the flag back into the row so the insert below reads it through cols.
                // bJoin holds a bool because GetBusinessPartnerLists sets it for every row.
                dr["bIsActivated"] = (bool)dr["bJoin"] ? ConstStrings.FLAG_YES : ConstStrings.FLAG_NO;
                batchs.Add(new BatchSql4MSSQL { SqlString = "delete from [dbo].[sm_fanli_bpcfg] where [cBPCode] = @cBPCode",
                    SqlPrams = new[] { new SqlParameter("@cBPCode", dr["cBPCode"]) } });
                batchs.Add(new BatchSql4MSSQL { SqlString = "insert into [dbo].[sm_fanli_bpcfg] ([cBPCode], [cBPName], [cBPGroupCode], [cBPGroupName], [bIsActivated]) values (@cBPCode, @cBPName, @cBPGroupCode, @cBPGroupName, @bIsActivated)",
                    SqlPrams = cols.Select(c => new SqlParameter("@" + c, dr[c])).ToArray() });
            }
            var sqlHelper = new SqlHelper(CompanyDBConnectionString, 120);
            // Because each insert is preceded by a delete of the same cBPCode, a customer keeps
            // one sm_fanli_bpcfg row even if it appears twice in the table.
            return sqlHelper.BatchExecuteNonQuery4MSSQL(batchs) > 0;
        }
    }
}
