using System.Windows.Forms;

namespace ReadExcel.CSharp.Fanli.LiteForm
{
    public class FormHelp : Form
    {
        public FormHelp()
        {
            this.Text = "疑难解答";
        }
    }
}
