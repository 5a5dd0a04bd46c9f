/*
 * Dialog showing remote power sources in a grid: the parameterless constructor loads them from a
 * tab-separated file in the PDN folder, and the other takes a caller's list and file path. Closing
 * only hides the form and hands the list to OnRemoteSourceChanged, and Save writes the file first,
 * so one instance can be shown again.
 */
using PDNAnalyzer.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace PDNAnalyzer.Menu {
  public partial class FrmRemoteSource : Form {
    /// <summary>
    /// The nested model replaces MaxDCCurrent with a plain stored value.
    /// </summary>
    public class RemoteSourceDataModel : Data.RemoteSourceDataModel {
      public override double MaxDCCurrent {
        get;
        set;
      }
    }

    private List<RemoteSourceDataModel> source;
    private string path;

    public FrmRemoteSource() {
      InitializeComponent();
      InitDesData( true, "Source Settings" );
      InitializeContextMenu();
      path = Path.Combine( Constants.PdnPath, "PDNRemoteSourceReference.txt" );
      LoadSourceData();
      SetFilterDGVData();
    }

    public FrmRemoteSource(List<RemoteSourceDataModel> source, string path) {
      InitializeComponent();
      
      InitDesData( true, "Source Settings" );
      InitializeContextMenu();
      this.source = source;
      this.path = path;
      ShowSourceData();
      SetFilterDGVData();
    }

    public void SetColumnType() {
      // Applies only when the list has items and the first one is the nested type, giving the
      // Ismax(A) column a string type.
      if ( this.source != null && this.source.Count > 0 && source[0] is RemoteSourceDataModel ) {
        this.component.GetItemProperty( "Ismax(A)" ).SetBaseType( this.component.ColumnPropertyNodePool.GetColumnType( typeof( string ) ) );
      }
    }


    public delegate void RemoteSourceDataChanged(object sender, List<RemoteSourceDataModel> data);
    public event RemoteSourceDataChanged OnRemoteSourceChanged;

    /// <summary>
    /// Cancelling keeps the form alive; every close hides it and raises the change event, so Save
    /// raises the event twice.
    /// </summary>
    protected override void OnFormClosing(FormClosingEventArgs e) {
      e.Cancel = true;
      this.Hide();
      raiseRemoteSourceChnagedEvent();
    }

    private void raiseRemoteSourceChnagedEvent() {
      if (this.OnRemoteSourceChanged != null && this.source != null) {
        this.OnRemoteSourceChanged( this, this.source );
      }
    }

    /// <summary>
    /// A new list is made only if the file exists; otherwise source is left as it was. Lines with
    /// fewer than 9 tab-separated fields are skipped, field 2 is never read, empty numeric fields
    /// become 0 and an empty Processed becomes true, and a 10th field, if present, is MaxDCCurrent.
    /// Numbers parse with the current culture, so non-numeric text throws.
    /// </summary>
    private void LoadSourceData() {
      if ( File.Exists( this.path ) ) {
        source = new List<RemoteSourceDataModel>();

        string[] lines = File.ReadAllLines( path );
        foreach ( var line in lines ) {
          var content = line.Split( new char[] { '\t' } );
          if ( content.Length >= 9 ) {
            RemoteSourceDataModel item = new RemoteSourceDataModel();
            item.Source = content[0];

            item.MinDCVoltage = Convert.ToDouble( string.Empty == content[1] ? "0" : content[1] );
            item.MinDCSourceImpedance = Convert.ToDouble( string.Empty == content[3] ? "0" : content[3] );
            // An empty net field becomes the text "0".
            item.Net = string.Empty == content[4] ? "0" : content[4];
            item.Processed = Convert.ToBoolean( string.Empty == content[5] ? "true" : content[5] );
            item.Connections = Convert.ToInt32( string.Empty == content[6] ? "0" : content[6] );
            item.Manufacturer = content[7];
            item.ManufacturerP = content[8];

            if (content.Count()>=10)
            {
                item.MaxDCCurrent = Convert.ToDouble( String.IsNullOrEmpty( content[9] )?"0":content[9]);
            }
            else
            {
                item.MaxDCCurrent = 0;
            }

            this.source.Add( item );
          }
        }

        ShowSourceData();
      }
    }

    /// <summary>
    /// Overwrites the file with one CRLF-terminated, tab-separated line per source, in the fields
    /// LoadSourceData reads (field 2 left empty), with numbers in current-culture format. Nothing is
    /// written while source is null.
    /// </summary>
    private void SaveSourceData() {
      if ( this.source != null ) {

        StringBuilder sb = new StringBuilder();
        const string enter = "\r\n";
        foreach ( var src in source ) {
          sb.Append( src.Source ).Append('\t')
            .Append( src.MinDCVoltage ).Append( '\t' ).Append( '\t' )
            .Append( src.MinDCSourceImpedance ).Append( '\t' ).Append( src.Net ).Append( '\t' )
            .Append( src.Processed ).Append( '\t' )
            .Append( src.Connections ).Append( '\t' ).Append( src.Manufacturer ).Append( '\t' )
            .Append( src.ManufacturerP ).Append( '\t' ).Append( src.MaxDCCurrent ).Append( enter );
        }

        // The path-only StreamWriter writes UTF-8 without a byte order mark.
        StreamWriter file = new StreamWriter( path );
        file.Write( sb.ToString() );
        file.Close();
      }
    }

    private void ShowSourceData() {
      // An empty list is cleared rather than assigned to QueryData.
      if (this.source != null && this.source.Count>0) {
        this.QueryData = this.source;
      } else {
        if ( this.source != null ) {
          this.source.Clear();
        }
      }
    }

    private void FrmRemoteSource_FormClosing(object sender, FormClosingEventArgs e) {

    }

    private void btnClose_Click(object sender, EventArgs e) {
      this.Close();
    }

    private void btnSave_Click(object sender, EventArgs e) {
      SaveSourceData();
      // Raised after saving so subscribers see what was written.
      raiseRemoteSourceChnagedEvent();
      this.Close();
    }

    private void FrmRemoteSource_Load(object sender, EventArgs e) {
    }

    private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
      DGVUtils.ExportToExcel(component);
    }
  }
}
