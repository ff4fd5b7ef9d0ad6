using System.Windows.Forms;

namespace ReadExcel.CSharp.Fanli
{
    public class FormFanliDetailCfg : Form
    {
        public FormFanliDetailCfg()
        {
            this.Text = "存货与客户返利明细";
        }
    }
}
