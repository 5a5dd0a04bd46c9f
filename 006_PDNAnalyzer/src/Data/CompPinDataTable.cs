/*
 * Presents a list of CompPinModel objects as DataTable rows, with one column per shown field plus
 * a column holding the model itself, so any row can be mapped back to its model. The constructor
 * taking a list fills the rows and hooks row deletion, so deleting a row also removes its model
 * from that list; the name-only constructor just builds the empty columns.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace PDNAnalyzer.Data {
  class CompPinDataTable : DataTable  {

    private IList<CompPinModel> dataSources;

    public CompPinDataTable(string name) {
      // The column that shows each model's Name takes the caller's name as its header.
      nameColumn.ColumnName = name;
      Columns.Add( this.pwrColumn );
      Columns.Add( this.pwrPinsColumn );
      Columns.Add( this.refColumn );
      Columns.Add( this.refPinColumn );
      Columns.Add( this.nameColumn );
      Columns.Add( this.voltageColumn );
      Columns.Add( this.currentColumn );
      Columns.Add( this.resistanceColumn );
      Columns.Add( this.objectRefColumn );
      this.objectRefColumn.ColumnMapping = MappingType.Hidden;
    }

    /// <summary>
    /// Keeps the caller's list as the source of the rows; deleting a row removes its model from
    /// the list.
    /// </summary>
    public CompPinDataTable(string name, IList<CompPinModel> components) : this(name) {
      dataSources = components;
      InitializeComponent();
      SetData( components );
    }
    
    /// <summary>
    /// Appends one row per model without clearing earlier rows; voltage comes from the source
    /// settings, current and resistance from the load settings.
    /// </summary>
    public void SetData(IEnumerable<CompPinModel> compPins) {
      DataRow dr;
      foreach ( var comp in compPins ) {
        dr = NewRow();
        dr[pwrColumn] = comp.PwrComponent.Designator;
        dr[pwrPinsColumn] = comp.GetPowerPinsString(true);
        dr[refColumn] = comp.RefComponent.Designator;
        dr[refPinColumn] = comp.GetRefPinsString();
        dr[nameColumn] = comp.Name;
        dr[voltageColumn] = comp.SourceSettings.MinDCVoltage;
        dr[currentColumn] = comp.LoadSettings.MaxDCCurrent;
        dr[resistanceColumn] = comp.LoadSettings.MinResistance;
        dr[objectRefColumn] = comp;
        Rows.Add( dr );
      }
    }

    /// <summary>
    /// An index outside Rows throws from the Rows indexer.
    /// </summary>
    public CompPinModel GetComponentFromRow(int index) {
      DataRow row = Rows[index];
      return GetComponentFromRow( row );
    }

    public CompPinModel GetComponentFromRow(DataRow row) {
      // The as cast yields null when the cell holds no CompPinModel, such as a DBNull.
      return row[objectRefColumn] as CompPinModel;
    }

    private void InitializeComponent( ) {
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

      // A deleted row's values can no longer be read, so the model is taken while it is deleting.
      this.RowDeleting += new System.Data.DataRowChangeEventHandler(this.CompPinDataTable_RowDeleting);
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }

    private void CompPinDataTable_RowDeleting(object sender, DataRowChangeEventArgs e) {
      var item = this.GetComponentFromRow( e.Row );
      this.dataSources.Remove( item );
    }

    private DataColumn pwrColumn = new DataColumn( "PWR Comp", typeof( string ) );
    private DataColumn pwrPinsColumn = new DataColumn( "PWR Pins", typeof( string ) );
    private DataColumn refColumn = new DataColumn( "REF Comp", typeof( string ) );
    private DataColumn refPinColumn = new DataColumn( "REF Pins", typeof( string ) );
    private DataColumn nameColumn = new DataColumn( "name", typeof( string ) );
    private DataColumn voltageColumn = new DataColumn( "Voltage(V)", typeof( double ) );
    private DataColumn currentColumn = new DataColumn( "Current(A)", typeof(double) );
    private DataColumn resistanceColumn = new DataColumn( "Resistance(Ω)", typeof(double));
    private DataColumn objectRefColumn = new DataColumn( "comp", typeof( CompPinModel ) );

  }
}
