using System.Windows.Forms;

namespace ReadExcel.CSharp.Fanli
{
    public class FormFanliBatchEdit : Form
    {
        public FormFanliBatchEdit()
        {
            this.Text = "批量修改客户返利明细";
        }
    }
}
