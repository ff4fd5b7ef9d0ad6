/*
 * Holds a SQL command text together with its parameters: BatchSQL for OLE DB commands and
 * BatchSql4MSSQL for SQL Server commands.
 */
using System.Data.OleDb;
using System.Data.SqlClient;

namespace ReadExcel.CSharp.helper
{
    public class BatchSQL
    {
        public string SqlString { get; set; }
        public OleDbParameter[] SqlPrams { get; set; }

        public BatchSQL()
        {
        }
    }

    public class BatchSql4MSSQL
    {
        public string SqlString { get; set; }
        public SqlParameter[] SqlPrams { get; set; }

        public BatchSql4MSSQL()
        {
        }
    }
}
