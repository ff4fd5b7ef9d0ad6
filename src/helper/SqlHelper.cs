/*
 * Runs SQL Server commands through SqlClient, using a connection string and command timeout fixed
 * at construction. Most methods open a new connection in a using block, run one command and return
 * a row count, a scalar, a DataTable or a DataSet, so the connection closes when they return. The
 * two ExecuteReader methods leave their connection open for the reader. Most write methods run in
 * a transaction that commits after the command and rolls back on an exception. The batch methods
 * run a whole list in one transaction, log each command through Debuger, and report failure by
 * returning 0 instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;
using System.Data.SqlClient;
using System.Configuration;

using ReadExcel.CSharp.utils;
namespace ReadExcel.CSharp.helper
{
    /// <summary>
    /// 数据库执行处理类
    /// </summary>
    public class SqlHelper
    {
        /// <summary>
        /// Read by every method that creates its own connection.
        /// </summary>
        string connectionString = null;

        /// <summary>
        /// Seconds applied only by methods that set CommandTimeout; SqlCommand treats 0 as no
        /// limit. Methods that don't set it keep SqlCommand's default of 30 seconds.
        /// </summary>
        int commandTimeOut = 0;


        /// <summary>
        /// 带连接字符串的构造方法
        /// </summary>
        /// <param name="DBConnConfigName"></param>
        public SqlHelper(ConnectionStringSettings DBConnConfigName)
        {
            this.connectionString = DBConnConfigName.ConnectionString;

            // The timeout comes from a connection-string entry named DBCmdTimeOut whose text must
            // be an integer such as "300". A missing entry makes the indexer return null, so
            // reading its ConnectionString throws NullReferenceException. Non-numeric text throws
            // FormatException.
            commandTimeOut = Convert.ToInt32( System.Configuration.ConfigurationManager.ConnectionStrings["DBCmdTimeOut"].ConnectionString);
        }

        public SqlHelper(String CustomConnStr, Int32 CommandTimeout = 120)
        {
            this.connectionString = CustomConnStr.ToString();

            // Defaults to 120 seconds when the caller gives none.
            commandTimeOut = CommandTimeout;
        }


        #region 增删改操作
        /// <summary>
        /// 执行sql语句操作并返回受影响的行数
        /// </summary>
        /// <param name="safeSql">要执行的SQL</param>
        /// <returns></returns>
        public int ExecuteNonQuery(string safeSql)
        {

            // This overload sets no CommandTimeout, so SqlCommand's default applies instead of
            // commandTimeOut.
            using (SqlConnection conn = new SqlConnection(this.connectionString))
            {
                conn.Open();
                SqlTransaction trans = conn.BeginTransaction();
                try
                {
                    SqlCommand cmd = new SqlCommand(safeSql, conn);
                    // SqlClient refuses to run a command on a connection with a pending local
                    // transaction unless the command's Transaction is set to it.
                    cmd.Transaction = trans;

                    if (conn.State != ConnectionState.Open)
                    {
                        conn.Open();
                    }
                    int result = cmd.ExecuteNonQuery();
                    trans.Commit();
                    return result;
                }
                catch
                {
                    // Rollback undoes the statement, then the bare throw passes the original
                    // exception on with its stack trace.
                    trans.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// 执行sql语句操作并返回受影响的行数
        /// </summary>
        /// <param name="sql">要执行的SQL语句</param>
        /// <param name="values">赋值的参数</param>
        /// <returns></returns>
        public int ExecuteNonQuery(string sql, SqlParameter[] values)
        {
            using (SqlConnection conn = new SqlConnection(this.connectionString))
            {
                conn.Open();
                SqlTransaction trans = conn.BeginTransaction();
                try
                {
                    SqlCommand cmd = new SqlCommand(sql, conn);
                    cmd.Transaction = trans;
                    cmd.CommandTimeout = commandTimeOut;
                    // A null values array runs the statement without parameters.
                    if (values != null)
                    {
                        // The added SqlParameter objects stay attached to this command, so passing
                        // the same instances to another call throws ArgumentException.
                        cmd.Parameters.AddRange(values);
                    }

                    if (conn.State != ConnectionState.Open)
                    {
                        conn.Open();
                    }
                    int result = cmd.ExecuteNonQuery();
                    trans.Commit();
                    return result;
                }
                catch (Exception)
                {
                    trans.Rollback();
                    throw;
                }
            }

        }

        /// <summary>
        /// 执行sql语句操作并返回受影响的行数  无事务
        /// </summary>
        /// <param name="sql">要执行的SQL语句</param>
        /// <param name="values">赋值的参数</param>
        /// <returns></returns>
        public int ExecuteNonQueryNonTrans(string sql, SqlParameter[] values)
        {
            using (SqlConnection conn = new SqlConnection(this.connectionString))
            {
                // No transaction is opened, so the statement commits on its own and nothing is
                // rolled back here on error.
                conn.Open();

                try
                {
                    SqlCommand cmd = new SqlCommand(sql, conn);
                    cmd.CommandTimeout = commandTimeOut;
                    // values must not be null here, since AddRange throws ArgumentNullException
                    // for null.
                    cmd.Parameters.AddRange(values);

                    if (conn.State != ConnectionState.Open)
                    {
                        conn.Open();
                    }
                    int result = cmd.ExecuteNonQuery();
                    return result;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

        }
        
        
        /// <summary>
        /// 批量事务 顺序执行
        /// 返回 成功受影响数  若出错 返回 0；目前不支持返回异常编号。！！
        /// </summary>
        /// <param name="batchSql"></param>
        /// <returns></returns>
        public int BatchExecuteNonQuery(List<BatchSQL> batchSql)
        {
            // All statements share one connection and one transaction, so either all of them
            // commit or none do.
            using (SqlConnection conn = new SqlConnection(this.connectionString))
            {
                int result = 0;
                int rowIndex = 0;
                
                conn.Open();
                SqlTransaction trans = conn.BeginTransaction();
                try
                {

                    foreach (BatchSQL bs in batchSql)
                    {
                        SqlCommand cmd = new SqlCommand(bs.SqlString, conn);
                        cmd.Transaction = trans;
                        // Each item needs a non-null SqlPrams array; a null one throws inside the
                        // try, which rolls back and returns 0.
                        cmd.Parameters.AddRange(bs.SqlPrams);

                        Debuger.WriteMessage(cmd.CommandText);
                        Debuger.WriteMessage(cmd.Parameters.Cast<SqlParameter>().ToList());

                        if (conn.State != ConnectionState.Open)
                        {
                            conn.Open();
                        }
                        // Counts add up across statements: items affecting 2, 0 and 5 rows return
                        // 7 on commit.
                        result += cmd.ExecuteNonQuery();

                        rowIndex++;

                    }


                    // An empty list commits an empty transaction and returns 0.
                    if (rowIndex == batchSql.Count)
                    {
                        trans.Commit();
                        return result;
                    }
                    else
                    {
                        trans.Rollback();
                        return 0;
                    }
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    
                    // rowIndex counts only completed statements, so a failure in the second item
                    // logs row 2. The caller gets 0, the same value as a batch that ran but
                    // changed no rows.
                    Debuger.WriteMessage(String.Format("执行第[{0}]行出现异常!异常信息：{1}", (rowIndex+1).ToString(), ex.Message));
                    Debuger.WriteMessage(ex.StackTrace);

                    return 0;
                }
            }

        }

        /// <summary>
        /// 批量事务 顺序执行
        /// 返回 成功受影响数  若出错 返回 0；目前不支持返回异常编号。！！
        /// </summary>
        /// <param name="batchSql"></param>
        /// <returns></returns>
        public int BatchExecuteNonQuery4MSSQL(List<BatchSql4MSSQL> batchSql)
        {
            using (SqlConnection conn = new SqlConnection(this.connectionString))
            {
                int result = 0;
                int rowIndex = 0;

                conn.Open();
                SqlTransaction trans = conn.BeginTransaction();
                try
                {

                    foreach (BatchSql4MSSQL bs in batchSql)
                    {
                        SqlCommand cmd = new SqlCommand(bs.SqlString, conn);
                        cmd.Transaction = trans;

                        // Unlike BatchExecuteNonQuery, an item with null SqlPrams is allowed and
                        // runs without parameters.
                        if (bs.SqlPrams != null)
                        {
                            cmd.Parameters.AddRange(bs.SqlPrams);
                        }
                        
                        Debuger.WriteMessage(cmd.CommandText);
                        Debuger.WriteMessage(cmd.Parameters.Cast<SqlParameter>().ToList());

                        if (conn.State != ConnectionState.Open)
                        {
                            conn.Open();
                        }
                        result += cmd.ExecuteNonQuery();

                        rowIndex++;

                    }


                    if (rowIndex  == batchSql.Count)
                    {
                        trans.Commit();
                        return result;
                    }
                    else
                    {
                        trans.Rollback();
                        return 0;
                    }
                }
                catch (Exception ex)
                {
                    trans.Rollback();

                    // rowIndex + 1 is the 1-based position of the item that failed.
                    Debuger.WriteMessage(String.Format("执行第[{0}]行出现异常!异常信息：{1}", (rowIndex + 1).ToString(), ex.Message));
                    Debuger.WriteMessage(ex.StackTrace);

                    return 0;
                }
            }

        }
        #endregion


        #region 获取单一值 常用语 获取 新建 插入 的id
        /// <summary>
        /// 获取一个值
        /// </summary>
        /// <param name="safeSql"></param>
        /// <returns></returns>
        public object ExecuteScalar(string safeSql)
        {
            using (SqlConnection conn = new SqlConnection(this.connectionString))
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }


                SqlCommand cmd = new SqlCommand(safeSql, conn);
                // The first column of the first row is converted to int and returned boxed. No
                // rows gives null, which Convert.ToInt32 turns into 0; a database NULL arrives as
                // DBNull and throws InvalidCastException.
                int result = Convert.ToInt32(cmd.ExecuteScalar());
                return result;
            }
        }

        /// <summary>
        /// 获取一个值（带参数）
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public object ExecuteScalar(string sql, SqlParameter[] values)
        {
            using (SqlConnection conn = new SqlConnection(this.connectionString))
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                SqlCommand cmd = new SqlCommand(sql, conn);
                // values must not be null, and the command keeps SqlCommand's default timeout.
                cmd.Parameters.AddRange(values);

                int result = Convert.ToInt32(cmd.ExecuteScalar());
                return result;
            }
        }
        #endregion


        #region 返回DataReader （谨慎使用）
        /// <summary>
        /// 返回DataReader （非预编译）
        /// </summary>
        /// <param name="safeSql">执行的语句  可能发生注入</param>
        /// <returns></returns>
        public SqlDataReader ExecuteReader(string safeSql)
        {
            SqlConnection conn = new SqlConnection(this.connectionString);
            //使用使用直接获取reader 会导致conntection一直占着连接
            // The reader needs its connection open, so the connection closes with the reader and
            // the caller must close the reader.
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }

            SqlCommand cmd = new SqlCommand(safeSql, conn);
            SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            return reader;
        }

        /// <summary>
        /// 返回DataReader（预编译）
        /// </summary>
        /// <param name="sql">执行的语句</param>
        /// <returns></returns>
        public SqlDataReader ExecuteReader(string sql, SqlParameter[] values, SqlConnection Connection)
        {
            // Uses the caller's connection and opens it if needed. Without
            // CommandBehavior.CloseConnection the reader leaves it open, so the caller closes both
            // the reader and the connection.
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
            }

            SqlCommand cmd = new SqlCommand(sql, Connection);
            cmd.Parameters.AddRange(values);
            SqlDataReader reader = cmd.ExecuteReader();
            return reader;
        }
        #endregion


        #region 数据操作
        /// <summary>
        /// 得到数据表，可以带预编译
        /// </summary>
        /// <param name="safeSql"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public DataTable ExecuteDataTable(CommandType type, String safeSql, params SqlParameter[] values)
        {
            using (SqlConnection conn = new SqlConnection(this.connectionString))
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                DataSet dataset = new DataSet();

                SqlCommand cmd = new SqlCommand(safeSql, conn);
                cmd.CommandTimeout = commandTimeOut;

                // With CommandType.StoredProcedure, safeSql holds the procedure name.
                cmd.CommandType = type;
                if (values != null)
                {
                    cmd.Parameters.AddRange(values);
                }

                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                sda.Fill(dataset);
                // Only the first result set is returned. A command that yields no result set
                // leaves Tables empty, and Tables[0] then throws IndexOutOfRangeException.
                return dataset.Tables[0];
            }
        }

        /// <summary>
        /// 得到数据表
        /// </summary>
        /// <param name="safeSql"></param>
        /// <returns></returns>
        public DataTable ExecuteDataTable(String safeSql)
        {
            using (SqlConnection conn = new SqlConnection(this.connectionString))
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                DataSet dataset = new DataSet();
                SqlCommand cmd = new SqlCommand(safeSql, conn);
                cmd.CommandTimeout = commandTimeOut;
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                try
                {
                    sda.Fill(dataset);
                }
                catch (Exception ex)
                {
                    // Only the message text is logged before the exception is thrown on.
                    Debuger.WriteMessage(ex.Message);
                    throw ex;
                }

                return dataset.Tables[0];
            }
        }


        /// <summary>
        /// 得到数据表，可以带预编译
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public DataTable ExecuteDataTable(String sql, params SqlParameter[] values)
        {
            using (SqlConnection conn = new SqlConnection(this.connectionString))
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }



                DataSet dataset = new DataSet();

                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.CommandTimeout = commandTimeOut;
                // params turns a call with no arguments into an empty array, but an explicit null
                // throws ArgumentNullException in AddRange.
                cmd.Parameters.AddRange(values);
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                try
                {
                    sda.Fill(dataset);
                }
                catch (Exception ex)
                {

                    throw ex;
                }
                return dataset.Tables[0];
            }
        }

        /// <summary>
        /// 执行带预编译的存储过程  索引整数从1开始,known issue 存储过程带有INSERT等时 语句报错
        /// </summary>
        /// <param name="procName">存储过程的名称</param>
        /// <param name="values">参数列表</param>
        /// <returns></returns>
        public DataTable ExecuteStoreProcedure(string procName, params SqlParameter[] values)
        {
            using (SqlConnection conn = new SqlConnection(this.connectionString))
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                DataSet dataSet = new DataSet();

                SqlCommand cmd = new SqlCommand(procName, conn);
                // procName is sent as a procedure name, so parameters are matched by their
                // ParameterName.
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = commandTimeOut;

                if (values != null)
                {
                    cmd.Parameters.AddRange(values);
                }

                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                sda.Fill(dataSet);
                return dataSet.Tables[0];
            }
        }

        /// <summary>
        /// 按照SP 中的参数顺序 传送值 执行带预编译的存储过程 索引整数从1开始
        /// </summary>
        /// <param name="procName">存储过程的名称</param>
        /// <param name="values">参数列表</param>
        /// <returns></returns>
        public DataSet GetDataSetWithStoredProcedure(string procName, params SqlParameter[] values)
        {
            using (SqlConnection conn = new SqlConnection(this.connectionString))
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                DataSet dataSet = new DataSet();

                SqlCommand cmd = new SqlCommand(procName, conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = commandTimeOut;

                if (values != null)
                {
                    cmd.Parameters.AddRange(values);
                }

                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                // Each result set becomes a table named Table, Table1, Table2 and so on, in the
                // order the procedure returns them.
                sda.Fill(dataSet);

                return dataSet;
            }
        }

        /// <summary>
        /// 得到数据集
        /// </summary>
        /// <param name="safeSql"></param>
        /// <param name="tabName"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public DataSet GetDataSet(string safeSql, string tabName, params SqlParameter[] values)
        {
            using (SqlConnection conn = new SqlConnection(this.connectionString))
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                DataSet dataSet = new DataSet();
                SqlCommand cmd = new SqlCommand(safeSql, conn);
                // No CommandTimeout is set here, so SqlCommand's default applies.
                if (values != null)
                {
                    cmd.Parameters.AddRange(values);
                }

                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                try
                {
                    // The first result set gets the table name tabName, and any further ones
                    // tabName1, tabName2 and so on.
                    sda.Fill(dataSet, tabName);
                }
                catch (Exception ex)
                {

                    throw ex;
                }

                return dataSet;
            }
        }

        /// <summary>
        /// 返回 并且单表的 DataTable
        /// </summary>
        /// <param name="safeSql"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public DataTable GetDataTable(string safeSql, params SqlParameter[] values)
        {
            using (SqlConnection conn = new SqlConnection(this.connectionString))
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                DataSet dataset = new DataSet();
                SqlCommand cmd = new SqlCommand(safeSql, conn);
                if (values != null)
                {
                    cmd.Parameters.AddRange(values);
                }

                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                try
                {
                    // The filled table is named Table, and only the first result set is returned.
                    sda.Fill(dataset, "Table");
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                return dataset.Tables[0];
            }


        }

        public int ExecureData(DataSet ds, string strTblName)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(this.connectionString))
                {
                    if (conn.State != ConnectionState.Open)
                    {
                        conn.Open();
                    }
                    // Selecting every column lets SqlCommandBuilder derive INSERT, UPDATE and
                    // DELETE commands from the table schema. UPDATE and DELETE need a primary key
                    // or unique column on the table.
                    SqlCommand mycon = new SqlCommand("SELECT * FROM " + strTblName,
                        conn);
                    SqlDataAdapter dap = new SqlDataAdapter();
                    dap.SelectCommand = mycon;
                    SqlCommandBuilder buil = new SqlCommandBuilder(dap);
                    // Applies each changed row of the dataset table named strTblName by its
                    // RowState and returns how many rows were written. No transaction is used, so
                    // rows written before an error stay written. A dataset with no table of that
                    // name makes Update throw.
                    return dap.Update(ds, strTblName);
                }

            }
            catch (Exception ex)
            {

                throw ex;
            }



        }
        #endregion

        /// <summary>
        /// Runs in a transaction; an error rolls it back and is thrown to the caller.
        /// </summary>
        public int ExecuteSql(string safeSql, SqlParameter[] values)
        {

            // Passing null for values runs the statement without parameters, and the command uses
            // commandTimeOut from the constructor.
            return this.ExecuteNonQuery(safeSql, values);


        }
    }
}
