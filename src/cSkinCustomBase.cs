/*
 * Base skinned form that gives derived forms a light-blue, borderless, shadowless 1024x660 window
 * and the application icon.
 */
using System.Drawing;
using System.Windows.Forms;
using CCWin;

namespace ReadExcel.CSharp
{
    public class cSkinCustomBase : CCSkinMain
    {
        public cSkinCustomBase()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so any settings added here override the designer
            // values.
            InitFormSettings();
        }

        /// <summary>
        /// 初始化表单设置
        /// </summary>
        private void InitFormSettings()
        {
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // cSkinCustomBase
            // 
            this.BackColor = System.Drawing.Color.FromArgb(192, 225, 255);
            this.ControlBoxActive = System.Drawing.Color.FromArgb(55, 136, 255);
            this.ControlBoxDeactive = System.Drawing.Color.FromArgb(192, 225, 255);
            this.BackToColor = false;
            this.ClientSize = new System.Drawing.Size(1024, 660);
            this.EffectCaption = CCWin.TitleType.Title;
            this.ForeColor = System.Drawing.Color.Black;
            this.InheritTheme = true;
            this.Name = "cSkinCustomBase";
            this.Shadow = false;
            this.ShowBorder = false;
            this.Text = "title";
            this.TitleSuitColor = true;
            this.ResumeLayout(false);
            this.Icon = Properties.Resources.tplus_icon;
        }
    }
}
