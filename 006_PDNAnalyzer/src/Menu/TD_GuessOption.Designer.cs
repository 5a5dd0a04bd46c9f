using System.Drawing;
using System.Windows.Forms;
using PDNAnalyzer.ResourceTrans;

namespace PDNAnalyzer.Menu {
  partial class TD_GuessOption {
    /// <summary>
    /// Rows V, I and R; each column pair is a box and a label with the stored value: load (Min)
    /// left, source (Max) right. The check box starts from its stored setting.
    /// </summary>
    private void InitializeComponent() {
      this.txtMinV = new TextBox(); this.txtMinI = new TextBox(); this.txtMinR = new TextBox();
      this.txtMaxV = new TextBox(); this.txtMaxI = new TextBox(); this.txtMaxR = new TextBox();
      this.lbMinV = new Label(); this.lbMinI = new Label(); this.lbMinR = new Label();
      this.lbMaxV = new Label(); this.lbMaxI = new Label(); this.lbMaxR = new Label();
      this.chkRefCompSame = new CheckBox();
      this.buttonOK = new Button();
      this.buttonCancel = new Button();
      this.SuspendLayout();

      this.Controls.Add(new Label { Text = "Load", Location = new Point(125, 12), Size = new Size(150, 20) });
      this.Controls.Add(new Label { Text = "Source", Location = new Point(295, 12), Size = new Size(150, 20) });
      string[] rows = { "Voltage (V):", "Current (A):", "Resistance (Ohm):" };
      Control[,] cells = { { txtMinV, lbMinV, txtMaxV, lbMaxV }, { txtMinI, lbMinI, txtMaxI, lbMaxI }, { txtMinR, lbMinR, txtMaxR, lbMaxR } };
      for (int row = 0; row < 3; row++) {
        int y = 36 + 28 * row;
        this.Controls.Add(new Label { Text = rows[row], Location = new Point(12, y), Size = new Size(112, 22) });
        for (int col = 0; col < 4; col++) {
          cells[row, col].Location = new Point(125 + 85 * col, y);
          cells[row, col].Size = new Size(80, 22);
          this.Controls.Add(cells[row, col]);
        }
      }

      this.chkRefCompSame.Text = "Same values for every component with the same reference";
      this.chkRefCompSame.Location = new Point(12, 124);
      this.chkRefCompSame.Size = new Size(420, 22);
      this.chkRefCompSame.Checked = Settings.Default.GuessValueEffectAll;
      this.buttonOK.Text = "OK";
      this.buttonOK.Location = new Point(312, 158);
      this.buttonOK.DialogResult = DialogResult.OK;
      this.buttonOK.Click += this.buttonOK_Click;
      this.buttonCancel.Text = "Cancel";
      this.buttonCancel.Location = new Point(393, 158);
      this.buttonCancel.Click += this.buttonCancel_Click;

      this.AcceptButton = this.buttonOK;
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new Size(480, 194);
      this.Controls.AddRange(new Control[] { chkRefCompSame, buttonOK, buttonCancel });
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "Guess Option";
      this.ResumeLayout(false);
    }

    private TextBox txtMinV;
    private TextBox txtMinI;
    private TextBox txtMinR;
    private TextBox txtMaxV;
    private TextBox txtMaxI;
    private TextBox txtMaxR;
    private Label lbMinV;
    private Label lbMinI;
    private Label lbMinR;
    private Label lbMaxV;
    private Label lbMaxI;
    private Label lbMaxR;
    private CheckBox chkRefCompSame;
    private Button buttonOK;
    private Button buttonCancel;
  }
}
