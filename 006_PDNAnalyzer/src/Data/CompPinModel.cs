namespace PDNAnalyzer.Data
{
    public class CompPinModel { }
    public class VoltCurrentItem { }
    public class CsvPinResultItem { }
    public class JsonMesh { }
    public class JsonColorLegend { }
    public class RemoteSourceDataModel { }
}
