/*
 * Dialog for default guessed values, where the Min boxes edit the load settings and the Max boxes
 * the source settings. GetData puts each stored value into both a label and a text box; on OK each
 * group is written back only when one of its three boxes differs from its label, and the checkbox
 * is stored into GuessValueEffectAll.
 */
using PDNAnalyzer.Common;
using PDNAnalyzer.ResourceTrans;
using System;
using System.Windows.Forms;

namespace PDNAnalyzer.Menu {
  public partial class TD_GuessOption : Form {
    public TD_GuessOption() {
      InitializeComponent();
      this.txtMinR.TextChanged += this.textBoxValidator;
      this.txtMaxR.TextChanged += this.textBoxValidator;
      this.txtMinI.TextChanged += this.textBoxValidator;
      this.txtMaxI.TextChanged += this.textBoxValidator;
      this.txtMinV.TextChanged += this.textBoxValidator;
      this.txtMaxV.TextChanged += this.textBoxValidator;
      GetData();
    }

    private void textBoxValidator(object sender, EventArgs e) {
    }

    public void GetData() {
      double v = 0, i = 0, r = 0;
      // The three values are passed by ref and replaced by the stored load settings; the same
      // variables are reused for the source settings below.
      Settings.Default.GetDefaultLoadSettings( ref v, ref i, ref r );
      lbMinV.Text = v.ToString();
      lbMinI.Text = i.ToString();
      lbMinR.Text = r.ToString();
      txtMinV.Text = v.ToString();
      txtMinI.Text = i.ToString();
      txtMinR.Text = r.ToString();

      Settings.Default.GetDefaultSourceSettings( ref v, ref i, ref r );
      lbMaxV.Text = v.ToString();
      lbMaxI.Text = i.ToString();
      lbMaxR.Text = r.ToString();
      txtMaxV.Text = v.ToString();
      txtMaxI.Text = i.ToString();
      txtMaxR.Text = r.ToString();
    }

    private void buttonOK_Click(object sender, EventArgs e) {
      double v = 0, i = 0, r = 0;
      double tmpV = 0, tmpI = 0, tmpR = 0;

      // Text that does not parse reads as 0, so clearing a box counts as a change unless the
      // stored value was 0.
      double.TryParse( lbMinV.Text, out tmpV );
      double.TryParse( lbMinI.Text, out tmpI );
      double.TryParse( lbMinR.Text, out tmpR );
      double.TryParse( txtMinV.Text, out v );
      double.TryParse( txtMinI.Text, out i );
      double.TryParse( txtMinR.Text, out r );
      if ( tmpV != v || tmpI != i || tmpR != r ) {
        Settings.Default.SetDefaultLoadSettings( v, i, r );
      }

      double.TryParse( lbMaxV.Text, out tmpV );
      double.TryParse( lbMaxI.Text, out tmpI );
      double.TryParse( lbMaxR.Text, out tmpR );
      double.TryParse( txtMaxV.Text, out v );
      double.TryParse( txtMaxI.Text, out i );
      double.TryParse( txtMaxR.Text, out r );
      if ( tmpV != v || tmpI != i || tmpR != r ) {
        Settings.Default.SetDefaultSourceSettings( v, i, r );
      }

      Settings.Default.GuessValueEffectAll = this.chkRefCompSame.Checked;

      this.Close();
    }

    private void buttonCancel_Click(object sender, EventArgs e) {
      this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.Close();
    }
  }
}
