using System.Windows.Forms;

namespace ReadExcel.CSharp
{
    public class AboutBox1 : Form
    {
        public AboutBox1()
        {
            this.Text = "关于";
        }
    }
}
