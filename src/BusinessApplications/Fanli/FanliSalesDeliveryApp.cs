/*
 * Reads and writes rebate data for sales deliveries in the company database, whose connection
 * string comes from the base class; each method opens its own SqlHelper. Search methods pass ' AND
 * ...' fragments to GetListsWithParameters, which appends them to 'where 1=1', so each fragment
 * must begin with AND and name only parameters supplied with it. Stored-procedure wrappers read
 * the first cell of the first result row as a status code and turn it into a bool, and treat an
 * empty result as success. SaveDatas checks each line and builds one insert, update or delete per
 * line plus one header update per docUUID. It sends them through a single batch call only when
 * every check passed.
 */
using ReadExcel.CSharp.BusinessApplications.Common;
using ReadExcel.CSharp.BusinessObjects.Fanli.SalesDelivery;
using ReadExcel.CSharp.helper;
using ReadExcel.CSharp.utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

namespace ReadExcel.CSharp.BusinessApplications.Fanli
{
    /// <summary>
    /// Holds no fields of its own, so every call is independent and reads the connection string
    /// from TPlusSystemApplication each time.
    /// </summary>
    public class FanliSalesDeliveryApp : TPlusSystemApplication
    {
        /// <summary>
        /// Returns false when the procedure's first cell is above zero and true otherwise, so 0 and
        /// -1 both give true. A call that returns no rows also gives true.
        /// </summary>
        public bool ExecuteGetSalesDelivery(DateTime StartDate , DateTime EndDate)
        {
            try
            {
                // Both dates become yyyy-MM-dd text that is placed straight into the EXEC string,
                // so their time of day is dropped.
                string sStartDate = StartDate.ToString("yyyy-MM-dd");
                string sEndDate = EndDate.ToString("yyyy-MM-dd");

                string sDBConnectionString = base.CompanyDBConnectionString;

                // Uses a 120-second timeout, while the parameterised call to the same procedure
                // uses 180.
                SqlHelper sqlHelper = new SqlHelper(sDBConnectionString, 120);
                string sSql = string.Format("EXEC U_FANLI_GET_APPROVED_SALEDELIVERY_BYDATE '{0}', '{1}' ", sStartDate, sEndDate);
                System.Data.DataTable dt = sqlHelper.ExecuteDataTable(sSql);
                if(dt.Rows.Count > 0)
                {
                    // The cell goes through ToString before parsing, so a DBNull turns into an
                    // empty string, on which Convert.ToInt32 throws FormatException.
                    int iResult = Convert.ToInt32(dt.Rows[0][0].ToString());
                    if (iResult>0)
                        return false;
                    else return true;
                }
                return true;   //如果查询不到合适的发货则索性也同样返回true 即该事件完成
            }
            catch (Exception ex)
            {
                // Any database or parse error reaches the caller instead of turning into false.
                throw ex;
            }
           
        }

        /// <summary>
        /// Matches the code exactly. A null code is sent as an empty string, so it finds only rows
        /// whose tp_ref_doccode is empty. DataSetConvertor maps the rows into SaleDeliveryMain
        /// models.
        /// </summary>
        public  List<SaleDeliveryMain> GetListsBySingle(string SaleDeliveryCode)
        {
            string conditionStrings = " AND tp_ref_doccode = @SaleDeliveryCode ";
            DataTable dt = GetListsWithParameters(conditionStrings, new SqlParameter[] { new SqlParameter("@SaleDeliveryCode", SaleDeliveryCode ?? string.Empty) });
            List<SaleDeliveryMain> rltLists = new DataSetConvertor<SaleDeliveryMain>().ConvertToModel(dt);
            return rltLists;
        }

        public DataTable GetListsByDate(DateTime Start, DateTime End, bool IsCreateFanli)
        {
            // Start and End go as datetime parameters and keep their time parts. The upper bound
            // therefore includes only rows up to that exact moment. IsCreateFanli maps to the flag
            // values Y and N.
            string conditionStrings = string.Format(" AND voucherdate >= @Start AND voucherdate <= @End and tp_back_flag = '{0}' ", IsCreateFanli ? ConstStrings.FLAG_YES : ConstStrings.FLAG_NO);
            return GetListsWithParameters(conditionStrings, new SqlParameter[] { new SqlParameter("@Start", Start), new SqlParameter("@End", End) });
        }

        /// <summary>
        /// Each non-blank filter adds one AND clause and its parameter. Blank or whitespace-only
        /// filters are skipped, so with every filter blank the whole table comes back.
        /// </summary>
        public DataTable GetListsForSearch(string SaleDeliveryCode, string Start, string End, string BusinessType, string IsBackFlag, string DocStuats)
        {
            string conditionStrings = string.Empty;
            List<SqlParameter> parameters = new List<SqlParameter>();
            //发货单
            if(!string.IsNullOrWhiteSpace(SaleDeliveryCode))
            {
                // Substring match built on the server, so '123' matches 'SD00123A'. Any % or _ in
                // the input also acts as a wildcard.
                conditionStrings += " and [tp_ref_doccode] like '%' + @SaleDeliveryCode + '%' ";
                parameters.Add(new SqlParameter("@SaleDeliveryCode", SaleDeliveryCode));
            }
            //开始日期
            if (!string.IsNullOrWhiteSpace(Start))
            {
                conditionStrings += " and [voucherdate] >= @Start ";
                // Start and End stay strings here, unlike in GetListsByDate, so the server has to
                // convert the text when comparing it with voucherdate.
                parameters.Add(new SqlParameter("@Start", Start));
            }
            //结束日期
            if (!string.IsNullOrWhiteSpace(End))
            {
                conditionStrings += " and [voucherdate] <= @End ";
                parameters.Add(new SqlParameter("@End", End));
            }
            //业务类型
            if (!string.IsNullOrWhiteSpace(BusinessType))
            {
                conditionStrings += " and [idbusinesstype] = @BusinessType ";
                parameters.Add(new SqlParameter("@BusinessType", BusinessType));
            }
            //备货是否标记已关联
            if (!string.IsNullOrWhiteSpace(IsBackFlag))
            {
                // IsBackFlag is compared as given, so the caller must pass the same Y/N values
                // that GetListsByDate takes from ConstStrings.
                conditionStrings += " and [tp_back_flag] = @IsBackFlag ";
                parameters.Add(new SqlParameter("@IsBackFlag", IsBackFlag));
            }
            //单据状态
            if (!string.IsNullOrWhiteSpace(DocStuats))
            {
                conditionStrings += " and [cDocStuats] = @DocStuats ";
                parameters.Add(new SqlParameter("@DocStuats", DocStuats));
            }
            return GetListsWithParameters(conditionStrings, parameters.ToArray());
        }

        /// <summary>
        /// conditionStrings goes into the query text as it is, with no parameters, so any values
        /// must already be written into it. The default empty string returns every row.
        /// </summary>
        public DataTable GetLists(string conditionStrings = "")
        {
            return GetListsWithParameters(conditionStrings, new SqlParameter[] { });
        }

        /// <summary>
        /// Shared query builder: selects every column of the SaleDeliveryMain table. 'where 1=1'
        /// lets any number of ' AND ...' fragments follow, or none.
        /// </summary>
        private DataTable GetListsWithParameters(string conditionStrings, SqlParameter[] parameters)
        {
            string sDBConnectionString = base.CompanyDBConnectionString;
            SqlHelper sqlHelper = new SqlHelper(sDBConnectionString, 120);
            string sSql = string.Format("select * from [{0}] where 1=1 {1} ", SaleDeliveryMain.TableName, conditionStrings);
            return sqlHelper.GetDataTable(sSql, parameters);
        }

        /// <summary>
        /// 根据发货单类型获取返利的发货单业务类型
        /// </summary>
        /// <returns></returns>
        public IList<KeyValuePair<string, string>> GetBusinessTypeInSalesOrder()
        {
            // The list always starts with an empty key labelled as 'all'. Choosing it passes a
            // blank BusinessType to GetListsForSearch, which then applies no business-type filter.
            List<KeyValuePair<string, string>> rlt = new List<KeyValuePair<string, string>>();
            rlt.Add(new KeyValuePair<string, string>("", "全部"));
            string sDBConnectionString = base.CompanyDBConnectionString;
            SqlHelper sqlHelper = new SqlHelper(sDBConnectionString, 120);
            // Offers only business types that some row in sa_saledelivery already uses. DISTINCT
            // keeps each id and name pair once.
            string sSql = "select distinct id, name from AA_BusiType where id in (select idbusinesstype from sa_saledelivery )";
            DataTable dt = sqlHelper.GetDataTable(sSql, new SqlParameter[] { });
            if(dt.Rows.Count > 0)
            {
                List<KeyValuePair<string, string>> templist = dt.Rows.Cast<DataRow>().Select(c => new KeyValuePair<string, string>(c["id"].ToString(), c["name"].ToString())).ToList();
                rlt.AddRange(templist);
            }
            return rlt;
        }


        /// <summary>
        /// Same procedure as ExecuteGetSalesDelivery, but only exactly zero counts as success, so
        /// negative results fail here while they pass there. Dates go as datetime parameters,
        /// without their time of day.
        /// </summary>
        public bool ExecuteStoreProcduce_GetApprovedSaleDeliveryOrder(DateTime StartDate, DateTime EndDate)
        {
            try
            {
                string sDBConnectionString = base.CompanyDBConnectionString;
                SqlHelper sqlHelper = new SqlHelper(sDBConnectionString, 180);
                string sSql = "EXECUTE [dbo].[U_FANLI_GET_APPROVED_SALEDELIVERY_BYDATE] @StartDate, @EndDate ";
                DataTable dt = sqlHelper.GetDataTable(sSql, new SqlParameter[] { new SqlParameter("@StartDate", StartDate.Date), new SqlParameter("@EndDate", EndDate.Date) });
                if (dt.Rows.Count > 0)
                {
                    // Reads the first cell in the same way as ExecuteGetSalesDelivery, so a DBNull
                    // there throws instead of returning a result.
                    int iResult = Convert.ToInt32(dt.Rows[0][0].ToString());
                    if (iResult == 0)
                        return true;
                    else return false;
                }
                return true;   //如果查询不到合适的发货则索性也同样返回true 即该事件完成
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Runs the rebate amount computation for one document and date range. A first cell of 0,
        /// or no rows at all, gives true. Any other code gives false, with ErrorMessage read from
        /// the second column of that row, so on failure the procedure must return at least two
        /// columns.
        /// </summary>
        public bool ExecuteStoreProcduce_Compute_Fanli_Amount(string DocUUID, DateTime StartDate, DateTime EndDate, string CurrentUserID, out string ErrorMessage)
        {
            try
            {
                // Set first so the out parameter has a value on every path that returns.
                ErrorMessage = string.Empty;

                string sDBConnectionString = base.CompanyDBConnectionString;
                SqlHelper sqlHelper = new SqlHelper(sDBConnectionString, 180);
                string sSql = "EXECUTE [dbo].[U_FANLI_COMPUTE_AMMOUNT] @DocUUID, @StartDate, @EndDate, @CurrentUserID ";
                // A null DocUUID or user ID is sent as an empty string, and both dates are cut to
                // midnight by .Date.
                SqlParameter[] parameters = new SqlParameter[] {
                    new SqlParameter("@DocUUID", DocUUID ?? string.Empty),
                    new SqlParameter("@StartDate", StartDate.Date),
                    new SqlParameter("@EndDate", EndDate.Date),
                    new SqlParameter("@CurrentUserID", CurrentUserID ?? string.Empty)
                };
                DataTable dt = sqlHelper.GetDataTable(sSql, parameters);
                if (dt.Rows.Count > 0)
                {
                    int iResult = Convert.ToInt32(dt.Rows[0][0].ToString());
                    if (iResult == 0)
                        return true;
                    else
                    {
                        ErrorMessage = dt.Rows[0][1].ToString();
                        return false;
                    }
                        
                }
                return true;   //如果查询不到合适的发货则索性也同样返回true 即该事件完成
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region 发货单明细

        /// <summary>
        /// 根据发货单主表UUID 查询发货单所对应的发货单明细lines
        /// </summary>
        /// <param name="selected_uuid"></param>
        /// <returns></returns>
        public DataTable GetSaleDeliveryItemsBySingle(string selected_uuid)
        {
            try
            {
                string sDBConnectionString = base.CompanyDBConnectionString;
                SqlHelper sqlHelper = new SqlHelper(sDBConnectionString, 120);
                string conditionStrings = " AND docUUID = @docUUID ";
                // Lines come back in ascending id order. A null uuid becomes an empty string and
                // matches only lines with an empty docUUID.
                string sSql = string.Format("select * from [{0}] where 1=1 {1} {2}", SaleDeliveryLine1.TableName, conditionStrings, "order by id asc ");
                return sqlHelper.GetDataTable(sSql, new SqlParameter[] { new SqlParameter("@docUUID", selected_uuid ?? string.Empty) });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 根据发货单主表UUID 查询发货单所对应的发货单明细lines  MODEL 方式返回
        /// </summary>
        /// <param name="selected_uuid"></param>
        /// <returns></returns>
        public IList<SaleDeliveryLine1> List_GetSaleDeliveryItemsBySingle(string selected_uuid)
        {
            // Reuses the DataTable query and maps its rows into SaleDeliveryLine1 models.
            DataTable dt = GetSaleDeliveryItemsBySingle(selected_uuid);
            List<SaleDeliveryLine1> rlt = new DataSetConvertor<SaleDeliveryLine1>().ConvertToModel(dt);
            // The Select runs only because ToList forces it. It sets bIsNew to false on every
            // loaded line, so MakeupSql later turns these lines into UPDATE statements rather than
            // INSERTs.
            rlt.Select(c => c.bIsNew = false).ToList();
            return rlt;
        }

        /// <summary>
        /// 返利发货单编辑保存时，仅保存返利相关变量
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="errorlists"></param>
        /// <returns></returns>
        public bool SaveDatas(List<SaleDeliveryLine1> datas, out List<KeyValuePair<string, string>> errorlists)
        {
            // Created before the try block, so the caller gets a list back even when the method
            // returns false.
            errorlists = new List<KeyValuePair<string, string>>();
            try
            {
                List<BatchSql4MSSQL> sqlbatchs = new List<BatchSql4MSSQL>();
                foreach (SaleDeliveryLine1 data in datas)
                {
                    string sError = null; //如果有任何检查不符的环节则记录到错误信息中
                    if (!data.CheckData(out sError))
                        errorlists.Add(new KeyValuePair<string, string>(datas.IndexOf(data).ToString(), sError));
                    sqlbatchs.Add(MakeupSql(data));
                }
                //需要对主表记录进行更新
                List<BatchSql4MSSQL> bslists = UpdateMainData(datas);
                if (bslists.Count > 0)
                    sqlbatchs.AddRange(bslists);

                // Every line is checked first so that all errors are reported together. Nothing is
                // sent to the database if any check failed.
                if (errorlists.Count > 0)  //如果出现异常则停止执行并退出
                    return false;

                string sDBConnectionString = base.CompanyDBConnectionString;

                SqlHelper sqlHelper = new SqlHelper(sDBConnectionString, 120);
                // All line and header statements go through one call. Only a positive return
                // counts as success, and anything else adds a failure under key "0".
                int iResult = sqlHelper.BatchExecuteNonQuery4MSSQL(sqlbatchs);
                if (iResult > 0)
                    return true;
                else
                    errorlists.Add(new KeyValuePair<string, string>("0", "执行插入失败！"));
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 根据提交事务的记录修改返利明细的主表
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        private List<BatchSql4MSSQL> UpdateMainData(List<SaleDeliveryLine1> datas)
        {
            // Builds one header UPDATE for each distinct docUUID in datas. Each update records the
            // session user's Name and the local time and raises iDocVer, counting NULL as 0, so a
            // NULL header becomes 1 and a header at 3 becomes 4.
            List<BatchSql4MSSQL> rlt = new List<BatchSql4MSSQL>();
            //修改
            string sSql = @"UPDATE [dbo].[sm_mid_saledelivery] SET
       [cUpdate] = @cUpdate
      ,[dUpdate] = @dUpdate
      ,[iDocVer] = ISNULL(iDocVer, 0) + 1
 WHERE [UUID] = @UUID ;";
            try
            {
                //对提交的返利发货单明细组进行分组，以确定返利发货单主表组
                var SaleDelivery_mid_group = datas.GroupBy(c => c.docUUID);
                foreach (var group_by_docuuid in SaleDelivery_mid_group)
                {
                    BatchSql4MSSQL data = new BatchSql4MSSQL();
                    data.SqlString = sSql;
                    data.SqlPrams = new SqlParameter[]  {
                        new SqlParameter("@cUpdate", TPlusAccountSession.GetTPAccountSession().Name),
                        new SqlParameter("@dUpdate", DateTime.Now),
                        new SqlParameter("@UUID", group_by_docuuid.Key.Trim())
                    };
                    rlt.Add(data);
                }
                return rlt;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 组织发货明细中间表的sql 以及parameters
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private BatchSql4MSSQL MakeupSql(SaleDeliveryLine1 data)
        {
            // Chooses the statement by checking the flags in order. bIsDelete comes before bIsNew,
            // so a new line that is also marked deleted still yields a DELETE by its id. Otherwise
            // bIsNew yields an INSERT, and any other line yields an UPDATE by id.
            BatchSql4MSSQL rlt = new BatchSql4MSSQL();
            string sSql = string.Empty;
            List<SqlParameter> paramsForSql = new List<SqlParameter>();
            //删除
            if (data.bIsDelete)
            {
                sSql = @"delete from [dbo].[sm_mid_saledelivery_lines1] where [id] = @id";
                paramsForSql.Add(new SqlParameter("@id", data.id));
            }
            //新增
            else if (data.bIsNew)
            {
                // id is not in the column list, so its value comes from the table, and it is not
                // read back into data.
                sSql = @"INSERT INTO [dbo].[sm_mid_saledelivery_lines1](
            [tpref_doctype]
           ,[tpref_docid]
           ,[tpref_doclineid]
           ,[docUUID]
           ,[invID]
           ,[unitID]
           ,[invCode]
           ,[invName]
           ,[unitCode]
           ,[unitName]
           ,[whID]
           ,[whCode]
           ,[whName]
           ,[quantity]
           ,[discountPrice]
           ,[taxPrice]
           ,[taxRate]
           ,[discountAmmount]
           ,[taxAmount]
           ,[ref_fl_uuid]
           ,[ref_fl_basis]
           ,[ref_fl_value]
           ,[fl_total_mny]
           ,[fl_adjust_mny]
           ,[fl_exec_date]
           ,[bIsZengPin]
           ,[fl_tax_mny]
           ,[fl_notax_mny]
           ,[fl_tax_rate]
		   ) VALUES (
		    @tpref_doctype
           ,@tpref_docid
           ,@tpref_doclineid
           ,@docUUID
           ,@invID
           ,@unitID
           ,@invCode
           ,@invName
           ,@unitCode
           ,@unitName
           ,@whID
           ,@whCode
           ,@whName
           ,@quantity
           ,@discountPrice
           ,@taxPrice
           ,@taxRate
           ,@discountAmmount
           ,@taxAmount
           ,@ref_fl_uuid
           ,@ref_fl_basis
           ,@ref_fl_value
           ,@fl_total_mny
           ,@fl_adjust_mny
           ,@fl_exec_date
           ,@bIsZengPin
           ,@fl_tax_mny
           ,@fl_notax_mny
           ,@fl_tax_rate
		   );";

                // Parameter names must match the @names in the VALUES list one for one. A column
                // added to the statement needs its parameter added here and in the update branch.
                paramsForSql.Add(new SqlParameter("@tpref_doctype", data.tpref_doctype));
                paramsForSql.Add(new SqlParameter("@tpref_docid", data.tpref_docid));
                paramsForSql.Add(new SqlParameter("@tpref_doclineid", data.tpref_doclineid));
                paramsForSql.Add(new SqlParameter("@docUUID", data.docUUID));
                paramsForSql.Add(new SqlParameter("@invID", data.invID));
                paramsForSql.Add(new SqlParameter("@unitID", data.unitID));
                paramsForSql.Add(new SqlParameter("@invCode", data.invCode));
                paramsForSql.Add(new SqlParameter("@invName", data.invName));
                paramsForSql.Add(new SqlParameter("@unitCode", data.unitCode));
                paramsForSql.Add(new SqlParameter("@unitName", data.unitName));
                paramsForSql.Add(new SqlParameter("@whID", data.whID));
                paramsForSql.Add(new SqlParameter("@whCode", data.whCode));
                paramsForSql.Add(new SqlParameter("@whName", data.whName));
                paramsForSql.Add(new SqlParameter("@quantity", data.quantity));
                paramsForSql.Add(new SqlParameter("@discountPrice", data.discountPrice));
                paramsForSql.Add(new SqlParameter("@taxPrice", data.taxPrice));
                paramsForSql.Add(new SqlParameter("@taxRate", data.taxRate));
                paramsForSql.Add(new SqlParameter("@discountAmmount", data.discountAmmount));
                paramsForSql.Add(new SqlParameter("@taxAmount", data.taxAmount));
                paramsForSql.Add(new SqlParameter("@ref_fl_uuid", data.ref_fl_uuid));
                paramsForSql.Add(new SqlParameter("@ref_fl_basis", data.ref_fl_basis));
                paramsForSql.Add(new SqlParameter("@ref_fl_value", data.ref_fl_value));
                paramsForSql.Add(new SqlParameter("@fl_total_mny", data.fl_total_mny));
                paramsForSql.Add(new SqlParameter("@fl_adjust_mny", data.fl_adjust_mny));
                paramsForSql.Add(new SqlParameter("@fl_exec_date", data.fl_exec_date));
                paramsForSql.Add(new SqlParameter("@bIsZengPin", data.bIsZengPin));
                paramsForSql.Add(new SqlParameter("@fl_tax_mny", data.fl_tax_mny));
                paramsForSql.Add(new SqlParameter("@fl_notax_mny", data.fl_notax_mny));
                paramsForSql.Add(new SqlParameter("@fl_tax_rate", data.fl_tax_rate));
            }
            //修改
            else
            {
                // Writes every stored column of the line, including docUUID and the stock fields
                // as well as the rebate values, and finds the row by id.
                sSql = @"UPDATE [dbo].[sm_mid_saledelivery_lines1] SET
	   [tpref_doctype]		= @tpref_doctype		
      ,[tpref_docid]		= @tpref_docid		
      ,[tpref_doclineid]	= @tpref_doclineid	
      ,[docUUID]			= @docUUID			
      ,[invID]				= @invID				
      ,[unitID]				= @unitID				
      ,[invCode]			= @invCode			
      ,[invName]			= @invName			
      ,[unitCode]			= @unitCode			
      ,[unitName]			= @unitName			
      ,[whID]				= @whID				
      ,[whCode]				= @whCode				
      ,[whName]				= @whName				
      ,[quantity]			= @quantity			
      ,[discountPrice]		= @discountPrice		
      ,[taxPrice]			= @taxPrice			
      ,[taxRate]			= @taxRate			
      ,[discountAmmount]	= @discountAmmount	
      ,[taxAmount]			= @taxAmount			
      ,[ref_fl_uuid]		= @ref_fl_uuid		
      ,[ref_fl_basis]		= @ref_fl_basis		
      ,[ref_fl_value]		= @ref_fl_value		
      ,[fl_total_mny]		= @fl_total_mny		
      ,[fl_adjust_mny]		= @fl_adjust_mny		
      ,[fl_exec_date]		= @fl_exec_date		
      ,[bIsZengPin]			= @bIsZengPin			
      ,[fl_tax_mny]			= @fl_tax_mny			
      ,[fl_notax_mny]		= @fl_notax_mny		
      ,[fl_tax_rate]		= @fl_tax_rate		
 WHERE id  = @id ;";

                paramsForSql.Add(new SqlParameter("@tpref_doctype", data.tpref_doctype));
                paramsForSql.Add(new SqlParameter("@tpref_docid", data.tpref_docid));
                paramsForSql.Add(new SqlParameter("@tpref_doclineid", data.tpref_doclineid));
                paramsForSql.Add(new SqlParameter("@docUUID", data.docUUID));
                paramsForSql.Add(new SqlParameter("@invID", data.invID));
                paramsForSql.Add(new SqlParameter("@unitID", data.unitID));
                paramsForSql.Add(new SqlParameter("@invCode", data.invCode));
                paramsForSql.Add(new SqlParameter("@invName", data.invName));
                paramsForSql.Add(new SqlParameter("@unitCode", data.unitCode));
                paramsForSql.Add(new SqlParameter("@unitName", data.unitName));
                paramsForSql.Add(new SqlParameter("@whID", data.whID));
                paramsForSql.Add(new SqlParameter("@whCode", data.whCode));
                paramsForSql.Add(new SqlParameter("@whName", data.whName));
                paramsForSql.Add(new SqlParameter("@quantity", data.quantity));
                paramsForSql.Add(new SqlParameter("@discountPrice", data.discountPrice));
                paramsForSql.Add(new SqlParameter("@taxPrice", data.taxPrice));
                paramsForSql.Add(new SqlParameter("@taxRate", data.taxRate));
                paramsForSql.Add(new SqlParameter("@discountAmmount", data.discountAmmount));
                paramsForSql.Add(new SqlParameter("@taxAmount", data.taxAmount));
                paramsForSql.Add(new SqlParameter("@ref_fl_uuid", data.ref_fl_uuid));
                paramsForSql.Add(new SqlParameter("@ref_fl_basis", data.ref_fl_basis));
                paramsForSql.Add(new SqlParameter("@ref_fl_value", data.ref_fl_value));
                paramsForSql.Add(new SqlParameter("@fl_total_mny", data.fl_total_mny));
                paramsForSql.Add(new SqlParameter("@fl_adjust_mny", data.fl_adjust_mny));
                paramsForSql.Add(new SqlParameter("@fl_exec_date", data.fl_exec_date));
                paramsForSql.Add(new SqlParameter("@bIsZengPin", data.bIsZengPin));
                paramsForSql.Add(new SqlParameter("@fl_tax_mny", data.fl_tax_mny));
                paramsForSql.Add(new SqlParameter("@fl_notax_mny", data.fl_notax_mny));
                paramsForSql.Add(new SqlParameter("@fl_tax_rate", data.fl_tax_rate));
                // @id is added only in this branch because the insert leaves id to the table.
                paramsForSql.Add(new SqlParameter("@id", data.id));
            }

            rlt.SqlString = sSql;
            rlt.SqlPrams = paramsForSql.ToArray();
            return rlt;
        }

        #endregion

        /// <summary>
        /// 返利报表：凭证日期区间内已复制发货单的返利明细，列别名即报表与导出Excel的列标题
        /// </summary>
        public DataTable GetFanliReportByDate(DateTime Start, DateTime End)
        {
            // The inner join drops headers that have no lines, and the report has one row per
            // line, sorted by date, delivery code and line id. Start.Date drops the time, so the
            // range begins at midnight.
            SqlHelper sqlHelper = new SqlHelper(base.CompanyDBConnectionString, 120);
            string sSql = string.Format(@"select m.voucherdate as [单据日期], m.tp_ref_doccode as [发货单号],
 m.customerCode as [客户编码], m.customerName as [客户名称], l.invCode as [存货编码], l.invName as [存货名称],
 l.quantity as [数量], l.taxAmount as [含税金额], l.ref_fl_basis as [返利依据], l.ref_fl_value as [返利值],
 l.fl_total_mny as [返利金额], l.fl_adjust_mny as [调整金额], l.fl_tax_mny as [含税返利金额]
 from [{0}] m inner join [{1}] l on l.docUUID = m.UUID
 where m.voucherdate >= @Start and m.voucherdate < @End order by m.voucherdate, m.tp_ref_doccode, l.id ", SaleDeliveryMain.TableName, SaleDeliveryLine1.TableName);
            // 结束日期取次日零点之前，当天的单据都在区间内
            return sqlHelper.GetDataTable(sSql, new SqlParameter("@Start", Start.Date), new SqlParameter("@End", End.Date.AddDays(1)));
        }
    }
}
