/*
 * A two-button dialog. The caller first sets the title, icon and button captions through
 * SetExtendMsgBox, then the body through SetExtendMsgBoxContent, and then shows the form. The
 * result it gets back is the DialogResult of the button pressed. Enter and Escape act as the first
 * and second buttons.
 */
using CCWin.SkinClass;
using CCWin.SkinControl;
using System.Drawing;
using System.Windows.Forms;

namespace ReadExcel.CSharp.Fanli.LiteForm
{
    /// <summary>
    /// 带图标、可滚动多行内容和两个按钮的提示框：第一个按钮返回 OK，第二个返回 Cancel。
    /// </summary>
    public class FormExtendMsgBox : Form
    {
        private PictureBox picIcon;
        private TextBox txtContent;
        private FlowLayoutPanel flowLayoutPanel1;
        private SkinButton skinButton1;
        private SkinButton skinButton2;

        public FormExtendMsgBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 设置标题、图标和两个按钮的文字
        /// </summary>
        public void SetExtendMsgBox(string title, MessageBoxIcon icon, string firstButtonText, string secondButtonText)
        {
            this.Text = title;
            skinButton1.Text = firstButtonText;
            skinButton2.Text = secondButtonText;
            switch (icon)
            {
                case MessageBoxIcon.Error:
                    picIcon.Image = SystemIcons.Error.ToBitmap();
                    break;
                case MessageBoxIcon.Warning:
                    picIcon.Image = SystemIcons.Warning.ToBitmap();
                    break;
                case MessageBoxIcon.Question:
                    picIcon.Image = SystemIcons.Question.ToBitmap();
                    break;
                case MessageBoxIcon.Information:
                    picIcon.Image = SystemIcons.Information.ToBitmap();
                    break;
                // MessageBoxIcon aliases such as Hand, Stop, Exclamation and Asterisk share the
                // values of the cases above and take their icons, so only None, or a value cast
                // from another number, lands here with no picture.
                default:
                    picIcon.Image = null;
                    break;
            }
        }

        /// <summary>
        /// 设置提示内容（只读，可滚动）
        /// </summary>
        public void SetExtendMsgBoxContent(string text)
        {
            txtContent.Text = text;
            // After the text is replaced, this puts the caret at the start with nothing selected.
            txtContent.Select(0, 0);
        }

        /// <summary>
        /// In the right-to-left panel, skinButton2 is added first, so it sits at the far right and
        /// skinButton1 sits to its left. On the form, the fill text box is added first and the
        /// bottom panel last, so the panel and the picture dock before the text box takes the space
        /// that is left.
        /// </summary>
        private void InitializeComponent()
        {
            this.picIcon = new PictureBox();
            this.txtContent = new TextBox();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.skinButton1 = new SkinButton();
            this.skinButton2 = new SkinButton();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();

            this.picIcon.Dock = DockStyle.Left;
            this.picIcon.Size = new Size(56, 56);
            this.picIcon.SizeMode = PictureBoxSizeMode.CenterImage;

            this.txtContent.BackColor = Color.White;
            this.txtContent.Dock = DockStyle.Fill;
            this.txtContent.Multiline = true;
            this.txtContent.ReadOnly = true;
            this.txtContent.ScrollBars = ScrollBars.Vertical;

            this.flowLayoutPanel1.Controls.Add(this.skinButton2);
            this.flowLayoutPanel1.Controls.Add(this.skinButton1);
            this.flowLayoutPanel1.Dock = DockStyle.Bottom;
            this.flowLayoutPanel1.FlowDirection = FlowDirection.RightToLeft;
            this.flowLayoutPanel1.Size = new Size(384, 36);

            foreach (SkinButton btn in new[] { this.skinButton1, this.skinButton2 })
            {
                btn.BackColor = Color.Transparent;
                btn.BaseColor = Color.DodgerBlue;
                btn.BorderColor = Color.RoyalBlue;
                btn.ControlState = ControlState.Normal;
                btn.Size = new Size(100, 28);
                btn.UseVisualStyleBackColor = false;
            }
            this.skinButton1.DialogResult = DialogResult.OK;
            this.skinButton1.Text = "确定";
            this.skinButton2.DialogResult = DialogResult.Cancel;
            this.skinButton2.Text = "取消";

            this.AcceptButton = this.skinButton1;
            this.CancelButton = this.skinButton2;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(384, 241);
            this.Controls.Add(this.txtContent);
            this.Controls.Add(this.picIcon);
            this.Controls.Add(this.flowLayoutPanel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Name = "FormExtendMsgBox";
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
