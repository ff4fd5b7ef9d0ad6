using System.Windows.Forms;

namespace ReadExcel.CSharp.Fanli
{
    public class FormGetSaleDelivery : Form
    {
        public FormGetSaleDelivery()
        {
            this.Text = "销货数据获取";
        }
    }
}
