namespace ReadExcel.CSharp.Main {
	partial class FormMainWindow {
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		/// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows 窗体设计器生成的代码

		/// <summary>
		/// 设计器支持所需的方法 - 不要
		/// 使用代码编辑器修改此方法的内容。
		/// </summary>
		private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMainWindow));
            this.lnkCurrentAccount = new System.Windows.Forms.LinkLabel();
            this.tipCurrentAccount = new System.Windows.Forms.ToolTip(this.components);
            this.smuMain = new CCWin.SkinControl.SkinMenuStrip();
            this.基础设置ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.存货与客户类别关系ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.存货与客户返利明细ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.返利参与客户配置ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.批量修改客户返利明细ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.返利计算ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.销货数据获取ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.报表查看ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.导入模板ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.窗口ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.帮助ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.疑难解答ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.检查版本ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.关于ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.smuMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // lnkCurrentAccount
            // 
            this.lnkCurrentAccount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lnkCurrentAccount.Font = new System.Drawing.Font("宋体", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lnkCurrentAccount.Location = new System.Drawing.Point(810, 2);
            this.lnkCurrentAccount.Name = "lnkCurrentAccount";
            this.lnkCurrentAccount.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lnkCurrentAccount.Size = new System.Drawing.Size(100, 18);
            this.lnkCurrentAccount.TabIndex = 3;
            this.lnkCurrentAccount.TabStop = true;
            this.lnkCurrentAccount.Text = "欢迎信息";
            this.lnkCurrentAccount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lnkCurrentAccount.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkCurrentAccount_LinkClicked);
            // 
            // tipCurrentAccount
            // 
            this.tipCurrentAccount.AutoPopDelay = 6000;
            this.tipCurrentAccount.InitialDelay = 500;
            this.tipCurrentAccount.IsBalloon = true;
            this.tipCurrentAccount.ReshowDelay = 100;
            this.tipCurrentAccount.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            // 
            // smuMain
            // 
            this.smuMain.Arrow = System.Drawing.Color.Black;
            this.smuMain.Back = System.Drawing.Color.White;
            this.smuMain.BackRadius = 4;
            this.smuMain.BackRectangle = new System.Drawing.Rectangle(10, 10, 10, 10);
            this.smuMain.Base = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(225)))), ((int)(((byte)(255)))));
            this.smuMain.BaseFore = System.Drawing.Color.Black;
            this.smuMain.BaseForeAnamorphosis = false;
            this.smuMain.BaseForeAnamorphosisBorder = 4;
            this.smuMain.BaseForeAnamorphosisColor = System.Drawing.Color.White;
            this.smuMain.BaseHoverFore = System.Drawing.Color.White;
            this.smuMain.BaseItemAnamorphosis = true;
            this.smuMain.BaseItemBorder = System.Drawing.Color.FromArgb(((int)(((byte)(60)))), ((int)(((byte)(148)))), ((int)(((byte)(212)))));
            this.smuMain.BaseItemBorderShow = true;
            this.smuMain.BaseItemDown = ((System.Drawing.Image)(resources.GetObject("smuMain.BaseItemDown")));
            this.smuMain.BaseItemHover = System.Drawing.Color.FromArgb(((int)(((byte)(60)))), ((int)(((byte)(148)))), ((int)(((byte)(212)))));
            this.smuMain.BaseItemMouse = ((System.Drawing.Image)(resources.GetObject("smuMain.BaseItemMouse")));
            this.smuMain.BaseItemPressed = System.Drawing.Color.FromArgb(((int)(((byte)(60)))), ((int)(((byte)(148)))), ((int)(((byte)(212)))));
            this.smuMain.BaseItemRadius = 4;
            this.smuMain.BaseItemRadiusStyle = ((CCWin.SkinClass.RoundStyle)(((((CCWin.SkinClass.RoundStyle.TopLeft | CCWin.SkinClass.RoundStyle.TopRight) 
            | CCWin.SkinClass.RoundStyle.BottomLeft) 
            | CCWin.SkinClass.RoundStyle.BottomRight))));
            this.smuMain.BaseItemSplitter = System.Drawing.Color.FromArgb(((int)(((byte)(60)))), ((int)(((byte)(148)))), ((int)(((byte)(212)))));
            this.smuMain.DropDownImageSeparator = System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(197)))), ((int)(((byte)(197)))));
            this.smuMain.Fore = System.Drawing.Color.Black;
            this.smuMain.HoverFore = System.Drawing.Color.White;
            this.smuMain.ItemAnamorphosis = true;
            this.smuMain.ItemBorder = System.Drawing.Color.FromArgb(((int)(((byte)(60)))), ((int)(((byte)(148)))), ((int)(((byte)(212)))));
            this.smuMain.ItemBorderShow = true;
            this.smuMain.ItemHover = System.Drawing.Color.FromArgb(((int)(((byte)(60)))), ((int)(((byte)(148)))), ((int)(((byte)(212)))));
            this.smuMain.ItemPressed = System.Drawing.Color.FromArgb(((int)(((byte)(60)))), ((int)(((byte)(148)))), ((int)(((byte)(212)))));
            this.smuMain.ItemRadius = 4;
            this.smuMain.ItemRadiusStyle = ((CCWin.SkinClass.RoundStyle)(((((CCWin.SkinClass.RoundStyle.TopLeft | CCWin.SkinClass.RoundStyle.TopRight) 
            | CCWin.SkinClass.RoundStyle.BottomLeft) 
            | CCWin.SkinClass.RoundStyle.BottomRight))));
            this.smuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.基础设置ToolStripMenuItem,
            this.返利计算ToolStripMenuItem,
            this.报表查看ToolStripMenuItem,
            this.导入模板ToolStripMenuItem,
            this.窗口ToolStripMenuItem,
            this.帮助ToolStripMenuItem});
            this.smuMain.Location = new System.Drawing.Point(4, 28);
            this.smuMain.MdiWindowListItem = this.窗口ToolStripMenuItem;
            this.smuMain.Name = "smuMain";
            this.smuMain.RadiusStyle = ((CCWin.SkinClass.RoundStyle)((((CCWin.SkinClass.RoundStyle.TopLeft | CCWin.SkinClass.RoundStyle.BottomLeft) 
            | CCWin.SkinClass.RoundStyle.BottomRight) 
            | CCWin.SkinClass.RoundStyle.TopRight)));
            this.smuMain.Size = this.Size;
            this.smuMain.SkinAllColor = true;
            this.smuMain.TabIndex = 1;
            this.smuMain.Text = "skinMenuStrip1";
            this.smuMain.TitleAnamorphosis = true;
            this.smuMain.TitleColor = System.Drawing.Color.FromArgb(((int)(((byte)(209)))), ((int)(((byte)(228)))), ((int)(((byte)(236)))));
            this.smuMain.TitleRadius = 4;
            this.smuMain.TitleRadiusStyle = ((CCWin.SkinClass.RoundStyle)((((CCWin.SkinClass.RoundStyle.TopLeft | CCWin.SkinClass.RoundStyle.BottomLeft) 
            | CCWin.SkinClass.RoundStyle.BottomRight) 
            | CCWin.SkinClass.RoundStyle.TopRight)));
            // 
            // 基础设置ToolStripMenuItem
            // 
            this.基础设置ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.存货与客户类别关系ToolStripMenuItem,
            this.存货与客户返利明细ToolStripMenuItem,
            this.返利参与客户配置ToolStripMenuItem,
            this.批量修改客户返利明细ToolStripMenuItem});
            this.基础设置ToolStripMenuItem.Name = "基础设置ToolStripMenuItem";
            this.基础设置ToolStripMenuItem.Size = new System.Drawing.Size(68, 21);
            this.基础设置ToolStripMenuItem.Text = "基础设置";
            // 
            // 存货与客户类别关系ToolStripMenuItem
            // 
            this.存货与客户类别关系ToolStripMenuItem.Name = "存货与客户类别关系ToolStripMenuItem";
            this.存货与客户类别关系ToolStripMenuItem.Size = new System.Drawing.Size(196, 22);
            this.存货与客户类别关系ToolStripMenuItem.Text = "存货与客户类别关系";
            this.存货与客户类别关系ToolStripMenuItem.Click += new System.EventHandler(this.存货与客户类别关系ToolStripMenuItem_Click);
            // 
            // 存货与客户返利明细ToolStripMenuItem
            // 
            this.存货与客户返利明细ToolStripMenuItem.Name = "存货与客户返利明细ToolStripMenuItem";
            this.存货与客户返利明细ToolStripMenuItem.Size = new System.Drawing.Size(196, 22);
            this.存货与客户返利明细ToolStripMenuItem.Text = "存货与客户返利明细";
            this.存货与客户返利明细ToolStripMenuItem.Click += new System.EventHandler(this.存货与客户返利明细ToolStripMenuItem_Click);
            // 
            // 返利参与客户配置ToolStripMenuItem
            // 
            this.返利参与客户配置ToolStripMenuItem.Name = "返利参与客户配置ToolStripMenuItem";
            this.返利参与客户配置ToolStripMenuItem.Size = new System.Drawing.Size(196, 22);
            this.返利参与客户配置ToolStripMenuItem.Text = "返利参与客户配置";
            this.返利参与客户配置ToolStripMenuItem.Click += new System.EventHandler(this.返利参与客户配置ToolStripMenuItem_Click);
            // 
            // 批量修改客户返利明细ToolStripMenuItem
            // 
            this.批量修改客户返利明细ToolStripMenuItem.Name = "批量修改客户返利明细ToolStripMenuItem";
            this.批量修改客户返利明细ToolStripMenuItem.Size = new System.Drawing.Size(196, 22);
            this.批量修改客户返利明细ToolStripMenuItem.Text = "批量修改客户返利明细";
            this.批量修改客户返利明细ToolStripMenuItem.Click += new System.EventHandler(this.批量修改客户返利明细ToolStripMenuItem_Click);
            // 
            // 返利计算ToolStripMenuItem
            // 
            this.返利计算ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.销货数据获取ToolStripMenuItem});
            this.返利计算ToolStripMenuItem.Name = "返利计算ToolStripMenuItem";
            this.返利计算ToolStripMenuItem.Size = new System.Drawing.Size(68, 21);
            this.返利计算ToolStripMenuItem.Text = "返利计算";
            // 
            // 销货数据获取ToolStripMenuItem
            // 
            this.销货数据获取ToolStripMenuItem.Name = "销货数据获取ToolStripMenuItem";
            this.销货数据获取ToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.销货数据获取ToolStripMenuItem.Text = "销货数据获取";
            this.销货数据获取ToolStripMenuItem.Click += new System.EventHandler(this.销货数据获取ToolStripMenuItem_Click);
            // 
            // 报表查看ToolStripMenuItem
            // 
            this.报表查看ToolStripMenuItem.Name = "报表查看ToolStripMenuItem";
            this.报表查看ToolStripMenuItem.Size = new System.Drawing.Size(68, 21);
            this.报表查看ToolStripMenuItem.Text = "报表查看";
            this.报表查看ToolStripMenuItem.Click += new System.EventHandler(this.报表查看ToolStripMenuItem_Click);
            // 
            // 导入模板ToolStripMenuItem
            // 
            this.导入模板ToolStripMenuItem.Name = "导入模板ToolStripMenuItem";
            this.导入模板ToolStripMenuItem.Size = new System.Drawing.Size(68, 21);
            this.导入模板ToolStripMenuItem.Text = "导入模板";
            this.导入模板ToolStripMenuItem.Click += new System.EventHandler(this.导入模板ToolStripMenuItem_Click);
            // 
            // 窗口ToolStripMenuItem
            // 
            this.窗口ToolStripMenuItem.Name = "窗口ToolStripMenuItem";
            this.窗口ToolStripMenuItem.Size = new System.Drawing.Size(44, 21);
            this.窗口ToolStripMenuItem.Text = "窗口";
            // 
            // 帮助ToolStripMenuItem
            // 
            this.帮助ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.疑难解答ToolStripMenuItem,
            this.检查版本ToolStripMenuItem,
            this.关于ToolStripMenuItem});
            this.帮助ToolStripMenuItem.Name = "帮助ToolStripMenuItem";
            this.帮助ToolStripMenuItem.Size = new System.Drawing.Size(44, 21);
            this.帮助ToolStripMenuItem.Text = "帮助";
            // 
            // 疑难解答ToolStripMenuItem
            // 
            this.疑难解答ToolStripMenuItem.Name = "疑难解答ToolStripMenuItem";
            this.疑难解答ToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.疑难解答ToolStripMenuItem.Text = "疑难解答";
            this.疑难解答ToolStripMenuItem.Click += new System.EventHandler(this.疑难解答ToolStripMenuItem_Click);
            // 
            // 检查版本ToolStripMenuItem
            // 
            this.检查版本ToolStripMenuItem.Name = "检查版本ToolStripMenuItem";
            this.检查版本ToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.检查版本ToolStripMenuItem.Text = "检查新版本";
            this.检查版本ToolStripMenuItem.Click += new System.EventHandler(this.检查版本ToolStripMenuItem_Click);
            // 
            // 关于ToolStripMenuItem
            // 
            this.关于ToolStripMenuItem.Name = "关于ToolStripMenuItem";
            this.关于ToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.关于ToolStripMenuItem.Text = "关于";
            this.关于ToolStripMenuItem.Click += new System.EventHandler(this.关于ToolStripMenuItem_Click);
            // 
            // FormMainWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = this.Size;
            this.Controls.Add(this.lnkCurrentAccount);
            this.Controls.Add(this.smuMain);
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.smuMain;
            this.MdiBackColor = System.Drawing.Color.Gray;
            this.Name = "FormMainWindow";
            this.Text = "主窗体";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMainWindow_FormClosing);
            this.Load += new System.EventHandler(this.FormMainWindow_Load);
            this.smuMain.ResumeLayout(false);
            this.smuMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

		private CCWin.SkinControl.SkinMenuStrip smuMain;
		private System.Windows.Forms.ToolStripMenuItem 基础设置ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 存货与客户类别关系ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 存货与客户返利明细ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 返利计算ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 报表查看ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 窗口ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 销货数据获取ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 导入模板ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 帮助ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 疑难解答ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 关于ToolStripMenuItem;
		private System.Windows.Forms.LinkLabel lnkCurrentAccount;
		private System.Windows.Forms.ToolTip tipCurrentAccount;
		private System.Windows.Forms.ToolStripMenuItem 检查版本ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 返利参与客户配置ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 批量修改客户返利明细ToolStripMenuItem;
	}
}
