using DXP;
using Xunit;

namespace Tests
{
    public class HostTests
    {
        [Fact]
        public void ParameterValueIsFoundByNameIgnoringCase()
        {
            string value = null;
            Assert.True(Utils.GetParamterValue("NoGUIMode|OutputFileName=a.edb", "outputfilename", ref value));
            Assert.Equal("a.edb", value);
            Assert.False(Utils.GetParamterValue("NoGUIMode", "OutputFileName", ref value));
        }
    }
}
