using System;
using System.Data;
using System.Runtime.InteropServices;

namespace ReadExcel.CSharp.utils
{
    /// <summary>
    /// Console output is only visible when the process has a console, which AllocConsole can create
    /// for a Windows Forms app.
    /// </summary>
    public class Debuger
    {
         [DllImport("kernel32.dll")]
        public static extern bool AllocConsole();

        [DllImport("kernel32.dll")]
        public static extern bool FreeConsole();

        /// <summary>
        /// 写信息
        /// </summary>
        /// <param name="message">信息</param>
        public static void WriteMessage(String message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// 写信息
        /// </summary>
        /// <param name="message">对象</param>
        public static void WriteMessage(Object message)
        {
            // Only an exact DataTable type takes the XML path; a derived table falls through to
            // ToString.
            if (message.GetType().Equals(typeof(DataTable)))
            {
                // A copy of the table is printed in a DataSet of its own, so the table need not
                // belong to a DataSet and only this table is printed.
                DataTable dataTable = (message as DataTable).Copy();
                new DataSet().Tables.Add(dataTable);
                Console.WriteLine(dataTable.DataSet.GetXml());
            }
            else
            {
                Console.WriteLine(message.ToString());
            }
        }
        /// <summary>
        /// 写信息
        /// </summary>
        /// <param name="message">对象</param>
        public static void WriteMessageWithNoNewLine(Object message)
        {
            if (message.GetType().Equals(typeof(DataTable)))
            {
                DataTable dataTable = (message as DataTable).Copy();
                new DataSet().Tables.Add(dataTable);
                Console.Write(dataTable.DataSet.GetXml());
            }
            else
            {
                // A tab follows each value so successive calls line up as columns on one line.
                Console.Write(message.ToString() + "\t");
            }
        }
    }
}
