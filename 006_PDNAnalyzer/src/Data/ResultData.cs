/*
 * Holds one voltage and current result; SetData reads the voltage, the drops on power and ground,
 * and the current from a VoltCurrentItem using the invariant culture, sets Inited, and does not
 * touch PinMaxCurrent.
 */
using System.Globalization;

namespace PDNAnalyzer.Data {
  public class ResultData {

    public double Voltage { get; set; }

    public double VoltageDropOnPower { get; set; }

    public double VoltageDropOnGround { get; set; }

    public double Current { get; set; }

    public double PinMaxCurrent { get; set; }

    public bool Inited { get; set; }


    public string GetVoltageString(double voltage) {
      // Two decimals and a V suffix, so 3.3 gives "3.30V".
      return string.Format( "{0:0.00}V", voltage );
    }

    public void SetData(VoltCurrentItem voltCurrentItem) {
      Voltage = System.Convert.ToDouble( voltCurrentItem.Voltage, CultureInfo.InvariantCulture );
      VoltageDropOnPower = System.Convert.ToDouble( voltCurrentItem.DropOnPower, CultureInfo.InvariantCulture );
      VoltageDropOnGround = System.Convert.ToDouble( voltCurrentItem.DropOnGround, CultureInfo.InvariantCulture );
      Current = System.Convert.ToDouble( voltCurrentItem.Current, CultureInfo.InvariantCulture );
      Inited = true;
    }
  }
}
