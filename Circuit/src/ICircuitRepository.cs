using System.Collections.Generic;

namespace Circuit
{
    /// <summary>
    /// The store behind one circuit: CirSim tells it of added elements and finished edits.
    /// </summary>
    public interface ICircuitRepository
    {
        void Save(string editTitle, string prevState, string currentState);
        void AddElement(CircuitElm element);
        void Register(AtomicAction action);
    }

    /// <summary>
    /// An edit made of several changes; optional, looked up through SimpleDependencies.
    /// </summary>
    public interface AtomicAction
    {
        void BeginAction(string title);
        void Include(List<CircuitElm> elements);
        AtomicAction EndAction();
    }
}
