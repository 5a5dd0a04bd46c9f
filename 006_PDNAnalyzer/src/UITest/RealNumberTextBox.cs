using System.Globalization;
using System.Windows.Forms;
using PDNAnalyzer.Common;

namespace UITest
{
    /// <summary>
    /// A text box holding one number: integer, decimal, or decimal with an engineering prefix
    /// ("2.2K"), as TextType says.
    /// </summary>
    public class RealNumberTextBox : TextBox
    {
        public NumberTextType TextType { get; set; }

        /// <summary>
        /// The number the text holds, 0 when it holds none; setting it writes the text.
        /// </summary>
        public double TextValue
        {
            get
            {
                double value;
                string text;
                if (TextType == NumberTextType.UnitNumber && StringUtils.TryParseDoubleUnitString(Text, out value, out text))
                {
                    return value;
                }

                StringUtils.TryParseDoubleString(Text, out value, out text);
                return TextType == NumberTextType.Integer ? System.Math.Truncate(value) : value;
            }
            set
            {
                Text = TextType == NumberTextType.UnitNumber ? StringUtils.DoubleToEngineerString(value)
                    : TextType == NumberTextType.Integer ? ((long)value).ToString(CultureInfo.CurrentCulture)
                    : value.ToString(CultureInfo.CurrentCulture);
            }
        }
    }
}
