using CCWin.SkinControl;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ReadExcel.CSharp
{
    /// <summary>
    /// 关于：程序集的标题、产品、版本、版权、公司与说明
    /// </summary>
    public class AboutBox1 : Form
    {
        private TableLayoutPanel tableLayoutPanel;
        private PictureBox logoPictureBox;
        private Label labelProductName;
        private Label labelVersion;
        private Label labelCopyright;
        private Label labelCompanyName;
        private TextBox textBoxDescription;
        private SkinButton okButton;

        public AboutBox1()
        {
            InitializeComponent();
            this.Text = string.Format("关于 {0}", AssemblyAttribute<AssemblyTitleAttribute>().Title);
            this.labelProductName.Text = AssemblyAttribute<AssemblyProductAttribute>().Product;
            this.labelVersion.Text = string.Format("版本 {0}", Assembly.GetExecutingAssembly().GetName().Version);
            this.labelCopyright.Text = AssemblyAttribute<AssemblyCopyrightAttribute>().Copyright;
            this.labelCompanyName.Text = AssemblyAttribute<AssemblyCompanyAttribute>().Company;
            this.textBoxDescription.Text = AssemblyAttribute<AssemblyDescriptionAttribute>().Description;
        }

        /// <summary>
        /// Looks up the assembly-level attribute of type T. GetCustomAttribute returns null when
        /// the assembly carries no such attribute, so the constructor relies on each attribute
        /// being present.
        /// </summary>
        private static T AssemblyAttribute<T>() where T : System.Attribute
        {
            return (T)System.Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(T));
        }

        /// <summary>
        /// Builds a two-column table. The logo fills the 33% left column across all six rows. On
        /// the right are four 26-pixel label rows, a description row that takes the remaining
        /// height, and a 36-pixel button row.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new TableLayoutPanel();
            this.logoPictureBox = new PictureBox();
            this.labelProductName = new Label();
            this.labelVersion = new Label();
            this.labelCopyright = new Label();
            this.labelCompanyName = new Label();
            this.textBoxDescription = new TextBox();
            this.okButton = new SkinButton();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33F));
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 67F));
            this.tableLayoutPanel.RowCount = 6;
            for (int i = 0; i < 4; i++)
            {
                this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
            }
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 36F));
            this.tableLayoutPanel.Controls.Add(this.logoPictureBox, 0, 0);
            this.tableLayoutPanel.SetRowSpan(this.logoPictureBox, 6);
            this.tableLayoutPanel.Controls.Add(this.labelProductName, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.labelVersion, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.labelCopyright, 1, 2);
            this.tableLayoutPanel.Controls.Add(this.labelCompanyName, 1, 3);
            this.tableLayoutPanel.Controls.Add(this.textBoxDescription, 1, 4);
            this.tableLayoutPanel.Controls.Add(this.okButton, 1, 5);
            this.tableLayoutPanel.Dock = DockStyle.Fill;
            this.tableLayoutPanel.Padding = new Padding(9);
            this.logoPictureBox.Dock = DockStyle.Fill;
            this.logoPictureBox.Image = Properties.Resources.logo_small;
            this.logoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            foreach (Label label in new[] { labelProductName, labelVersion, labelCopyright, labelCompanyName })
            {
                label.Dock = DockStyle.Fill;
                label.TextAlign = ContentAlignment.MiddleLeft;
            }
            this.textBoxDescription.Dock = DockStyle.Fill;
            this.textBoxDescription.Multiline = true;
            this.textBoxDescription.ReadOnly = true;
            this.textBoxDescription.ScrollBars = ScrollBars.Both;
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.okButton.BaseColor = Color.DodgerBlue;
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Size = new Size(100, 28);
            this.okButton.Text = "确定";
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(435, 283);
            this.Controls.Add(this.tableLayoutPanel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
