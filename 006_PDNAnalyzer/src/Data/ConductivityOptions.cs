/*
 * Plain value type carrying four numbers: base and working temperature, base conductivity and a
 * coefficient.
 */
namespace PDNAnalyzer.Data {
  public struct ConductivityOptions {
    public double BaseTemperature { get; set; }
    public double WorkTemperature { get; set; }
    public double BaseConductiviy { get; set; }
    public double Coefficient { get; set; }
  }
}
