using System.Windows.Forms;

namespace ReadExcel.CSharp.import
{
    public class FormExcelImport : Form
    {
        public FormExcelImport()
        {
            this.Text = "导入模板";
        }
    }
}
