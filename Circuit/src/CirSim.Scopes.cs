using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Circuit
{
    public partial class CirSim
    {
        ScopeCollection _scopes;

        /// <summary>
        /// The circuit's scopes as a list that joins each added scope to this circuit and raises
        /// ScopeListChanged; Scopes hands it out.
        /// </summary>
        IList<Scope> ScopeCollectionOf(List<Scope> list) => _scopes ??= new ScopeCollection(this, list);

        /// <summary>
        /// The scope shown in a side pane, where the platform has one.
        /// </summary>
        public Scope ControlPanelScope { get; set; }

        sealed class ScopeCollection : Collection<Scope>
        {
            readonly CirSim _circuit;

            public ScopeCollection(CirSim circuit, List<Scope> list) : base(list)
            {
                _circuit = circuit;
            }

            protected override void InsertItem(int index, Scope item)
            {
                item.Circuit = _circuit;
                // Under the list lock, so a step running on the updater's thread never sees the list change.
                lock (_circuit._listLock)
                    base.InsertItem(index, item);
                _circuit.ScopeListChanged?.Invoke(_circuit, EventArgs.Empty);
            }
        }
    }
}
