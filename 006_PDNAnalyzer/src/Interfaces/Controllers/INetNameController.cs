/*
 * Declares an interface whose only member, PickNet, returns a string.
 */
namespace PDNAnalyzer.Interfaces.Controllers
{
    public interface INetNameController
    {
        string PickNet();
    }
}
