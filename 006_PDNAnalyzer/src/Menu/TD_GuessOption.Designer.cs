// Declared for the build only: issue 7 (dialogs) lays out this dialog.
using System.Windows.Forms;

namespace PDNAnalyzer.Menu {
  partial class TD_GuessOption {
    private void InitializeComponent() { throw new System.NotImplementedException(); }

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
  }
}
