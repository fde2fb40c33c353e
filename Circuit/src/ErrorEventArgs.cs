using System;

namespace Circuit {
    /// <summary>
    /// What CirSim.Error reports: the message and the element at fault, if any.
    /// </summary>
    public class ErrorEventArgs : EventArgs {
        public ErrorEventArgs(string message, CircuitElm element) {
            Message = message;
            Element = element;
        }

        public string Message { get; }
        public CircuitElm Element { get; }
    }
}
