using PDNAnalyzer.Data;

namespace PDNAnalyzer.Interfaces.Controllers
{
    /// <summary>
    /// No access modifier, so this interface is internal to its assembly. Only Edit receives a
    /// model.
    /// </summary>
    interface IPinModelController
    {
        /// <returns>true if add successful           
        ///         false if cancel</returns>
        bool Add();

        /// <returns>true if delete successful           
        ///         false if cancel</returns>
        bool Delete();

        /// <param name="model"></param>
        /// <returns>true if edit successful           
        ///         false if cancel</returns>
        bool Edit(CompPinModel model);
    }
}
