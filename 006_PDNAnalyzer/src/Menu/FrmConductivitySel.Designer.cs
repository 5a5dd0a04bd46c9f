// Declared for the build only: issue 7 (dialogs) lays out this dialog.
using System.Windows.Forms;

namespace PDNAnalyzer.Menu {
  partial class FrmConductivitySel {
    private void InitializeComponent() { throw new System.NotImplementedException(); }

    private ComboBox cmbCopperSelect;
    private ComboBox combErrorMsg;
    private TextBox txtBaseT;
    private TextBox txtWorkT;
    private TextBox txtbConduc;
    private TextBox txtCoefficient;
    private Label lbBaseConduc;
    private RadioButton optCopper;
    private RadioButton optCustom;
  }
}
