/*
 * Distinguishes three number text kinds, Integer, Decimal and UnitNumber, implicitly valued 0 to
 * 2.
 */
namespace UITest
{
    public enum NumberTextType
    {
        Integer,

        Decimal,

        UnitNumber
    }
}
