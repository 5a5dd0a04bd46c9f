/*
 * Holds a PowerStructure and keeps solver options by copying impedance, conductivity and capacitor
 * option objects field by field into private structs.
 */
using PDNAnalyzer.Data;

namespace PDNAnalyzer.PowerSolver {
  class Solver {
    private PowerStructure m_powerStructure;

    public Solver(PowerStructure powerStructure) { this.m_powerStructure = powerStructure; }

    /// <summary>
    /// Each Set call replaces the whole stored struct, so only the last options passed are kept.
    /// </summary>
    public void SetImpedanceOptions(VoltageSourceImpedanceItem impedanceItem) {
      ImpedanceRealStruct s = new ImpedanceRealStruct();
      s.Resistance = impedanceItem.Resistance;
      s.Inductance = impedanceItem.Inductance;
      s.Capacitance = impedanceItem.Capacitance;
      s.Frequency = impedanceItem.Frequency;
      s.FreqStep = impedanceItem.FreqStep;

      this.impedanceItem = s;
    }

    public void SetCondutivityOptions (ConductivityItem conductItem) {
      ConductivityStruct s = new ConductivityStruct();
      s.BaseConductivity = conductItem.BaseConductivity;
      s.BaseTemperature = conductItem.BaseTemperature;
      s.CopperSelectionString = conductItem.CopperSelectionString;
      s.Coefficient = conductItem.Coefficient;
      s.WorkTemperature = conductItem.WorkTemperature;

      this.conductivityItem = s;
    }

    public void SetCapacitorOptions(CapacitorAdvancedItem capItem) {
      CapacitorAdvancedStruct s = new CapacitorAdvancedStruct();
      s.ESR = capItem.ESR;
      s.ESL = capItem.ESL;

      s.EPR_ESR = capItem.EPR_ESR;
      s.EPR_ESL = capItem.EPR_ESL;
      
      s.SMT_Cap = capItem.SMT_Cap;

      s.TH_ESR = capItem.TH_ESR;
      s.TH_ESL = capItem.TH_ESL;

      s.Cap_Vol_Table= capItem.Cap_Vol_Tabl;
       
      this.capacitorAdvancedItem = s;
    }

    public void SetAnlysisOptions(AnalysisOptions anlysisOption) {
    }

    

    /// <summary>
    /// These structs hold default field values until the matching Set method runs.
    /// </summary>
    private ImpedanceRealStruct impedanceItem;
    private ConductivityStruct conductivityItem;
    private CapacitorAdvancedStruct capacitorAdvancedItem;
  }
}
