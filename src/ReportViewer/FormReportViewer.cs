using System.Windows.Forms;

namespace ReadExcel.CSharp.ReportViewer
{
    public class FormReportViewer : Form
    {
        public FormReportViewer()
        {
            this.Text = "报表查看";
        }
    }
}
