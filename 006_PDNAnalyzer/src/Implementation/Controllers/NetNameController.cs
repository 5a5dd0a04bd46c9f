/*
 * Links a net-name view to a list of net objects. Construction registers this controller with the
 * view, and PickNet writes a fixed name into the view and returns it.
 */
using PDNAnalyzer.Data;
using PDNAnalyzer.Interfaces.Controllers;
using PDNAnalyzer.Interfaces.View;
using System.Collections.Generic;

namespace PDNAnalyzer.Implementation.Controllers
{
    internal class NetNameController : INetNameController
    {
        private readonly List<NetObject> repository;
        private INetNameView netNameView;

        public NetNameController(INetNameView view, List<NetObject> repository)
        {
            this.netNameView = view;
            this.netNameView.Controller = this;
            this.repository = repository;
        }

        string INetNameController.PickNet()
        {
            netNameView.NetName = "test net name";
            // The result is read back through the view's getter rather than returned as the
            // literal.
            return netNameView.NetName;
        }
    }
}
