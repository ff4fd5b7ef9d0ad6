/*
 * Holds only a private string field set to one space.
 */
namespace ReadExcel.CSharp.helper
{
    public class SqlBuilder
    {
        private string SpaceChar = " ";//=" " 代表一个 空格，
    }
}
