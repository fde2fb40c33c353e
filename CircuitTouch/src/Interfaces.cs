namespace Circuit.Touch
{
	/// <summary>
	/// What a Dialog's rows edit.
	/// </summary>
	public interface IDialogHost
	{
		IEditable Circuit { get; }
	}

	/// <summary>
	/// The application delegate as the rest of the app sees it.
	/// </summary>
	public interface IApp
	{
	}

	/// <summary>
	/// The main screen showing a circuit.
	/// </summary>
	public interface ICircuitView
	{
	}

	/// <summary>
	/// Holds pads and the popovers shown over them.
	/// </summary>
	public interface IDock
	{
	}

	public enum InteractionMode
	{
		None,
		Wire,
	}

	public partial class CircuitView
	{
		enum OverlayState
		{
			None,
			Tools,
			Editing,
		}
	}
}
