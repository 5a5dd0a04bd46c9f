/*
 * Keeps the pin-model view, simulator manager, model and model list passed in by the caller. Add
 * only checks whether the simulator has its reference, load power and source power nets set.
 */
using PDNAnalyzer.Data;
using PDNAnalyzer.Interfaces.Controllers;
using PDNAnalyzer.Interfaces.View;
using PDNAnalyzer.Source_Code;
using System.Collections.Generic;

namespace PDNAnalyzer.Implementation.Controllers
{
    internal class PinModelController : IPinModelController
    {
        private IPinModelView view;
        private SimulatorManager simulator;
        private CompPinModel model;
        private IList<CompPinModel> repository;

        public PinModelController(IPinModelView view, SimulatorManager simulator, IList<CompPinModel> repository, CompPinModel model)
        {
            this.view = view;
            this.simulator = simulator;
            this.repository = repository;
            this.model = model;
        }

        public bool Add()
        {
            // A single null among these three nets is enough to make Add return false.
            if (simulator.RefNet == null || simulator.LoadPowerNet == null || simulator.SrcPowerNet == null)
            {
                return false;
            }
            return true;
        }
    }
}
