using System.Windows.Forms;

namespace ReadExcel.CSharp.BasicSettings
{
    public class FormFanliBusinessPartnerConfig : Form
    {
        public FormFanliBusinessPartnerConfig()
        {
            this.Text = "返利参与客户配置";
        }
    }
}
