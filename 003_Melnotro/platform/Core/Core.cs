/*
 * MEF-exported services for the connector. A composition service passes calls through to the
 * container it is built with, and a project service holds the current document path. A policy
 * store records, per change type and object type, whether a design change is enabled and how it is
 * described. The stores keep only what callers set in memory; nothing is persisted here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Melnotro.Designer.Mechatronic.Contracts;
using Melnotro.Designer.Mechatronic.Contracts.Composition;

namespace Melnotro.Designer.Mechatronic.Core
{
    /// <summary>
    /// Works over the container that the module exports into itself.
    /// </summary>
    [Export(typeof(IComponentCompositionService))]
    public class ComponentCompositionService : IComponentCompositionService
    {
        private readonly CompositionContainer _container;

        /// <summary>
        /// For this constructor to be satisfied, the container itself must be available as an
        /// export.
        /// </summary>
        [ImportingConstructor]
        public ComponentCompositionService(CompositionContainer container)
        {
            _container = container;
        }

        public void SatisfyImportsOnce(object part)
        {
            // Fills the imports of an object created outside the container; that object is not
            // recomposed later.
            _container.SatisfyImportsOnce(part);
        }

        public T Resolve<T>()
        {
            // GetExportedValue throws unless exactly one export of T is available.
            return _container.GetExportedValue<T>();
        }
    }

    /// <summary>
    /// Keeps the document the connector works on.
    /// </summary>
    [Export(typeof(IProjectService))]
    public class ProjectService : IProjectService
    {
        public string CurrentDocument { get; private set; }

        public void SetCurrentDocument(string path)
        {
            CurrentDocument = path;
        }
    }

    /// <summary>
    /// Which changes are detected and which may be applied; a change not set is enabled.
    /// </summary>
    [Export(typeof(IDesignChangesPolicy))]
    public class DesignChangesPolicy : IDesignChangesPolicy
    {
        /// <summary>
        /// Keyed by the pair, so one change type can be enabled for one object type and disabled
        /// for another.
        /// </summary>
        private readonly Dictionary<Tuple<DataChangeType, DataChangeObjectType>, bool> _enabled =
            new Dictionary<Tuple<DataChangeType, DataChangeObjectType>, bool>();
        private readonly Dictionary<Tuple<DataChangeType, DataChangeObjectType>, string> _descriptions =
            new Dictionary<Tuple<DataChangeType, DataChangeObjectType>, string>();

        /// <summary>
        /// These flags start true and are separate from the per-pair table.
        /// </summary>
        public bool DetectComponentTypeFootprintChange { get; set; } = true;
        public bool DetectComponentTypeFree3DModelChange { get; set; } = true;
        public bool DetectComponentTypePropertiesChanges { get; set; } = true;
        public bool DetectCopperChanges { get; set; } = true;
        public bool DetectBoardColorChange { get; set; } = true;
        public bool DetectBoardThicknessChange { get; set; } = true;
        public bool DetectComponentLockedStateChange { get; set; } = true;

        public void IsChangeEnableSet(DataChangeType changeType, DataChangeObjectType objectType, bool enabled)
        {
            // A later call for the same pair overwrites the earlier value.
            _enabled[Tuple.Create(changeType, objectType)] = enabled;
        }

        public bool IsChangeEnable(DataChangeType changeType, DataChangeObjectType objectType)
        {
            // A pair that was never set counts as enabled; only an explicit false disables it.
            return !_enabled.TryGetValue(Tuple.Create(changeType, objectType), out var enabled) || enabled;
        }

        public void ChangeEnableDescriptionSet(DataChangeType changeType, DataChangeObjectType objectType, string description)
        {
            _descriptions[Tuple.Create(changeType, objectType)] = description;
        }

        public string ChangeEnableDescription(DataChangeType changeType, DataChangeObjectType objectType)
        {
            // Null when no description was set for the pair.
            return _descriptions.TryGetValue(Tuple.Create(changeType, objectType), out var description) ? description : null;
        }
    }
}
