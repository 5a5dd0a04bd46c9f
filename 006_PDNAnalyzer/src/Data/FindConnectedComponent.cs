/*
 * Declares a class whose constructor takes a NetGraph argument.
 */
namespace PDNAnalyzer.Data {
  class FindConnectedComponent {
    public FindConnectedComponent(NetGraph graph) {
    }
  }
}
