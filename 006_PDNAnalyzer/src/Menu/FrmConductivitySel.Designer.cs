using System.Drawing;
using System.Windows.Forms;

namespace PDNAnalyzer.Menu {
  partial class FrmConductivitySel {
    private void InitializeComponent() {
      this.optCopper = new RadioButton();
      this.cmbCopperSelect = new ComboBox();
      this.optCustom = new RadioButton();
      this.lbBaseConduc = new Label();
      this.txtbConduc = new TextBox();
      this.txtBaseT = new TextBox();
      this.txtWorkT = new TextBox();
      this.txtCoefficient = new TextBox();
      this.combErrorMsg = new ComboBox();
      this.btnOK = new Button();
      this.btnCancel = new Button();
      this.SuspendLayout();

      this.optCopper.Text = "Copper";
      this.optCopper.Location = new Point(12, 12);
      this.optCopper.Size = new Size(120, 22);
      this.optCopper.CheckedChanged += this.optCopper_CheckedChanged;
      this.cmbCopperSelect.DropDownStyle = ComboBoxStyle.DropDownList;
      this.cmbCopperSelect.Location = new Point(200, 12);
      this.cmbCopperSelect.Size = new Size(170, 22);
      this.cmbCopperSelect.SelectedIndexChanged += this.cmbCopperSelect_SelectedIndexChanged;
      this.optCustom.Text = "Custom";
      this.optCustom.Location = new Point(12, 40);
      this.optCustom.Size = new Size(120, 22);
      this.optCustom.CheckedChanged += this.optCustom_CheckedChanged;
      this.lbBaseConduc.Location = new Point(200, 72);
      this.lbBaseConduc.Size = new Size(170, 22);

      this.txtbConduc.Location = new Point(200, 100);
      this.txtBaseT.Location = new Point(200, 128);
      this.txtWorkT.Location = new Point(200, 156);
      this.txtCoefficient.Location = new Point(200, 184);
      this.combErrorMsg.DropDownStyle = ComboBoxStyle.DropDownList;
      this.combErrorMsg.Items.Add("None");
      this.combErrorMsg.Location = new Point(200, 212);
      foreach (Control box in new Control[] { txtbConduc, txtBaseT, txtWorkT, txtCoefficient, combErrorMsg }) {
        box.Size = new Size(170, 22);
      }

      string[] captions = { "Base conductivity (S/m):", "Conductivity (S/m):", "Base temperature (°C):",
        "Working temperature (°C):", "Temperature coefficient (1/°C):", "Error message:" };
      for (int i = 0; i < captions.Length; i++) {
        this.Controls.Add(new Label { Text = captions[i], Location = new Point(12, 72 + 28 * i), Size = new Size(185, 22) });
      }

      this.btnOK.Text = "OK";
      this.btnOK.Location = new Point(214, 250);
      this.btnOK.Click += this.btnOK_Click;
      this.btnCancel.Text = "Cancel";
      this.btnCancel.Location = new Point(295, 250);
      this.btnCancel.Click += this.btnCancel_Click;

      this.AcceptButton = this.btnOK;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new Size(384, 286);
      this.Controls.AddRange(new Control[] { optCopper, cmbCopperSelect, optCustom, lbBaseConduc, txtbConduc, txtBaseT,
        txtWorkT, txtCoefficient, combErrorMsg, btnOK, btnCancel });
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "Conductivity";
      this.ResumeLayout(false);
    }

    private ComboBox cmbCopperSelect;
    private ComboBox combErrorMsg;
    private TextBox txtBaseT;
    private TextBox txtWorkT;
    private TextBox txtbConduc;
    private TextBox txtCoefficient;
    private Label lbBaseConduc;
    private RadioButton optCopper;
    private RadioButton optCustom;
    private Button btnOK;
    private Button btnCancel;
  }
}
