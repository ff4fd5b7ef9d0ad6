/*
 * Reads and writes rebate configuration rows in the company database, using the base class's
 * connection strings and EscapeSql. The query methods build a WHERE fragment from an inventory
 * code and hand it to GetLists or GetInventoryLists, which append it after "where 1=1". SaveDatas
 * checks each row with CheckData and turns each into a delete, insert or update through MakeupSql
 * according to bIsDelete and bIsNew. It runs the statements through SqlHelper's batch call only
 * when no row failed the check. Because the company connection string reads the account session,
 * that session must be set before any method here runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using ReadExcel.CSharp.helper;
using System.Data;
using ReadExcel.CSharp.BusinessObjects.Fanli;
using ReadExcel.CSharp.utils;
using ReadExcel.CSharp.BusinessApplications.Common;
namespace ReadExcel.CSharp.BusinessApplications.Fanli
{
    public class FanliBasicConfigApp : TPlusSystemApplication
    {   
        /// <summary>
        /// 获取客户分类数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllPartnerClassData()
        {
            var conString = CompanyDBConnectionString;
            var sqlHelper = new SqlHelper(conString, 120);
            // Only direct children of classes named 客户 are returned; if several classes carry that
            // name, the children of each are included.
            var sql = "select code, name from AA_PartnerClass where idparent in (select id from AA_PartnerClass where name = '客户' ) ";
            return sqlHelper.GetDataTable(sql);
        }

        /// <summary>
        /// 返回转化后的数据 -用于页面表格
        /// </summary>
        /// <param name="cInvCode"></param>
        /// <param name="isLike"></param>
        /// <returns></returns>
        public IList<FanliBasicConfigData> GetListsByItemCodeForList(string cInvCode, bool isLike = true)
        {
            var datas = new DataSetConvertor<FanliBasicConfigData>().ConvertToModel(GetListsByItemCode(cInvCode, isLike));
            // Select is used here only for its assignment side effect, and ToList forces the lazy
            // query to run. Every loaded item is thereby marked neither new nor deleted, so
            // MakeupSql later treats it as an update.
            datas.Select(c => c.bIsNew = false).ToList();
            datas.Select(c => c.bIsDelete = false).ToList();
            return datas;
        }

        /// <summary>
        /// 根据存货编码获取返利数据-推荐
        /// </summary>
        /// <param name="cInvCode"></param>
        /// <param name="isLike"></param>
        /// <returns></returns>
        public DataTable GetListsByItemCode(string cInvCode, bool isLike = true)
        {
            // With isLike the code may appear anywhere, e.g. AB finds XABY; otherwise it must
            // match exactly. EscapeSql keeps quotes from closing the literal, but % and _ in the
            // code still act as LIKE wildcards.
            var whereStr = isLike ? string.Format(" and cInvCode like '%{0}%' ", EscapeSql(cInvCode)) : string.Format(" and cInvCode = '{0}' ", EscapeSql(cInvCode));
            return GetLists(whereStr);
        }

        /// <summary>
        /// 获取返利配置数据
        /// </summary>
        /// <param name="conditionStrings"></param>
        /// <returns></returns>
        public DataTable GetLists(string conditionStrings = "")
        {
            var conString = CompanyDBConnectionString;
            var sqlHelper = new SqlHelper(conString, 120);
            // conditionStrings goes in verbatim after "where 1=1", so it must be empty or begin
            // with " and "; empty returns every row.
            var sql = string.Format("select * from [{0}] where 1=1 {1} ", FanliBasicConfigData.TableName, conditionStrings);
            return sqlHelper.GetDataTable(sql);
        }

        /// <summary>
        /// 获取存货明细列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetInventoryLists(string conditionString = "")
        {
            var conString = CompanyDBConnectionString;
            var sqlHelper = new SqlHelper(conString, 120);
            // Only activated rows ('Y') are listed, as distinct code and name pairs sorted by
            // code, then name.
            var sql = string.Format("select distinct cInvCode, cInvName from [{0}] where 1=1 and bIsActivated = 'Y' {1} order by cInvCode asc, cInvName asc ", FanliBasicConfigData.TableName, conditionString);
            return sqlHelper.GetDataTable(sql);
        }

        /// <summary>
        /// 根据存货编码查询存货明细数据
        /// </summary>
        /// <param name="cInvCode"></param>
        /// <param name="isLike"></param>
        /// <returns></returns>
        public DataTable GetInventoryListsByItemCode(string cInvCode, bool isLike = true)
        {
            // This LIKE matches the prefix only, so AB finds ABC but not XAB, unlike the contains
            // match in GetListsByItemCode.
            var whereStr = isLike ? string.Format(" and cInvCode like '{0}%' ", EscapeSql(cInvCode)) : string.Format(" and cInvCode = '{0}' ", EscapeSql(cInvCode));
            return GetInventoryLists(whereStr);
        }

        /// <summary>
        /// 查询Tplus存货编码
        /// </summary>
        /// <param name="cInvCode"></param>
        /// <param name="isLike"></param>
        /// <returns></returns>
        public DataTable GetTplusInventoryListsByItemCode(string cInvCode, bool isLike = true)
        {
            var sql = @"select distinct a.code as cInvCode, a.name as cInvName, b.code as cInvClsCode, b.name as cInvClsName from AA_Inventory a
left join AA_InventoryClass b on b.id = a.idinventoryclass WHERE 1=1 ";
            // In like mode the code matches by prefix or the name contains the text; in exact mode
            // either the code or the name equals it. The left join keeps items that have no class,
            // with null class columns.
            var whereStr = isLike ? string.Format(" and ( a.code like '{0}%' OR a.name like '%{0}%' ) ", EscapeSql(cInvCode)) : string.Format(" and ( a.code = '{0}' OR a.name = '{0}' ) ", EscapeSql(cInvCode));
            var conString = CompanyDBConnectionString;
            var sqlHelper = new SqlHelper(conString, 120);
            return sqlHelper.GetDataTable(sql + whereStr);
        }


        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="errorlists"></param>
        /// <returns></returns>
        public bool SaveDatas(List<FanliBasicConfigData> datas, out List<KeyValuePair<string, string>> errorlists)
        {
            // errorlists is always assigned, so the caller receives a list even when the method
            // returns true.
            errorlists = new List<KeyValuePair<string, string>>();
            try
            {
                var batchs = new List<BatchSql4MSSQL>();

                //数据校验
                foreach (var data in datas)
                {
                    string msg = null;
                    if (!data.CheckData(out msg))
                    {
                        // The key is the row's position from IndexOf, which gives the first
                        // matching index, so the same object listed twice reports its first
                        // position. The loop goes on after a failure so that every invalid row is
                        // collected.
                        errorlists.Add(new KeyValuePair<string, string>(datas.IndexOf(data).ToString(), msg));
                    }
                    // SQL is built for invalid rows as well, but the whole batch is discarded once
                    // any error is recorded.
                    batchs.Add(MakeupSql(data));
                }

                //判断错误信息数量
                if(errorlists.Count > 0)
                {
                    return false;
                }

                var conString = CompanyDBConnectionString;
                var sqlHelper = new SqlHelper(conString, 120);
                // Any positive affected-row total from the batch counts as success, even if some
                // statements matched no row.
                var rows = sqlHelper.BatchExecuteNonQuery4MSSQL(batchs);
                if(rows > 0)
                {
                    return true;
                }

                //如果到此位置,那么可以确认数据插入失败
                errorlists.Add(new KeyValuePair<string, string>("0", "执行插入失败！"));

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return false;
        }

        /// <summary>
        /// 组装Sql
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private BatchSql4MSSQL MakeupSql(FanliBasicConfigData data)
        {
            var batch = new BatchSql4MSSQL();
            var sql = string.Empty;
            var sqlPramters = new List<SqlParameter>();

            //标记是否删除
            if (data.bIsDelete)
            {
                sql = "delete from [dbo].[sm_fanli_basiccfg] where [cDocUUID] = @cDocUUID";
                sqlPramters.Add(new SqlParameter("@cDocUUID", data.cDocUUID));
            }
            //标记是否新增
            else if (data.bIsNew)
            {
                sql = @"INSERT INTO [dbo].[sm_fanli_basiccfg]
           ([cInvCode]
           ,[cInvName]
           ,[cDocType]
           ,[cDocUUID]
           ,[bIsActivated]
           ,[dActStartDate]
           ,[dActEndDate]
           ,[cBPGroupCode]
           ,[cBPGroupName]
           ,[cFanliBasis]
           ,[cFanliValue]
           ,[bIsLock]
           ,[cCreate]
           ,[dCreate]
           ,[cUpdate]
           ,[dUpdate]
           ,[iDocVer])
     VALUES
           (@cInvCode 
           ,@cInvName 
           ,@cDocType 
           ,@cDocUUID 
           ,@bIsActivated 
           ,@dActStartDate 
           ,@dActEndDate 
           ,@cBPGroupCode 
           ,@cBPGroupName 
           ,@cFanliBasis 
           ,@cFanliValue 
           ,@bIsLock 
           ,@cCreate 
           ,@dCreate 
           ,@cUpdate 
           ,@dUpdate 
           ,@iDocVer       
        );";
                // The parameter order follows the VALUES list; all seventeen columns come straight
                // from the data object.
                sqlPramters.Add(new SqlParameter("@cInvCode", data.cInvCode));
                sqlPramters.Add(new SqlParameter("@cInvName", data.cInvName));
                sqlPramters.Add(new SqlParameter("@cDocType", data.cDocType));
                sqlPramters.Add(new SqlParameter("@cDocUUID", data.cDocUUID));
                sqlPramters.Add(new SqlParameter("@bIsActivated", data.bIsActivated));
                sqlPramters.Add(new SqlParameter("@dActStartDate", data.dActStartDate));
                sqlPramters.Add(new SqlParameter("@dActEndDate", data.dActEndDate));
                sqlPramters.Add(new SqlParameter("@cBPGroupCode", data.cBPGroupCode));
                sqlPramters.Add(new SqlParameter("@cBPGroupName", data.cBPGroupName));
                sqlPramters.Add(new SqlParameter("@cFanliBasis", data.cFanliBasis));
                sqlPramters.Add(new SqlParameter("@cFanliValue", data.cFanliValue));
                sqlPramters.Add(new SqlParameter("@bIsLock", data.bIsLock));
                sqlPramters.Add(new SqlParameter("@cCreate", data.cCreate));
                sqlPramters.Add(new SqlParameter("@dCreate", data.dCreate));
                sqlPramters.Add(new SqlParameter("@cUpdate", data.cUpdate));
                sqlPramters.Add(new SqlParameter("@dUpdate", data.dUpdate));
                sqlPramters.Add(new SqlParameter("@iDocVer", data.iDocVer));
            }
            else
            {
                // The update is keyed on cDocUUID and leaves cDocType, cCreate and dCreate
                // unchanged.
                sql = @"UPDATE [dbo].[sm_fanli_basiccfg]
   SET [cInvCode]       = @cInvCode 
      ,[cInvName]       = @cInvName 
      ,[bIsActivated]   = @bIsActivated 
      ,[dActStartDate]  = @dActStartDate
      ,[dActEndDate]    = @dActEndDate 
      ,[cBPGroupCode]   = @cBPGroupCode 
      ,[cBPGroupName]   = @cBPGroupName 
      ,[cFanliBasis]    = @cFanliBasis 
      ,[cFanliValue]    = @cFanliValue 
      ,[bIsLock]        = @bIsLock 
      ,[cUpdate]        = @cUpdate 
      ,[dUpdate]        = @dUpdate 
      ,[iDocVer]        = @iDocVer      
 WHERE cDocUUID = @cDocUUID;";
                sqlPramters.Add(new SqlParameter("@cInvCode", data.cInvCode));
                sqlPramters.Add(new SqlParameter("@cInvName", data.cInvName));
                sqlPramters.Add(new SqlParameter("@bIsActivated", data.bIsActivated));
                sqlPramters.Add(new SqlParameter("@dActStartDate", data.dActStartDate));
                sqlPramters.Add(new SqlParameter("@dActEndDate", data.dActEndDate));
                sqlPramters.Add(new SqlParameter("@cBPGroupCode", data.cBPGroupCode));
                sqlPramters.Add(new SqlParameter("@cBPGroupName", data.cBPGroupName));
                sqlPramters.Add(new SqlParameter("@cFanliBasis", data.cFanliBasis));
                sqlPramters.Add(new SqlParameter("@cFanliValue", data.cFanliValue));
                sqlPramters.Add(new SqlParameter("@bIsLock", data.bIsLock));
                sqlPramters.Add(new SqlParameter("@cUpdate", data.cUpdate));
                sqlPramters.Add(new SqlParameter("@dUpdate", data.dUpdate));
                // The version is stored one higher than the loaded value, e.g. a row read with
                // iDocVer 3 is written with 4. The WHERE clause does not compare the old version.
                sqlPramters.Add(new SqlParameter("@iDocVer", data.iDocVer + 1));
                sqlPramters.Add(new SqlParameter("@cDocUUID", data.cDocUUID));
            }
            // The statement text and its parameters travel together so BatchExecuteNonQuery4MSSQL
            // can run each one with its own values.
            batch.SqlString = sql;
            batch.SqlPrams = sqlPramters.ToArray();
            return batch;
        }


        /// <summary>
        /// 执行存储过程 找到未设置的返利数据
        /// </summary>
        /// <returns></returns>
        public DataTable StoreProceduce_Check_No_Basic_Datas(string cInvCode = "")
        {
            var conString = CompanyDBConnectionString;
            var sqlHelper = new SqlHelper(conString, 120);
            // The code is passed to the procedure as one escaped, quoted argument, and the
            // procedure's result set comes back as the table.
            var sql = string.Format("EXECUTE [U_FANLI_CHECK_NO_BASIC_DATA] '{0}' ", EscapeSql(cInvCode));
            return sqlHelper.GetDataTable(sql);
        }

    }
}
