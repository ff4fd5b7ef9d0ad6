using System.Windows.Forms;

namespace ReadExcel.CSharp.Fanli.LiteForm
{
    public class FormExtendMsgBox : Form
    {
        public void SetExtendMsgBox(string title, MessageBoxIcon icon, string okText, string cancelText)
        {
            this.Text = title;
        }

        public void SetExtendMsgBoxContent(string content)
        {
        }
    }
}
