/*
 * Models a passive part as a CompPinModel whose power and reference component are the same part,
 * with an Enable switch and a resistance that GetPassiveValue returns. While Enable is true it
 * asks for a virtual component and an offset virtual pin, and it asks for neither once Enable is
 * false.
 */
using PCB;
using PDNAnalyzer.Common;

namespace PDNAnalyzer.Data {
  public class PassiveModel : CompPinModel {
    public bool Enable { get; set; }
    public double Resistance { get; set; }

    public PassiveModel(ComponentObject comp, NetObject inNet, NetObject outNet, PinObject inPin, PinObject outPin) :
      base( "Passive", comp, comp, inNet, outNet ) {
      this.SelectedPowerPins.Clear();
      this.SelectedPowerPins.Add( inPin );
      this.SelectedRefPins.Clear();
      this.SelectedRefPins.Add( outPin );
      Enable = true;
      // A part without a positive parsed resistance gets 0.001 instead.
      if ( comp.Resistance > 0 ) {
        this.Resistance = comp.Resistance;
      }
      else {
        Resistance = 0.001;
      }
    }
    public PassiveModel(ComponentObject comp, NetObject inNet, NetObject outNet) :
      base( "Passive", comp, comp, inNet, outNet ) {
      this.SelectedPowerPins.Clear();
      this.SelectedRefPins.Clear();
      Enable = true;
      Resistance = 0.001;
    }

    public override bool NeedVirtrualComponent() {
      if ( !Enable ) return false;
      return true;
    }

    public override bool NeedOffsetVirtualPin() {
      if ( !Enable ) return false;
      return true;
    }

    public override double GetPassiveValue() {
      return Resistance;
    }
  }
}
