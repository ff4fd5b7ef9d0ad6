/*
 * Shared string constants: Y/N flags, date bounds written as year-month-day text, and three basis
 * labels gathered into one object array.
 */
namespace ReadExcel.CSharp.BusinessApplications.Common
{
    public class ConstStrings
    {
        public const string FLAG_YES = "Y";
        public const string FLAG_NO = "N";
        public const string MIN_DATE = "2000-01-01";
        public const string MAX_DATE = "9999-12-31";

        public const string BASIS_VALUE_NOFANLI = "无返利";        
        public const string BASIS_VALUE_LINEQTY = "行数量"   ; 
        public const string BASIS_VALUE_LINEAMOUNT = "行总金额"; 

        /// <summary>
        /// Elements keep the order of the three constants declared above.
        /// </summary>
        public static object[] LIST_OF_FANLI_BASIS = new object[]{BASIS_VALUE_NOFANLI,BASIS_VALUE_LINEQTY,BASIS_VALUE_LINEAMOUNT };
    }
}
