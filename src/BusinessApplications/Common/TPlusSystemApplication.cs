/*
 * Serves as a base class that reads connection strings from the application configuration and runs
 * account and user queries against the system database. System connections use the entry named by
 * _DBConnectionConfigName. Company connections use the other entry and put DsName from the account
 * held in TPlusAccountSession in place of %UFTDATA%, so that session must be set before
 * CompanyDBConnectionString is read. GetLogin counts users matching number, name and password,
 * while GetUserInfo returns the rows matching number and name. EscapeSql is offered to subclasses
 * that build SQL text by string formatting.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using ReadExcel.CSharp.helper;
using System.Configuration;
using ReadExcel.CSharp.BusinessObjects.Common;

namespace ReadExcel.CSharp.BusinessApplications.Common
{
    public class TPlusSystemApplication
    {
        /// <summary>
        /// 系统数据库配置名称-默认UFTSystem
        /// </summary>
        public string DBConnectionConfigName
        {
            get
            {
                return _DBConnectionConfigName;
            }
        }

        /// <summary>
        /// 应用数据库配置名称-默认UFTDATA
        /// </summary>
        public string CompanyDBConnectionConfigName
        {
            get
            {
                return _CompanyDBConnectionConfigName;
            }
        }

        /// <summary>
        /// 系统数据库连接字符串
        /// </summary>
        public string SystemDBConnectionString
        {
            get
            {
                return new Func<string>(() => {
                    // If the configuration has no entry with this name, the indexer returns null
                    // and reading ConnectionString throws.
                    var conString = ConfigurationManager.ConnectionStrings[_DBConnectionConfigName].ConnectionString;
                    return conString;
                }).Invoke();
            }
        }

        /// <summary>
        /// 应用数据库连接字符串
        /// </summary>
        public string CompanyDBConnectionString
        {
            get
            {
                return new Func<string>(() =>
                {
                    var conString = ConfigurationManager.ConnectionStrings[_CompanyDBConnectionConfigName].ConnectionString;
                    // Example: a configured string containing Database=%UFTDATA% becomes
                    // Database=X when the session's DsName is X; with no session set,
                    // GetTPAccountSession returns null and this line throws.
                    return conString.Replace("%UFTDATA%", TPlusAccountSession.GetTPAccountSession().DsName);
                }).Invoke();
            }
        }

        /// <summary>
        /// These names are the keys looked up in the connectionStrings section by the properties
        /// above.
        /// </summary>
        private string _DBConnectionConfigName = "UFTSystem";
        private string _CompanyDBConnectionConfigName = "UFTDATA";

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected static string EscapeSql(string value)
        {
            // Doubling each single quote lets the value sit inside a quoted SQL literal, e.g. it's
            // becomes it''s; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 获取账套信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetUfidaAccounts()
        {
            var conString = ConfigurationManager.ConnectionStrings[_DBConnectionConfigName];
            var sqlHelper = new SqlHelper(conString);
            // The friendly name is the account number in brackets followed by the account name,
            // e.g. number 1 and name A give [1]A; only rows with IsHide = 0 are listed.
            var sql = "select '['+Cast(cAcc_Num as nvarchar(10))+']'+cast(cAcc_Name as nvarchar(100)) as cAcc_FriendlyName, * from EAP_Account where IsHide = 0";
            return sqlHelper.GetDataTable(sql);
        }

        /// <summary>
        /// 获取登录状态
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public bool GetLogin(TPlusAccountModel t)
        {
            // The values travel as parameters, and the password is matched exactly as passed in
            // t.Password; a null field on t makes the ToString calls below throw.
            var sql = "select COUNT(*) from EAP_User where cAcc_Num = @cAcc_Num and Name = @Name and Password = @Password ";
            using (var connection = new SqlConnection(SystemDBConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                command.Parameters.AddWithValue("@cAcc_Num", t.cAcc_Num.ToString());
                command.Parameters.AddWithValue("@Name", t.Name.ToString());
                command.Parameters.AddWithValue("@Password", t.Password.ToString());
                connection.Open();
                // COUNT(*) yields one integer, and any positive count, including duplicates,
                // counts as a successful login.
                var rows = Convert.ToInt32(command.ExecuteScalar().ToString());
                if(rows > 0)
                {
                    return true;
                }
            }
            return false;
        }

        public DataTable GetUserInfo(TPlusAccountModel t)
        {
            // This query has no password filter, so it returns every column of each row matching
            // number and name, or an empty table; SqlDataAdapter.Fill opens and closes the
            // connection itself.
            var sql = "select * from EAP_User where cAcc_Num = @cAcc_Num and Name = @Name  ";
            using (var connection = new SqlConnection(SystemDBConnectionString))
            using (var command = new SqlCommand(sql, connection))
            using (var adapter = new SqlDataAdapter(command))
            {
                command.Parameters.AddWithValue("@cAcc_Num", t.cAcc_Num.ToString());
                command.Parameters.AddWithValue("@Name", t.Name.ToString());
                var table = new DataTable();
                adapter.Fill(table);
                return table;
            }
        }
    }
}
