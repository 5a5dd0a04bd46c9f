/*
 * Describes one board part: its designator, description and value and, for designators starting
 * with R, a resistance parsed from the schematic comment or Value parameter, or else from the
 * value text. SetState_FromPcbComponent walks the part's pads, recording each distinct net name
 * and a PinObject for each pad in a net, and keeps the PCB part for later layer and pin-descriptor
 * queries. DesignatorComparer orders designators by text prefix and then by number.
 */
using PDNAnalyzer.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using PCB;
using EDP;
using System.Text.RegularExpressions;

namespace PDNAnalyzer.Data {
  public class ComponentObject
  {
    private string designator;
    private string description;
    private string value;
    private double resistance;
    private IPCB_Component pcbComponent;
    private List<string> connectedNet = new List<string>();
    private List<PinObject> pins = new List<PinObject>();


    public string Designator {
      get { return designator; }
      set { designator = value; }
    }

    public string Description {
      get { return description; }
      set { description = value; }
    }

    public string Value {
      get { return this.value; }
      set { this.value = value; }
    }

    public double Resistance {
      get { return resistance; }
      set { resistance = value; }
    }

    public int Connections {
      get { return pins.Count; }
    }

    public string InPins { get; set; }
    public string OutPins { get; set; }
    public string UniqueID { get; private set; }
    public int X { get; private set; }
    public int Y { get; private set; }

    public ComponentObject(string designator, string description, string value) {
      this.designator = designator;
      this.description = description;
      this.value = value;
      this.InPins = "All";
      this.OutPins = "All";
      this.UniqueID = "";
    }

    /// <summary>
    /// Reads a resistance from the first space-separated token of the trimmed text. Returns false
    /// for null or empty text, a token with no digit, or a token whose number does not parse.
    /// </summary>
    private bool GuessResistanceValue(string text) {
      if ( string.IsNullOrEmpty( text ) ) {
        return false;
      }

      bool guessedSuccessful = false;

      string valueCache = text.Trim();

      string[] splitStr = valueCache.Split( ' ' );
      if ( splitStr.Count() > 0 ) {
        valueCache = splitStr[0];
      }

      if ( string.IsNullOrEmpty( valueCache ) || !valueCache.Any( c => char.IsDigit( c ) ) ) {
        return false;
      }

      double resValue = 0;
      string resUnit = "";
      string fraction = "";

      // k is upper-cased, and both '.' and ',' are mapped to '.' when the current culture uses
      // '.', otherwise to ',', so "4,7" and "4.7" read alike.
      valueCache = valueCache.Replace('k', 'K');
      if (StringUtils.GetCurrentDecimalSeperator() == ".")
        valueCache = valueCache.Replace (',', '.');
      else
        valueCache = valueCache.Replace ('.', ',');

      if ( StringUtils.TryParseDoubleUnitString( valueCache, out resValue, out resUnit ) ) {
        this.resistance = resValue;
        guessedSuccessful = true;

        if ( resUnit.Length > 0 ) {
          int index = valueCache.IndexOf( resUnit );
          if ( index >= 0 ) {
            fraction = valueCache.Remove( index, resUnit.Length );
          }
        }
      }
      else {
        // When the unit form fails, the plain parse decides success, and its output value is
        // stored either way.
        guessedSuccessful = StringUtils.TryParseDoubleString( valueCache, out resValue, out resUnit);
        this.resistance = resValue;
        if ( resUnit.Length > 0 ) {
          int index = valueCache.IndexOf( resUnit );
          if ( index >= 0 ) {
            fraction = valueCache.Remove( index, resUnit.Length );
          }
        }
      }


      // Text left once the unit is cut out is read as digits after the decimal point: a leading
      // non-digit is dropped and "0" plus the separator is put in front, so "7" gives 0.7. That
      // value is multiplied by 1e6 if the text holds M or m, by 1000 if it holds K, and added to
      // the resistance.
      if ( !string.IsNullOrWhiteSpace( fraction ) ) {
        char firstChar = fraction[0];
        if ( !char.IsDigit( firstChar ) ) {
          fraction = fraction.Remove( 0, 1 );
        }
        fraction = "0" + StringUtils.GetCurrentDecimalSeperator() + fraction;
        double fractionValue;
        string fractionUnit;
        if ( StringUtils.TryParseDoubleString(fraction, out fractionValue, out fractionUnit ) ) {
          if ( valueCache.Contains( 'M' ) || valueCache.Contains('m')) {
            this.resistance += fractionValue * 1000000;
          }
          else if ( valueCache.Contains( 'K' ) || valueCache.Contains('k') ) {
            this.resistance += fractionValue * 1000;
          }
          else {
            this.resistance += fractionValue;
          }
          // A parsed fraction reports success even when the main parse failed.
          guessedSuccessful = true;
        }
      }

      return guessedSuccessful;
    }

    public void SetState_FromSchComponent(IComponent schComp) {
      // Only R or r designators are parsed. Each parameter named Value, matched ignoring case, is
      // tried only if the comment fails, and a later one can overwrite what an earlier one set.
      if ( schComp.DM_PhysicalDesignator().StartsWith( "R" ) || schComp.DM_PhysicalDesignator().StartsWith( "r" ) ) {
        if ( !GuessResistanceValue( schComp.DM_Comment() ) ) {
          for ( int i = 0; i < schComp.DM_ParameterCount(); ++i) {
            IParameter param = schComp.DM_Parameters( i );

            if ( string.Compare( param.DM_Name(), "Value", true ) == 0 ) {
              GuessResistanceValue( param.DM_Value() );
            }
          }
        }
      }
    }

    public void SetState_FromPcbComponent(IPCB_Component component) {
      // The value text is used only while resistance is still 0, so a resistance found from the
      // schematic is kept.
      if ( this.resistance == 0 ) {
        if ( this.designator.StartsWith( "R" ) || this.designator.StartsWith( "r" ) ) {
          GuessResistanceValue( this.value );
        }
      }

      var pcbAbstractIter = component.GroupIterator_Create();
      try {
        var pcbPrim = pcbAbstractIter.FirstPCBObject();
        while ( pcbPrim != null ) {
          TObjectId objid = pcbPrim.GetState_ObjectID();

          // Each net name is recorded once however many pads share it, but every pad in a net adds
          // its own PinObject, so Connections can exceed GetConnectedNetCount.
          if ( objid == TObjectId.ePadObject && pcbPrim.GetState_InNet() ) {

            IPCB_Net pcbNet = pcbPrim.GetState_Net();

            if ( pcbNet != null ) {
              if ( !this.connectedNet.Contains( pcbNet.GetState_Name() ) ) {
                this.connectedNet.Add( pcbNet.GetState_Name() );
              }

              IPCB_Pad pad = pcbPrim as IPCB_Pad;
              this.pins.Add( new PinObject( this, pad.GetState_Name(), pcbNet.GetState_Name(), pad.GetState_PinDescriptorString(), pad ) );
            }
          }

          pcbPrim = pcbAbstractIter.NextPCBObject();
        }
      }

      finally {
        // The iterator is destroyed even if walking the pads throws.
        component.GroupIterator_Destroy( ref pcbAbstractIter );
      }

      // The PCB part is kept only after the pad walk; HasSameLayer and GetPinDescriptors read it.
      pcbComponent = component;
      this.UniqueID = pcbComponent.GetState_UniqueId();
      this.X = component.GetState_XLocation();
      this.Y = component.GetState_YLocation();
    }

    public bool IsConnectedToNet(NetObject net) {
      return connectedNet.Contains( net.Name );
    }

    public int GetConnectedNetCount() {
      return connectedNet.Count;
    }

    /// <summary>
    /// False when either part has no PCB part yet, that is, when SetState_FromPcbComponent was not
    /// run for it.
    /// </summary>
    public bool HasSameLayer(ComponentObject other) {
      return pcbComponent != null && other.pcbComponent != null 
        && pcbComponent.GetState_Layer() == other.pcbComponent.GetState_Layer();
    }

    /// <summary>
    /// Builds every unordered pair of distinct connected nets, in recording order: n nets give
    /// n(n-1)/2 pairs, so A, B, C give (A,B), (A,C), (B,C).
    /// </summary>
    public List<KeyValuePair<string, string>> GetNetPairs() {
      List<KeyValuePair<string, string>> retList = new List<KeyValuePair<string, string>>();

      for ( int i = 0; i < this.connectedNet.Count; ++i ) {
        for ( int j = i + 1; j < this.connectedNet.Count; ++j ) {
          KeyValuePair<string, string> pair = new KeyValuePair<string,string>(this.connectedNet[i], this.connectedNet[j]);
          retList.Add( pair );
        }
      }

      return retList;
    }

    /// <summary>
    /// Walks the PCB pads again rather than the stored pins and returns one descriptor for each pad
    /// whose net has this name.
    /// </summary>
    public List<string> GetPinDescriptors(string netName) {
      List<string> retList = new List<string>();
      IPCB_GroupIterator pcbAbstractIter = this.pcbComponent.GroupIterator_Create();
      try {
        var pcbPrim = pcbAbstractIter.FirstPCBObject();
        while ( pcbPrim != null ) {
          TObjectId objid = pcbPrim.GetState_ObjectID();

          if ( objid == TObjectId.ePadObject && pcbPrim.GetState_InNet() ) {

            IPCB_Net pcbNet = pcbPrim.GetState_Net();

            if ( pcbNet.GetState_Name() == netName ) {
              retList.Add( (pcbPrim as IPCB_Pad).GetState_PinDescriptorString() );
            }

          }

          pcbPrim = pcbAbstractIter.NextPCBObject();
        }
      }

      finally {
        this.pcbComponent.GroupIterator_Destroy( ref pcbAbstractIter );
      }

      return retList;
    }

    public bool IsActiveComponent() {
      return false;
    }

    public List<PinObject> GetPins(NetObject net) {
      List<PinObject> pinList = new List<PinObject>();
      foreach ( var pin in pins ) {
        // Pins match by net name, not by NetObject identity.
        if ( pin.Net == net.Name ) {
          pinList.Add( pin );
        }
      }

      return pinList;
    }

    public List<PinObject> GetPins() {
      // Returns the internal list itself, so changes made by the caller change this part's pins.
      return pins;
    }
  }


  /// <summary>
  /// Designators made of non-digits followed by digits to the end compare by prefix in the
  /// invariant culture and, for equal prefixes, by number, so R2 sorts before R10. Such designators
  /// sort after any that lack this form, and those compare as whole strings; a digit run too large
  /// for int makes Convert.ToInt32 throw.
  /// </summary>
  public class DesignatorComparer : IComparer<string> {
    public int Compare(string x, string y) {
      Regex _numberSuffixPattern = new Regex( "^(\\D*)(\\d+)$" );

      if ( _numberSuffixPattern.IsMatch( x ) && _numberSuffixPattern.IsMatch( y ) ) {
        string xPrefix = _numberSuffixPattern.Match( x ).Groups[1].Value;
        int xSuffix = Convert.ToInt32( _numberSuffixPattern.Match( x ).Groups[2].Value );

        string yPrefix = _numberSuffixPattern.Match( y ).Groups[1].Value;
        int ySuffix = Convert.ToInt32( _numberSuffixPattern.Match( y ).Groups[2].Value );

        if ( StringComparer.InvariantCulture.Compare( xPrefix, yPrefix ) == 0 ) {
          if ( xSuffix > ySuffix ) return 1;
          if ( xSuffix < ySuffix ) return -1;
          return 0;
        }
        else {
          return StringComparer.InvariantCulture.Compare( xPrefix, yPrefix );
        }
      }
      else if ( _numberSuffixPattern.IsMatch( x ) ) {
        return 1;
      }
      else if ( _numberSuffixPattern.IsMatch( y ) ) {
        return -1;
      }
      else {
        return StringComparer.InvariantCulture.Compare( x, y );
      }
    }
  }
}
