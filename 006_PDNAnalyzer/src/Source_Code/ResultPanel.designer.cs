namespace PDNAnalyzer.Source_Code
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;

	public partial class ResultPanel : DXP.ServerPanelForm
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResultPanel));
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.buttonFlyTo = new System.Windows.Forms.Button();
			this.currentDensityUnitComboBox = new System.Windows.Forms.ComboBox();
			this.scaleGroupBox = new System.Windows.Forms.GroupBox();
			this.updateButton = new System.Windows.Forms.Button();
			this.maxTextBox = new UITest.RealNumberTextBox();
			this.minTextBox = new UITest.RealNumberTextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.manualRadioButton = new System.Windows.Forms.RadioButton();
			this.autoRadioButton = new System.Windows.Forms.RadioButton();
			this.currentDensityRadioButton = new System.Windows.Forms.RadioButton();
			this.voltageRadioButton = new System.Windows.Forms.RadioButton();
			this.layerListView = new System.Windows.Forms.ListView();
			this.NameColumn = new System.Windows.Forms.ColumnHeader();
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.checkAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.clearAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.netListView = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.probeButton = new System.Windows.Forms.Button();
			this.clearMeshButton = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.view3DButton = new System.Windows.Forms.Button();
			this.view2DButton = new System.Windows.Forms.Button();
			this.restoreViewButton = new System.Windows.Forms.Button();
			this.loadCSVButton = new System.Windows.Forms.Button();
			this.exploreButton = new System.Windows.Forms.Button();
			this.loadMeshButton = new System.Windows.Forms.Button();
			this.selvenoLogoControl1 = new PDNAnalyzer.UserControls.SELVENOLogoControl();
			this.label3 = new System.Windows.Forms.Label();
			this.thresholderTextBox = new UITest.RealNumberTextBox();
			this.groupBox2.SuspendLayout();
			this.scaleGroupBox.SuspendLayout();
			this.contextMenuStrip.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.thresholderTextBox);
			this.groupBox2.Controls.Add(this.buttonFlyTo);
			this.groupBox2.Controls.Add(this.currentDensityUnitComboBox);
			this.groupBox2.Controls.Add(this.scaleGroupBox);
			this.groupBox2.Controls.Add(this.currentDensityRadioButton);
			this.groupBox2.Controls.Add(this.voltageRadioButton);
			this.groupBox2.Controls.Add(this.layerListView);
			this.groupBox2.Controls.Add(this.netListView);
			this.groupBox2.Location = new System.Drawing.Point(9, 77);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(479, 274);
			this.groupBox2.TabIndex = 11;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Display Filter";
			// 
			// buttonFlyTo
			// 
			this.buttonFlyTo.Location = new System.Drawing.Point(278, 240);
			this.buttonFlyTo.Name = "buttonFlyTo";
			this.buttonFlyTo.Size = new System.Drawing.Size(75, 23);
			this.buttonFlyTo.TabIndex = 18;
			this.buttonFlyTo.Text = "Zoom To";
			this.buttonFlyTo.UseVisualStyleBackColor = true;
			this.buttonFlyTo.Click += new System.EventHandler(this.ButtonFlyTo_Click);
			// 
			// currentDensityUnitComboBox
			// 
			this.currentDensityUnitComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.currentDensityUnitComboBox.FormattingEnabled = true;
			this.currentDensityUnitComboBox.Items.AddRange(new object[] {
            "A/m^2",
            "A/mm^2",
            "A/mil^2"});
			this.currentDensityUnitComboBox.Location = new System.Drawing.Point(118, 51);
			this.currentDensityUnitComboBox.Name = "currentDensityUnitComboBox";
			this.currentDensityUnitComboBox.Size = new System.Drawing.Size(82, 21);
			this.currentDensityUnitComboBox.TabIndex = 17;
			// 
			// scaleGroupBox
			// 
			this.scaleGroupBox.Controls.Add(this.updateButton);
			this.scaleGroupBox.Controls.Add(this.maxTextBox);
			this.scaleGroupBox.Controls.Add(this.minTextBox);
			this.scaleGroupBox.Controls.Add(this.label2);
			this.scaleGroupBox.Controls.Add(this.label1);
			this.scaleGroupBox.Controls.Add(this.manualRadioButton);
			this.scaleGroupBox.Controls.Add(this.autoRadioButton);
			this.scaleGroupBox.Location = new System.Drawing.Point(19, 78);
			this.scaleGroupBox.Name = "scaleGroupBox";
			this.scaleGroupBox.Size = new System.Drawing.Size(187, 152);
			this.scaleGroupBox.TabIndex = 16;
			this.scaleGroupBox.TabStop = false;
			this.scaleGroupBox.Text = "Scale Option";
			// 
			// updateButton
			// 
			this.updateButton.Location = new System.Drawing.Point(9, 123);
			this.updateButton.Name = "updateButton";
			this.updateButton.Size = new System.Drawing.Size(172, 23);
			this.updateButton.TabIndex = 17;
			this.updateButton.Text = "Update";
			this.updateButton.UseVisualStyleBackColor = true;
			this.updateButton.Click += new System.EventHandler(this.UpdateButton_Click);
			// 
			// maxTextBox
			// 
			this.maxTextBox.Location = new System.Drawing.Point(38, 92);
			this.maxTextBox.Name = "maxTextBox";
			this.maxTextBox.Size = new System.Drawing.Size(143, 20);
			this.maxTextBox.TabIndex = 5;
			this.maxTextBox.Text = "0";
			this.maxTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.maxTextBox.TextType = UITest.NumberTextType.UnitNumber;
			this.maxTextBox.TextValue = 0;
			this.maxTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.ScaleTextBox_Validating);
			// 
			// minTextBox
			// 
			this.minTextBox.Location = new System.Drawing.Point(38, 66);
			this.minTextBox.Name = "minTextBox";
			this.minTextBox.Size = new System.Drawing.Size(143, 20);
			this.minTextBox.TabIndex = 4;
			this.minTextBox.Text = "0";
			this.minTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.minTextBox.TextType = UITest.NumberTextType.UnitNumber;
			this.minTextBox.TextValue = 0;
			this.minTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.ScaleTextBox_Validating);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(6, 95);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(27, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "Max";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(8, 69);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(24, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "Min";
			// 
			// manualRadioButton
			// 
			this.manualRadioButton.AutoSize = true;
			this.manualRadioButton.Location = new System.Drawing.Point(6, 42);
			this.manualRadioButton.Name = "manualRadioButton";
			this.manualRadioButton.Size = new System.Drawing.Size(60, 17);
			this.manualRadioButton.TabIndex = 1;
			this.manualRadioButton.Text = "Manual";
			this.manualRadioButton.UseVisualStyleBackColor = true;
			this.manualRadioButton.CheckedChanged += new System.EventHandler(this.AutoOrManualRadioButton_CheckedChanged);
			// 
			// autoRadioButton
			// 
			this.autoRadioButton.AutoSize = true;
			this.autoRadioButton.Checked = true;
			this.autoRadioButton.Location = new System.Drawing.Point(7, 19);
			this.autoRadioButton.Name = "autoRadioButton";
			this.autoRadioButton.Size = new System.Drawing.Size(47, 17);
			this.autoRadioButton.TabIndex = 0;
			this.autoRadioButton.TabStop = true;
			this.autoRadioButton.Text = "Auto";
			this.autoRadioButton.UseVisualStyleBackColor = true;
			// 
			// currentDensityRadioButton
			// 
			this.currentDensityRadioButton.AutoSize = true;
			this.currentDensityRadioButton.Location = new System.Drawing.Point(19, 54);
			this.currentDensityRadioButton.Name = "currentDensityRadioButton";
			this.currentDensityRadioButton.Size = new System.Drawing.Size(97, 17);
			this.currentDensityRadioButton.TabIndex = 15;
			this.currentDensityRadioButton.Text = "Current Density";
			this.currentDensityRadioButton.UseVisualStyleBackColor = true;
			// 
			// voltageRadioButton
			// 
			this.voltageRadioButton.AutoSize = true;
			this.voltageRadioButton.Checked = true;
			this.voltageRadioButton.Location = new System.Drawing.Point(19, 31);
			this.voltageRadioButton.Name = "voltageRadioButton";
			this.voltageRadioButton.Size = new System.Drawing.Size(61, 17);
			this.voltageRadioButton.TabIndex = 14;
			this.voltageRadioButton.TabStop = true;
			this.voltageRadioButton.Text = "Voltage";
			this.voltageRadioButton.UseVisualStyleBackColor = true;
			// 
			// layerListView
			// 
			this.layerListView.CheckBoxes = true;
			this.layerListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.NameColumn});
			this.layerListView.ContextMenuStrip = this.contextMenuStrip;
			this.layerListView.HideSelection = false;
			this.layerListView.Location = new System.Drawing.Point(339, 11);
			this.layerListView.Name = "layerListView";
			this.layerListView.Size = new System.Drawing.Size(131, 219);
			this.layerListView.TabIndex = 13;
			this.layerListView.UseCompatibleStateImageBehavior = false;
			this.layerListView.View = System.Windows.Forms.View.Details;
			// 
			// NameColumn
			// 
			this.NameColumn.Text = "Layer";
			this.NameColumn.Width = 121;
			// 
			// contextMenuStrip
			// 
			this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.checkAllToolStripMenuItem,
            this.clearAllToolStripMenuItem});
			this.contextMenuStrip.Name = "contextMenuStrip";
			this.contextMenuStrip.Size = new System.Drawing.Size(125, 48);
			// 
			// checkAllToolStripMenuItem
			// 
			this.checkAllToolStripMenuItem.Name = "checkAllToolStripMenuItem";
			this.checkAllToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
			this.checkAllToolStripMenuItem.Text = "Check All";
			this.checkAllToolStripMenuItem.Click += new System.EventHandler(this.CheckAllToolStripMenuItem_Click);
			// 
			// clearAllToolStripMenuItem
			// 
			this.clearAllToolStripMenuItem.Name = "clearAllToolStripMenuItem";
			this.clearAllToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
			this.clearAllToolStripMenuItem.Text = "Clear All";
			this.clearAllToolStripMenuItem.Click += new System.EventHandler(this.ClearAllToolStripMenuItem_Click);
			// 
			// netListView
			// 
			this.netListView.CheckBoxes = true;
			this.netListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this.netListView.ContextMenuStrip = this.contextMenuStrip;
			this.netListView.FullRowSelect = true;
			this.netListView.HideSelection = false;
			this.netListView.Location = new System.Drawing.Point(213, 11);
			this.netListView.Name = "netListView";
			this.netListView.Size = new System.Drawing.Size(120, 219);
			this.netListView.TabIndex = 12;
			this.netListView.UseCompatibleStateImageBehavior = false;
			this.netListView.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Net";
			this.columnHeader1.Width = 116;
			// 
			// probeButton
			// 
			this.probeButton.Location = new System.Drawing.Point(206, 19);
			this.probeButton.Name = "probeButton";
			this.probeButton.Size = new System.Drawing.Size(75, 23);
			this.probeButton.TabIndex = 12;
			this.probeButton.Text = "Probe Value";
			this.probeButton.UseVisualStyleBackColor = true;
			this.probeButton.Click += new System.EventHandler(this.ProbeButton_Click);
			// 
			// clearMeshButton
			// 
			this.clearMeshButton.Location = new System.Drawing.Point(127, 48);
			this.clearMeshButton.Name = "clearMeshButton";
			this.clearMeshButton.Size = new System.Drawing.Size(75, 23);
			this.clearMeshButton.TabIndex = 11;
			this.clearMeshButton.Text = "Clear";
			this.clearMeshButton.UseVisualStyleBackColor = true;
			this.clearMeshButton.Click += new System.EventHandler(this.ClearMeshButton_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.view3DButton);
			this.groupBox1.Controls.Add(this.view2DButton);
			this.groupBox1.Controls.Add(this.restoreViewButton);
			this.groupBox1.Controls.Add(this.probeButton);
			this.groupBox1.Controls.Add(this.groupBox2);
			this.groupBox1.Controls.Add(this.clearMeshButton);
			this.groupBox1.Controls.Add(this.loadCSVButton);
			this.groupBox1.Controls.Add(this.exploreButton);
			this.groupBox1.Controls.Add(this.loadMeshButton);
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(494, 363);
			this.groupBox1.TabIndex = 10;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Result";
			// 
			// view3DButton
			// 
			this.view3DButton.Location = new System.Drawing.Point(364, 48);
			this.view3DButton.Name = "view3DButton";
			this.view3DButton.Size = new System.Drawing.Size(75, 23);
			this.view3DButton.TabIndex = 15;
			this.view3DButton.Text = "3D View";
			this.view3DButton.UseVisualStyleBackColor = true;
			this.view3DButton.Click += new System.EventHandler(this.View3DButton_Click);
			// 
			// view2DButton
			// 
			this.view2DButton.Location = new System.Drawing.Point(287, 48);
			this.view2DButton.Name = "view2DButton";
			this.view2DButton.Size = new System.Drawing.Size(75, 23);
			this.view2DButton.TabIndex = 14;
			this.view2DButton.Text = "2D View";
			this.view2DButton.UseVisualStyleBackColor = true;
			this.view2DButton.Click += new System.EventHandler(this.View2DButton_Click);
			// 
			// restoreViewButton
			// 
			this.restoreViewButton.Location = new System.Drawing.Point(287, 19);
			this.restoreViewButton.Name = "restoreViewButton";
			this.restoreViewButton.Size = new System.Drawing.Size(152, 23);
			this.restoreViewButton.TabIndex = 13;
			this.restoreViewButton.Text = "Restore Previous View";
			this.restoreViewButton.UseVisualStyleBackColor = true;
			this.restoreViewButton.Click += new System.EventHandler(this.RestoreViewButton_Click);
			// 
			// loadCSVButton
			// 
			this.loadCSVButton.Location = new System.Drawing.Point(6, 19);
			this.loadCSVButton.Name = "loadCSVButton";
			this.loadCSVButton.Size = new System.Drawing.Size(117, 23);
			this.loadCSVButton.TabIndex = 9;
			this.loadCSVButton.Text = "Load CSV File";
			this.loadCSVButton.UseVisualStyleBackColor = true;
			this.loadCSVButton.Click += new System.EventHandler(this.LoadCSVButton_Click);
			// 
			// exploreButton
			// 
			this.exploreButton.Location = new System.Drawing.Point(6, 48);
			this.exploreButton.Name = "exploreButton";
			this.exploreButton.Size = new System.Drawing.Size(117, 23);
			this.exploreButton.TabIndex = 8;
			this.exploreButton.Text = "Explore To Result";
			this.exploreButton.UseVisualStyleBackColor = true;
			this.exploreButton.Click += new System.EventHandler(this.ExploreButton_Click);
			// 
			// loadMeshButton
			// 
			this.loadMeshButton.Location = new System.Drawing.Point(127, 19);
			this.loadMeshButton.Name = "loadMeshButton";
			this.loadMeshButton.Size = new System.Drawing.Size(75, 23);
			this.loadMeshButton.TabIndex = 6;
			this.loadMeshButton.Text = "Load Plot";
			this.loadMeshButton.UseVisualStyleBackColor = true;
			this.loadMeshButton.Click += new System.EventHandler(this.LoadMeshButton_Click);
			// 
			// selvenoLogoControl1
			// 
			this.selvenoLogoControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.selvenoLogoControl1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("selvenoLogoControl1.BackgroundImage")));
			this.selvenoLogoControl1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.selvenoLogoControl1.Location = new System.Drawing.Point(387, 369);
			this.selvenoLogoControl1.Name = "selvenoLogoControl1";
			this.selvenoLogoControl1.Size = new System.Drawing.Size(101, 16);
			this.selvenoLogoControl1.TabIndex = 11;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(16, 245);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(129, 13);
			this.label3.TabIndex = 20;
			this.label3.Text = "Current Density Threshold";
			// 
			// thresholderTextBox
			// 
			this.thresholderTextBox.Location = new System.Drawing.Point(160, 242);
			this.thresholderTextBox.Name = "thresholderTextBox";
			this.thresholderTextBox.Size = new System.Drawing.Size(112, 20);
			this.thresholderTextBox.TabIndex = 19;
			this.thresholderTextBox.Text = "0";
			this.thresholderTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.thresholderTextBox.TextType = UITest.NumberTextType.UnitNumber;
			this.thresholderTextBox.TextValue = 0;
			// 
			// ResultPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(494, 392);
			this.Controls.Add(this.selvenoLogoControl1);
			this.Controls.Add(this.groupBox1);
			this.KeyPreview = true;
			this.Name = "ResultPanel";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.scaleGroupBox.ResumeLayout(false);
			this.scaleGroupBox.PerformLayout();
			this.contextMenuStrip.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private GroupBox groupBox2;
		private RadioButton currentDensityRadioButton;
		private RadioButton voltageRadioButton;
		private ListView layerListView;
		private ColumnHeader NameColumn;
		private ListView netListView;
		private ColumnHeader columnHeader1;
		private GroupBox groupBox1;
		private Button clearMeshButton;
		private Button loadCSVButton;
		private Button exploreButton;
		private Button loadMeshButton;
		private Button probeButton;
		private Button updateButton;
		private GroupBox scaleGroupBox;
		private UITest.RealNumberTextBox maxTextBox;
		private UITest.RealNumberTextBox minTextBox;
		private Label label2;
		private Label label1;
		private RadioButton manualRadioButton;
		private RadioButton autoRadioButton;
		private ContextMenuStrip contextMenuStrip;
		private ToolStripMenuItem checkAllToolStripMenuItem;
		private ToolStripMenuItem clearAllToolStripMenuItem;
		private PDNAnalyzer.UserControls.SELVENOLogoControl selvenoLogoControl1;
		private Button restoreViewButton;
		private ComboBox currentDensityUnitComboBox;
		private Button view3DButton;
		private Button view2DButton;
		private UITest.RealNumberTextBox thresholderTextBox;
		private Button buttonFlyTo;
		private Label label3;
	}
}
