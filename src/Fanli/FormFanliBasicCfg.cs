using System.Windows.Forms;

namespace ReadExcel.CSharp.Fanli
{
    public class FormFanliBasicCfg : Form
    {
        public FormFanliBasicCfg()
        {
            this.Text = "存货与客户类别关系";
        }
    }
}
