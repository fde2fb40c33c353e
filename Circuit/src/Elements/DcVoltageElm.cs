namespace Circuit.Elements
{
	/// <summary>
	/// A voltage source fixed to DC, as the parts list names a battery or supply.
	/// </summary>
	public class DcVoltageElm : VoltageElm
	{
		public DcVoltageElm ()
		{
			waveform = WF_DC;
		}
	}
}
