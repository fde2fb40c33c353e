using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Circuit
{
    public partial class CirSim
    {
        ScopeCollection _scopes;

        /// <summary>
        /// The circuit's scopes as a list that raises ScopeListChanged when one is added or
        /// removed, and joins each added scope to this circuit; Scopes hands it out.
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
                base.InsertItem(index, item);
                _circuit.ScopeListChanged?.Invoke(_circuit, EventArgs.Empty);
            }

            protected override void SetItem(int index, Scope item)
            {
                item.Circuit = _circuit;
                base.SetItem(index, item);
                _circuit.ScopeListChanged?.Invoke(_circuit, EventArgs.Empty);
            }

            protected override void RemoveItem(int index)
            {
                base.RemoveItem(index);
                _circuit.ScopeListChanged?.Invoke(_circuit, EventArgs.Empty);
            }

            protected override void ClearItems()
            {
                base.ClearItems();
                _circuit.ScopeListChanged?.Invoke(_circuit, EventArgs.Empty);
            }
        }
    }
}
