// Stand-in for the closed CCWin skin library, which no registry serves: plain WinForms subclasses
// with only the members the project's files call. The skin settings are kept and not drawn.
using System.Drawing;
using System.Windows.Forms;
using CCWin.SkinClass;

namespace CCWin
{
    public enum TitleType { None, Title, EffectTitle }

    public enum MobileStyle { None, TitleMobile, Mobile }

    public class CCSkinMain : Form
    {
        public Color ControlBoxActive { get; set; }
        public Color ControlBoxDeactive { get; set; }
        public bool BackToColor { get; set; }
        public TitleType EffectCaption { get; set; }
        public bool InheritTheme { get; set; }
        public bool Shadow { get; set; }
        public bool ShowBorder { get; set; }
        public bool TitleSuitColor { get; set; }
        public MobileStyle Mobile { get; set; }
        public int Radius { get; set; }
        public Color MdiBackColor { get; set; }

        /// <summary>The skin keeps its controls at their designed size when the form scales to the font.</summary>
        protected override bool ScaleChildren { get { return false; } }
    }

    public static class MessageBoxEx
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // This stub shows the standard system message box. CCWin's MessageBoxEx draws its own
            // skinned dialog instead.
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }
}

namespace CCWin.SkinClass
{
    public enum ControlState { Normal, Hover, Pressed, Focused }

    [System.Flags]
    public enum RoundStyle { None = 0, TopLeft = 1, TopRight = 2, BottomLeft = 4, BottomRight = 8, All = 15 }
}

namespace CCWin.SkinControl
{
    public class SkinButton : Button
    {
        public Rectangle BackRectangle { get; set; }
        public Color BaseColor { get; set; }
        public Color BorderColor { get; set; }
        public ControlState ControlState { get; set; }
        public Image DownBack { get; set; }
        public Image MouseBack { get; set; }
        public Image NormlBack { get; set; }
    }

    public class SkinLabel : Label
    {
        public Color BorderColor { get; set; }
    }

    /// <summary>The text box inside SkinTextBox.</summary>
    public class WaterTextBox : TextBox
    {
        public Color WaterColor { get; set; }
        public string WaterText { get; set; }
    }

    /// <summary>A panel around one WaterTextBox; Text is the inner box's text.</summary>
    public class SkinTextBox : UserControl
    {
        public SkinTextBox()
        {
            SkinTxt = new WaterTextBox();
            Controls.Add(SkinTxt);
        }

        public WaterTextBox SkinTxt { get; private set; }
        public override string Text { get { return SkinTxt.Text; } set { SkinTxt.Text = value; } }
        public char IsPasswordChat { get { return SkinTxt.PasswordChar; } set { SkinTxt.PasswordChar = value; } }
        public bool IsSystemPasswordChar { get { return SkinTxt.UseSystemPasswordChar; } set { SkinTxt.UseSystemPasswordChar = value; } }
        public string[] Lines { get { return SkinTxt.Lines; } set { SkinTxt.Lines = value; } }
        public int MaxLength { get { return SkinTxt.MaxLength; } set { SkinTxt.MaxLength = value; } }
        public bool Multiline { get { return SkinTxt.Multiline; } set { SkinTxt.Multiline = value; } }
        public bool ReadOnly { get { return SkinTxt.ReadOnly; } set { SkinTxt.ReadOnly = value; } }
        public ScrollBars ScrollBars { get { return SkinTxt.ScrollBars; } set { SkinTxt.ScrollBars = value; } }
        public HorizontalAlignment TextAlign { get { return SkinTxt.TextAlign; } set { SkinTxt.TextAlign = value; } }
        public bool WordWrap { get { return SkinTxt.WordWrap; } set { SkinTxt.WordWrap = value; } }
        public Color WaterColor { get { return SkinTxt.WaterColor; } set { SkinTxt.WaterColor = value; } }
        public string WaterText { get { return SkinTxt.WaterText; } set { SkinTxt.WaterText = value; } }
        public Image DownBack { get; set; }
        public Image MouseBack { get; set; }
        public Image NormlBack { get; set; }
        public Image Icon { get; set; }
        public bool IconIsButton { get; set; }
        public ControlState IconMouseState { get; set; }
        public ControlState MouseState { get; set; }
    }

    /// <summary>A combo box that draws its own items, so OwnerDrawFixed still shows them.</summary>
    public class SkinComboBox : ComboBox
    {
        public string WaterText { get; set; }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font, e.Bounds, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }

    /// <summary>A date picker whose text and Text are one value, written as yyyy-M-d.</summary>
    public class SkinDateTimePicker : UserControl
    {
        private readonly DateTimePicker picker = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "yyyy-M-d", Dock = DockStyle.Fill };

        public SkinDateTimePicker()
        {
            Controls.Add(picker);
        }

        public string text { get { return picker.Value.ToString("yyyy-M-d"); } set { picker.Value = System.DateTime.Parse(value); } }
        public override string Text { get { return text; } set { text = value; } }
        public Font font { get { return picker.Font; } set { picker.Font = value; } }
        public int DropDownHeight { get; set; }
        public int DropDownWidth { get; set; }
        public ComboBoxStyle DropDownStyle { get; set; }
        public object Items { get; set; }
    }

    public class SkinMenuStrip : MenuStrip
    {
        /// <summary>Keeps the menu's own height: Mono's MenuStrip takes the height it is given.</summary>
        public new Size Size { get { return base.Size; } set { base.Size = new Size(value.Width, base.Size.Height); } }
        public Color Arrow { get; set; }
        public Color Back { get; set; }
        public int BackRadius { get; set; }
        public Rectangle BackRectangle { get; set; }
        public Color Base { get; set; }
        public Color BaseFore { get; set; }
        public bool BaseForeAnamorphosis { get; set; }
        public int BaseForeAnamorphosisBorder { get; set; }
        public Color BaseForeAnamorphosisColor { get; set; }
        public Color BaseHoverFore { get; set; }
        public bool BaseItemAnamorphosis { get; set; }
        public Color BaseItemBorder { get; set; }
        public bool BaseItemBorderShow { get; set; }
        public Image BaseItemDown { get; set; }
        public Color BaseItemHover { get; set; }
        public Image BaseItemMouse { get; set; }
        public Color BaseItemPressed { get; set; }
        public int BaseItemRadius { get; set; }
        public RoundStyle BaseItemRadiusStyle { get; set; }
        public Color BaseItemSplitter { get; set; }
        public Color DropDownImageSeparator { get; set; }
        public Color Fore { get; set; }
        public Color HoverFore { get; set; }
        public bool ItemAnamorphosis { get; set; }
        public Color ItemBorder { get; set; }
        public bool ItemBorderShow { get; set; }
        public Color ItemHover { get; set; }
        public Color ItemPressed { get; set; }
        public int ItemRadius { get; set; }
        public RoundStyle ItemRadiusStyle { get; set; }
        public RoundStyle RadiusStyle { get; set; }
        public bool SkinAllColor { get; set; }
        public bool TitleAnamorphosis { get; set; }
        public Color TitleColor { get; set; }
        public int TitleRadius { get; set; }
        public RoundStyle TitleRadiusStyle { get; set; }
    }
}
