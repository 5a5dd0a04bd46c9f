namespace UITest
{
    public class RealNumberTextBox : System.Windows.Forms.TextBox { }
}
