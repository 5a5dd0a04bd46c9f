using System.Drawing;
using System.Windows.Forms;
using PDNAnalyzer.CommonControl;

namespace PDNAnalyzer.Menu {
  partial class FrmRemoteSource {
    /// <summary>
    /// The name filter on top, the grid below it, and the export link and buttons at the bottom.
    /// </summary>
    private void InitializeComponent() {
      this.txtFilter = new FilterTextBox();
      this.component = new GridComponent();
      this.panelButtons = new Panel();
      this.linkLabel1 = new LinkLabel();
      this.btnSave = new Button();
      this.btnClose = new Button();
      this.SuspendLayout();

      this.txtFilter.Dock = DockStyle.Top;
      this.component.Dock = DockStyle.Fill;
      this.component.AutoGenerateColumns = false;
      this.component.AllowUserToAddRows = false;
      this.component.AllowUserToDeleteRows = false;

      this.linkLabel1.Text = "Export to Excel";
      this.linkLabel1.Location = new Point(12, 12);
      this.linkLabel1.Size = new Size(120, 20);
      this.linkLabel1.LinkClicked += this.linkLabel1_LinkClicked;
      this.btnSave.Text = "Save";
      this.btnSave.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.btnSave.Location = new Point(536, 8);
      this.btnSave.Click += this.btnSave_Click;
      this.btnClose.Text = "Close";
      this.btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.btnClose.Location = new Point(617, 8);
      this.btnClose.Click += this.btnClose_Click;
      this.panelButtons.Dock = DockStyle.Bottom;
      this.panelButtons.Height = 40;
      this.panelButtons.Size = new Size(704, 40);
      this.panelButtons.Controls.AddRange(new Control[] { linkLabel1, btnSave, btnClose });

      this.ClientSize = new Size(704, 360);
      this.Controls.Add(this.component);
      this.Controls.Add(this.txtFilter);
      this.Controls.Add(this.panelButtons);
      this.StartPosition = FormStartPosition.CenterParent;
      this.FormClosing += this.FrmRemoteSource_FormClosing;
      this.Load += this.FrmRemoteSource_Load;
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private FilterTextBox txtFilter;
    private GridComponent component;
    private Panel panelButtons;
    private LinkLabel linkLabel1;
    private Button btnSave;
    private Button btnClose;
  }
}
