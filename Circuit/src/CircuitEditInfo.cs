using System;

namespace Circuit.Editors
{
    public enum EditDialogType
    {
        Equations,
    }

    /// <summary>
    /// Hands an element's request for a dialog of its own (such as the equation editor) to
    /// whatever shows dialogs, through DialogRequested.
    /// </summary>
    public class CircuitEditInfo
    {
        public static readonly CircuitEditInfo Instance = new CircuitEditInfo();

        public event Action<EditDialogType, CircuitElm, string> DialogRequested;

        public void StartDialog(EditDialogType type, CircuitElm elm, string dump)
        {
            DialogRequested?.Invoke(type, elm, dump);
        }
    }
}
