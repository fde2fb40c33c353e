using SimLib;
using CrossGraphics;

namespace Circuit.Elements
{
	public class ZenerElm : DiodeElm
	{
		CircuitPoint[] cathode;
		CircuitPoint[] wing;
		/// <summary>
		/// Zener voltage applied by ZenerSetup, along with the diode's default forward drop.
		/// </summary>
		const double default_zvoltage = 5.6;

		#region implemented abstract members of DiodeElm
		public override string DescriptionText {
			get {
				return Strings.SystemStrings["Zener Diode"];
			}
		}

		public override string WikipediaUrl {
			get {
				return "Zener_diode";
			}
		}

		void ZenerSetup() {
			fwdrop = Diode.defaultDropV;
			zvoltage = default_zvoltage;
		}

		public override void UpdatePoints () {}
		#endregion

		#region implemented abstract members of CircuitElm

		protected override void draw (IGraphics g)
		{
		}

		public override void getInfo (string[] arr)
		{
			arr [0] = "zener diode";
			// getBasicInfo runs after slot 0. The diode readings fill slots 5 to 7.
			getBasicInfo (arr);
			arr [5] = "V<sub>F</sub> = " + Utils.getVoltageText (fwdrop);
			arr [6] = "I<sub>F</sub> = " + Utils.getCurrentText (diode.Current);
			arr [7] = "V<sub>Z</sub> = " + Utils.getVoltageText (zvoltage);
		}

		public override void setEditValue (int n, EditInfo ei)
		{
			// Index 0 edits the forward drop, index 1 the Zener voltage. Other indices are
			// ignored.
			if (n == 0) {
				fwdrop = ei.value;
			}
			if (n == 1) {
				zvoltage = ei.value;
			}
		}

		#endregion
	}
}
