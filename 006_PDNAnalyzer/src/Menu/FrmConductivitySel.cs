/*
 * Dialog for conductor conductivity settings, taken either from a built-in list of copper
 * materials, which fills and locks the base temperature, conductivity and coefficient boxes, or
 * typed by hand in custom mode. The material list is read once from a tab-separated resource into
 * a static cache. Each of the four boxes falls back to "0" when its text stops parsing, OK checks
 * all four again, and the chosen mode is left in State.
 */
using PDNAnalyzer.ResourceTrans;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace PDNAnalyzer.Menu {
  public partial class FrmConductivitySel : Form {
    public FrmConductivitySel() {
      InitializeComponent();

      // Combo indexes line up with CopperMaterialList, which setConductorState and the selection
      // handler rely on.
      foreach ( CopperMaterial cc in CopperMaterialList ) {
        cmbCopperSelect.Items.Add( cc.Name );
      }
      combErrorMsg.SelectedIndex = 0;
      
      // Index 0 needs at least one material in the list.
      cmbCopperSelect.SelectedIndex = 0;
      // The conductivity fields are set before setConductorState, which writes them into the label.
      copConduc = 6.07e+07;
      customConduc = 5.8e+07;
      freCompensate = 0;
      setConductorState( ConductorState.Copper );

      // From here on each text change in these four boxes is checked, including the assignments
      // just below.
      txtBaseT.TextChanged += textBoxValidation_OnChange;
      txtWorkT.TextChanged += textBoxValidation_OnChange;
      txtbConduc.TextChanged += textBoxValidation_OnChange;
      txtCoefficient.TextChanged += textBoxValidation_OnChange;

      // These run after setConductorState(Copper), so the dialog opens with these values instead of
      // the first material's.
      txtBaseT.Text = Convert.ToString( Constants.StandardTemperature );
      txtWorkT.Text = Convert.ToString( Constants.StandardTemperature );
      txtbConduc.Text = Convert.ToString( 5.8e+07 );
      txtCoefficient.Text = Convert.ToString( 0.003862 );    
    }

    public enum ConductorState {
      Copper,
      Custom
    }
    public ConductorState State { get; set; }
    private double copConduc;
    private double customConduc;
    private uint freCompensate;

    /// <summary>
    /// An empty box also fails double.TryParse, so clearing a field turns it into "0" with the
    /// caret after the digit.
    /// </summary>
    void textBoxValidation_OnChange(object sender, EventArgs e) {
      TextBox txtBox = sender as TextBox;
      if ( txtBox != null ) {
        double value;
        if ( double.TryParse( txtBox.Text, out value ) ) {

        } else {
          txtBox.Text = "0";
          txtBox.SelectionStart = 1;
        }
      }
    }

    /// <summary>
    /// Filled on first read and shared by every dialog. Each resource line needs at least four
    /// tab-separated fields (name, conductivity, base temperature, coefficient), parsed with the
    /// current culture, and a shorter line throws.
    /// </summary>
    private static List<CopperMaterial> coppers = new List<CopperMaterial>();
    private static List<CopperMaterial> CopperMaterialList {
      get {
        if (coppers.Count==0) {
          using (StreamReader reader = new StreamReader(new MemoryStream(Res.CopperMaterials))) {
            string line;
            while ((line= reader.ReadLine())!=null) {
              string[] items = line.Split(new char[] { '\t' });
              CopperMaterial item = new CopperMaterial();
              item.Name = items[0];
              item.Conductiviy = Convert.ToDouble(items[1]);
              item.BaseTemperature = Convert.ToDouble(items[2]);
              item.Coefficient = Convert.ToDouble(items[3]);
              coppers.Add(item);
            }
          }
        }
        return coppers;
      }
    }

    /// <summary>
    /// Checks the fields in order and stops at the first that does not parse, showing its message
    /// and focusing that box.
    /// </summary>
    private bool validInput() {
      double workT;
      double baseT;
      double baseConduc;
      double coefficient;

      if ( !double.TryParse( txtBaseT.Text, out baseT ) ) {
        MessageBox.Show( Msg.BaseT_Error, Msg.Suggestion, MessageBoxButtons.OK );
        txtBaseT.Focus();
        return false;
      }

      if ( !double.TryParse( txtWorkT.Text, out workT ) ) {
        MessageBox.Show( Msg.WorkT_Error, Msg.Suggestion, MessageBoxButtons.OK );
        txtWorkT.Focus();
        return false;
      }

      if ( !double.TryParse( txtbConduc.Text, out baseConduc ) ) {
        MessageBox.Show( Msg.Copper_Error, Msg.Suggestion, MessageBoxButtons.OK );
        txtbConduc.Focus();
        return false;
      }

      if ( !double.TryParse( txtCoefficient.Text, out coefficient ) ) {
        MessageBox.Show( Msg.Coefficient_Error, Msg.Suggestion, MessageBoxButtons.OK );
        txtCoefficient.Focus();
        return false;
      }
      return true;
    }

    private void btnCancel_Click(object sender, EventArgs e) {
      this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.Close();
    }

    private void btnOK_Click(object sender, EventArgs e) {
      if ( validInput() ) {
        DialogResult = System.Windows.Forms.DialogResult.OK;
      } else {
        DialogResult = System.Windows.Forms.DialogResult.None;
      }
      // State follows the radio button whether or not the input was valid.
      this.State = optCopper.Checked ? ConductorState.Copper : ConductorState.Custom;
      this.Close();
    }

    private void optCopper_CheckedChanged(object sender, EventArgs e) {
      // Acts only when this button becomes checked, not when it is unchecked.
      if ( sender == optCopper && optCopper.Checked ) {
        setConductorState( ConductorState.Copper );
      }
    }

    private void optCustom_CheckedChanged(object sender, EventArgs e) {
      if ( sender == optCustom && optCustom.Checked ) {
        setConductorState( ConductorState.Custom );
      }
    }

    /// <summary>
    /// Copper mode fills the fields from the material selected in the combo and locks them. Custom
    /// mode unlocks them and shows customConduc, leaving the base temperature and the
    /// coefficient as they were.
    /// </summary>
    private void setConductorState(ConductorState state) {
      if ( state == ConductorState.Copper ) {
        lbBaseConduc.Text = Convert.ToString( copConduc );
        optCopper.Checked = true;
        // The label shows copConduc while the box takes the material's own conductivity; a combo
        // index of -1 throws here.
        CopperMaterial material = CopperMaterialList[cmbCopperSelect.SelectedIndex];
        txtBaseT.Text = Convert.ToString( material.BaseTemperature );
        txtbConduc.Text = Convert.ToString( material.Conductiviy );
        txtCoefficient.Text = Convert.ToString( material.Coefficient );
        txtBaseT.Enabled = false;
        txtbConduc.Enabled = false;
        txtCoefficient.Enabled = false;
        combErrorMsg.Enabled = true;
      }
      else if ( state == ConductorState.Custom ) {
        // Switching to custom always shows customConduc again, replacing any conductivity typed
        // before.
        txtbConduc.Text = Convert.ToString( customConduc );
        lbBaseConduc.Text = Convert.ToString( customConduc );
        optCustom.Checked = true;
        txtBaseT.Enabled = true;
        txtbConduc.Enabled = true;
        txtCoefficient.Enabled = true;
        combErrorMsg.Enabled = true;
      }
    }

    private void cmbCopperSelect_SelectedIndexChanged(object sender, EventArgs e) {
      int index = cmbCopperSelect.SelectedIndex;
      // Ignores -1 and out-of-range indexes; saving copConduc lets the label show this material's
      // value the next time copper mode is applied.
      if ( index >= 0 && index < CopperMaterialList.Count ) {
        txtBaseT.Text = Convert.ToString( CopperMaterialList[index].BaseTemperature );
        copConduc = CopperMaterialList[index].Conductiviy;
        txtbConduc.Text = Convert.ToString( copConduc );
        txtCoefficient.Text = Convert.ToString( CopperMaterialList[index].Coefficient );
      }
    }
  }
}
