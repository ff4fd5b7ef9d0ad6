/*
 * Keeps one OleDb connection that all the query methods share, and runs SQL text or stored
 * procedures through it. Results come back as affected-row counts, scalars, readers, DataTables or
 * DataSets. Each public method builds a new OleDbCommand on the Connection property, which creates
 * the connection on first use and reopens it when closed or broken, so callers never open it
 * themselves. Parameters come either from key/value pairs or from OleDbParameter arrays passed
 * through PrepareCommand. BatchExecuteSql runs a list of statements in one transaction and then
 * closes the connection, which the next Connection read reopens.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;

namespace ReadExcel.CSharp.helper
{
    /// <summary>
    /// <c>OleDbConnection</c> 帮助类。
    /// </summary>
    public class OleDbHelper
    {
        /// <summary>
        /// The single connection reused by every command; it stays null until Connection is first
        /// read.
        /// </summary>
        private OleDbConnection connection;

        /// <summary>
        /// Read only when the connection object is first created; later reopens reuse that same
        /// object.
        /// </summary>
        private string connectionstring = string.Empty;

        /// <summary>
        /// 获取或设置 command生成的等待时间。在发生错误开始到生成的若干秒，默认值：60秒。
        /// </summary>
        private int commandTimeoutSec = 60;

        /// <summary>
        /// 初始化 <see cref="OleDbHelper" /> 的新实例。
        /// </summary>
        /// <param name="connectionString">连接字符串</param>
        public OleDbHelper(string connectionString)
        {
            connectionstring = connectionString;
        }

        /// <summary>
        /// 初始化 <see cref="OleDbHelper" /> 的新实例。
        /// </summary>
        /// <param name="connectionString">连接字符串</param>
        /// <param name="commandTimeoutSec">command生成的等待时间。在错误发生后到若干秒</param>
        public OleDbHelper(string connectionString, int commandTimeoutSec)
        {
            connectionstring = connectionString;
            this.commandTimeoutSec = commandTimeoutSec;
        }

        /// <summary>
        /// 获取<see cref="OleDbHelper" /> Connection。
        /// </summary>
        public OleDbConnection Connection
        {
            // Every method reaches the database through this getter, so each read may open the
            // connection. An already Open connection, or one in any state other than Closed or
            // Broken, is returned unchanged.
            get
            {
                if (connection == null)
                {
                    connection = new OleDbConnection(connectionstring);
                    connection.Open();
                }
                // 如果是关闭状态则重新开启连接
                else if (ConnectionState.Closed == connection.State)
                {
                    connection.Open();
                }
                // 如果连接不可用，使用当前连接重新注册连接到池中
                else if (ConnectionState.Broken == connection.State)
                {
                    // A broken connection has to be closed before Open can be called on it again.
                    connection.Close();
                    connection.Open();
                }
                return connection;
            }
        }

        #region 执行简单SQL语句

        /// <summary>
        /// 执行SQL语句，返回影响的记录数
        /// </summary>
        /// <returns>影响的记录数</returns>
        public int ExecuteCommand(string sql)
        {
            // Runs outside any transaction, and the connection stays open after the call for later
            // methods.
            OleDbCommand cmd = new OleDbCommand(sql, Connection);
            int rows = cmd.ExecuteNonQuery();
            return rows;
        }

        /// <summary>
        /// （返回第一行第一列典型）返回的第一行和第一列的结果集
        /// </summary>
        /// <param name="sql">执行sql语句</param>
        /// <returns>int</returns>
        public int GetScalar(string sql)
        {
            OleDbCommand cmd = new OleDbCommand(sql, Connection);
            // No row (null) or a NULL value (DBNull) gives 0; a number that is not whole, such as
            // 3.5, is rounded to the nearest int.
            object value = cmd.ExecuteScalar();
            int rows = value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
            return rows;
        }

        /// <summary>
        /// 返回一个已被填充的 DataTable
        /// </summary>
        /// <param name="sql">SQL的DataReader语句</param>
        /// <returns>数据表</returns>
        public DataTable GetDataTable(string sql)
        {
            DataSet ds = new DataSet();
            OleDbCommand cmd = new OleDbCommand(sql, Connection);
            OleDbDataAdapter da = new OleDbDataAdapter(cmd);
            // Fill puts the first result set into Tables[0]. If the statement returns no result
            // set, Tables is empty and the index throws.
            da.Fill(ds);
            return ds.Tables[0];
        }

        /// <summary>
        /// 返回一个已被填充的 DataTable
        /// </summary>
        /// <param name="sql">SQL的DataReader语句</param>
        /// <param name="pars">带有参数化的查询</param>
        /// <returns>数据表</returns>
        public DataTable GetDataTable(string sql, IList<KeyValuePair<string, object>> pars)
        {
            DataTable table;
            OleDbCommand cmd;
            try
            {
                DataSet ds = new DataSet();
                cmd = new OleDbCommand(sql, Connection);
                // A null or empty list leaves the command without parameters.
                if (pars != null && pars.Count > 0)
                {
                    foreach (KeyValuePair<string, object> par in pars)
                    {
                        // OleDb binds text-command parameters by position (question-mark
                        // placeholders), so the list order, not the key names, decides which value
                        // fills which placeholder.
                        cmd.Parameters.Add(new OleDbParameter(par.Key, par.Value));
                    }
                }
                var da = new OleDbDataAdapter(cmd);
                da.Fill(ds);
                table = ds.Tables[0];
            }
            catch (OleDbException sqlEx)
            {
                if (sqlEx.Errors != null)
                {
                    // Only the first provider error is reported, with its native error code placed
                    // in brackets before its message.
                    var error = sqlEx.Errors.Cast<OleDbError>().FirstOrDefault();
                    throw new Exception($"执行SQL语句出现异常：[{error.NativeError}]{error.Message}");
                }
                throw new Exception($"执行SQL语句出现异常：{sqlEx.Message}");
            }
            catch (Exception ex)
            {
                // Failures that are not OleDb errors are passed on as plain exceptions.
                throw ex;
            }
            return table;
        }

        /// <summary>
        /// 返回一个已被填充的 DataSet
        /// </summary>
        /// <param name="sql">SQL的DataReader语句</param>
        /// <returns>数据集</returns>
        public DataSet GetDataSet(string sql)
        {
            // Unlike the parameterized overload, provider errors here reach the caller unwrapped.
            DataSet ds = new DataSet();
            OleDbCommand cmd = new OleDbCommand(sql, Connection);
            OleDbDataAdapter da = new OleDbDataAdapter(cmd);
            da.Fill(ds);
            return ds;
        }

        /// <summary>
        /// 返回一个已被填充的 DataSet
        /// </summary>
        /// <param name="sql">SQL的DataReader语句</param>
        /// <param name="pars">带有参数化的查询</param>
        /// <returns>数据集</returns>
        public DataSet GetDataSet(string sql, IList<KeyValuePair<string, object>> pars)
        {
            // Binds parameters and wraps errors the same way as the DataTable overload, but keeps
            // every result set instead of only the first.
            DataSet ds;
            OleDbCommand cmd;
            try
            {
                ds = new DataSet();
                cmd = new OleDbCommand(sql, Connection);
                if (pars != null && pars.Count > 0)
                {
                    foreach (KeyValuePair<string, object> par in pars)
                    {
                        cmd.Parameters.Add(new OleDbParameter(par.Key, par.Value));
                    }
                }
                var da = new OleDbDataAdapter(cmd);
                da.Fill(ds);
            }
            catch (OleDbException sqlEx)
            {
                if (sqlEx.Errors != null)
                {
                    var error = sqlEx.Errors.Cast<OleDbError>().FirstOrDefault();
                    throw new Exception($"执行SQL语句出现异常：[{error.NativeError}]{error.Message}");
                }
                throw new Exception($"执行SQL语句出现异常：{sqlEx.Message}");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }

        /// <summary>
        /// 执行条件查询，返回 <see cref="OleDbDataReader">OleDbDataReader</see>。
        /// </summary>
        /// <param name="sql">SQL的DataReader语句</param>
        /// <returns>数据阅读器</returns>
        public OleDbDataReader GetReader(string sql)
        {
            OleDbCommand cmd = new OleDbCommand(sql, Connection);
            // The reader comes back open and belongs to the caller. It was opened without
            // CommandBehavior.CloseConnection, so closing it leaves the shared connection open.
            OleDbDataReader dr = cmd.ExecuteReader();
            return dr;
        }

        #endregion

        #region 执行带参数的SQL语句

        /// <summary>
        /// 执行SQL语句，返回影响的记录数
        /// </summary>
        /// <param name="SQLString">SQL语句</param>
        /// <param name="cmdParms">OleDbParameter参数</param>
        /// <returns>影响的记录数</returns>
        public int ExecuteSql(string SQLString, params OleDbParameter[] cmdParms)
        {
            OleDbCommand cmd = new OleDbCommand(SQLString, Connection);
            // PrepareCommand sets again the text and connection given to the constructor, forces
            // CommandType.Text, and appends the caller's parameters.
            PrepareCommand(cmd, Connection, null, SQLString, cmdParms);
            int rows = cmd.ExecuteNonQuery();
            // Detaches the caller's parameter objects so they can be added to another command,
            // since an OleDbParameter cannot sit in two collections at once. This runs only when
            // execution succeeds.
            cmd.Parameters.Clear();
            return rows;
        }

        /// <summary>
        /// 执行多条SQL语句，实现数据库事务
        /// </summary>
        /// <param name="batchSql">多条SQL语句</param>
        /// <returns>影响的记录数</returns>
        public int BatchExecuteSql(IList<BatchSQL> batchSql)
        {
            // count adds up the affected rows of all statements; batchCounter counts the
            // statements that finished.
            int count = 0;
            int batchCounter = 0;
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
            }
            OleDbTransaction ts = Connection.BeginTransaction();
            try
            {

                foreach (BatchSQL sql in batchSql)
                {
                    OleDbCommand cmd = new OleDbCommand(sql.SqlString, Connection);
                    // Every command on a connection with a pending OleDb transaction must carry
                    // that transaction, so each statement gets ts.
                    cmd.Transaction = ts;
                    if (sql.SqlPrams != null)
                    {
                        // The BatchSQL's own parameter array is attached as is and is not cleared
                        // afterwards.
                        cmd.Parameters.AddRange(sql.SqlPrams);
                    }
                    count += cmd.ExecuteNonQuery();
                    batchCounter++;
                }
                // Commits once every statement has run. For example, three statements affecting 2,
                // 0 and 5 rows return 7.
                if (batchCounter == batchSql.Count)
                {
                    ts.Commit();
                    return count;
                }
                ts.Rollback();
                return 0;
            }
            catch (Exception)
            {
                // Any failure undoes all earlier statements in the batch, and the exception is
                // then rethrown with its original stack.
                ts.Rollback();
                throw;
            }
            finally
            {
                // Runs after commit, rollback and exception alike; the next read of Connection
                // opens the connection again.
                Connection.Close();
            }
        }

        /// <summary>
        /// 返回一个已被填充的 DataSet
        /// </summary>
        /// <param name="SQLString">SQL语句</param>
        /// <param name="cmdParms">OleDbParameter参数</param>
        /// <returns>数据集</returns>
        public DataSet GetDataSet(string SQLString, params OleDbParameter[] cmdParms)
        {
            OleDbCommand cmd = new OleDbCommand(SQLString, Connection);
            PrepareCommand(cmd, Connection, null, SQLString, cmdParms);
            OleDbDataAdapter da = new OleDbDataAdapter(cmd);
            DataSet ds = new DataSet();
            try
            {
                // Checks the field directly; reading Connection above has already created it, so
                // it is not null here.
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                // Result sets go into tables named "ds", "ds1", "ds2" and so on, in order.
                da.Fill(ds, "ds");
                cmd.Parameters.Clear();
            }
            catch (OleDbException DbEx)
            {
                throw DbEx;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }

        /// <summary>
        /// 构造 <see cref="OleDbCommand">OleDbCommand</see> 对象，用来返回一个结果集，而不是一个整数值。
        /// </summary>
        /// <param name="sp_name">存储过程名</param>
        /// <param name="cmdParms">OleDbParameter参数</param>
        /// <returns>数据集</returns>
        public DataSet GetDataSetWithStoredProcedure(string sp_name, OleDbParameter[] cmdParms)
        {
            OleDbCommand cmd = new OleDbCommand(sp_name, Connection);
            // Set before PrepareCommand, and the overload called next applies the same type again.
            cmd.CommandType = CommandType.StoredProcedure;
            PrepareCommand(cmd, Connection, null, cmd.CommandType, sp_name, cmdParms);
            OleDbDataAdapter da = new OleDbDataAdapter(cmd);
            DataSet ds = new DataSet();
            try
            {
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                da.Fill(ds, "ds");
                cmd.Parameters.Clear();
            }
            catch (OleDbException DbEx)
            {
                throw DbEx;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }

        /// <summary>
        /// 构造PrepareOleDbCommand
        /// </summary>
        /// <param name="cmd">OleDbCommand对象</param>
        /// <param name="conn">OleDbConnection对象</param>
        /// <param name="trans">OleDbTransaction对象</param>
        /// <param name="cmdText">cmdText</param>
        /// <param name="cmdParms">OleDbParameters参数</param>
        private void PrepareCommand(OleDbCommand cmd, OleDbConnection conn, OleDbTransaction trans,
            string cmdText, OleDbParameter[] cmdParms)
        {
            // Always resets the command to plain text and appends parameters to any already
            // present. The overload below takes the command type instead.
            cmd.CommandText = cmdText;
            cmd.Connection = conn;
            if (trans != null)
            {
                cmd.Transaction = trans;
            }
            cmd.CommandType = CommandType.Text;
            if (cmdParms != null)
            {
                foreach (OleDbParameter parm in cmdParms)
                {
                    cmd.Parameters.Add(parm);
                }

            }
        }
        /// <summary>
        /// Same steps as the overload above, but it keeps the given CommandType so stored
        /// procedures can be prepared.
        /// </summary>
        private void PrepareCommand(OleDbCommand cmd, OleDbConnection conn, OleDbTransaction trans, CommandType type,
             string cmdText, OleDbParameter[] cmdParms)
        {
            cmd.CommandText = cmdText;
            cmd.Connection = conn;
            if (trans != null)
            {
                cmd.Transaction = trans;
            }
            cmd.CommandType = type;
            if (cmdParms != null)
            {

                foreach (OleDbParameter parm in cmdParms)
                {
                    cmd.Parameters.Add(parm);
                }

            }
        }
        #endregion

        /// <summary>
        /// 关闭 <see cref="OleDbConnection">OleDbConnection</see>。
        /// </summary>
        public void CloseConnection()
        {
            // Skips a null or already closed connection, so repeated calls do nothing. A later
            // Connection read reopens the same connection object.
            if (connection != null && connection.State != ConnectionState.Closed)
            {
                connection.Close();

            }
        }
    }
}
