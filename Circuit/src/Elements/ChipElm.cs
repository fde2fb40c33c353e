using System;
using System.Drawing;
using System.Linq;
using CrossGraphics;
using Color = CrossGraphics.Color;

namespace Circuit.Elements
{
	/// <summary>
	/// Base of the chips: a box with pins on its sides. Each step an input pin reads its post's voltage as
	/// a logic level, execute works out the outputs, and each output pin drives its post as a voltage
	/// source, high or low after its Value.
	/// </summary>
	public abstract class ChipElm : CircuitElm
	{
		public const int SideN = 0, SideS = 1, SideW = 2, SideE = 3;

		/// <summary>
		/// Distance between two pins, in pixels.
		/// </summary>
		protected const int PinSpacing = 16;

		protected Pin[] pins = new Pin[0];
		protected string _name;
		protected string LabelText;

		/// <summary>
		/// The box's size, in pins across and down.
		/// </summary>
		protected int sizeX = 2, sizeY = 2;
		Polygon _body;

		protected ChipElm() : base() { }

		protected ChipElm(CirSim sim, int xa, int ya, int xb, int yb, int f) : base(sim, xa, ya, xb, yb, f) { }

		/// <summary>
		/// Setting the name lets the chip pick its type, then makes its pins again.
		/// </summary>
		public string Name {
			get { return _name; }
			set {
				_name = value;
				OnNameChanged();
				SetupPins();
			}
		}

		protected virtual void OnNameChanged() { }

		protected virtual string ChipLabel => _name;

		/// <summary>
		/// Pins the chip starts with before CreatePins sets their roles: a dual in-line package of this many
		/// pins, pin 1 bottom left, counted anticlockwise. 0 leaves the pins to CreatePins.
		/// </summary>
		protected virtual int NumPins => 0;

		/// <summary>
		/// Output voltage of a high pin; input pins read above Threshold as high.
		/// </summary>
		protected virtual double HighVoltage => 5;
		protected virtual double Threshold => 1.4;

		protected abstract void CreatePins();

		protected virtual void execute() { }

		/// <summary>
		/// Makes the pins (CreatePins) and sizes the nodes for them.
		/// </summary>
		protected void SetupPins()
		{
			int n = NumPins;
			pins = new Pin[n];
			for (int i = 0; i != n; i++) {
				pins[i] = i < n / 2 ? new Pin(i, SideS, "" + (i + 1)) : new Pin(n - 1 - i, SideN, "" + (i + 1));
			}
			if (n != 0) {
				sizeX = n / 2;
				sizeY = 2;
			}
			CreatePins();
			allocNodes();
			UpdatePoints();
		}

		public override int getPostCount() => pins.Length;

		public override int getVoltageSourceCount() => pins.Count(p => p.Output);

		public override bool getConnection(int n1, int n2) => false;

		public override bool hasGroundConnection(int n) => pins[n].Output;

		public override void setVoltageSource(int j, int vs)
		{
			foreach (var p in pins) {
				if (p.Output && j-- == 0) {
					p.VoltSource = vs;
					return;
				}
			}
		}

		public override void setCurrent(int vs, double c)
		{
			foreach (var p in pins) {
				if (p.Output && p.VoltSource == vs) {
					p.Current = c;
				}
			}
		}

		public override void stamp()
		{
			for (int i = 0; i != pins.Length; i++) {
				if (pins[i].Output) {
					sim.stampVoltageSource(0, nodes[i], pins[i].VoltSource);
				}
			}
		}

		/// <summary>
		/// Reads the inputs, runs the chip's logic and drives the outputs.
		/// </summary>
		public override void doStep()
		{
			for (int i = 0; i != pins.Length; i++) {
				var p = pins[i];
				p.Voltage = volts[i];
				if (!p.Output && !p.IsPower) {
					p.Value = volts[i] > Threshold;
				}
			}
			execute();
			for (int i = 0; i != pins.Length; i++) {
				if (pins[i].Output) {
					sim.UpdateVoltageSource(0, nodes[i], pins[i].VoltSource, pins[i].Value ? HighVoltage : 0);
				}
			}
		}

		public override void reset()
		{
			base.reset();
			foreach (var p in pins) {
				p.Value = p.IsPower && p.Value;
				p.Current = 0;
			}
		}

		public override double? getCurrent() => null;

		public override double getVoltageDelta() => pins.Length == 0 ? 0 : volts[0];

		public override CircuitPoint GetPost(int n) => pins[n].Post;

		/// <summary>
		/// The box's first pin slot sits at x, y; posts lie one pin spacing outside the box.
		/// </summary>
		public override void UpdatePoints()
		{
			base.UpdatePoints();
			int c = PinSpacing, h = c / 2;
			int left = x - h, top = y - h, right = x + sizeX * c - h, bottom = y + sizeY * c - h;
			foreach (var p in pins) {
				int px = 0, py = 0, sx = 0, sy = 0;
				switch (p.Side) {
				case SideN: px = sx = x + p.Pos * c; py = top - h; sy = top; break;
				case SideS: px = sx = x + p.Pos * c; py = bottom + h; sy = bottom; break;
				case SideW: py = sy = y + p.Pos * c; px = left - h; sx = left; break;
				default: py = sy = y + p.Pos * c; px = right + h; sx = right; break;
				}
				p.Post = p.PostA = new CircuitPoint(px, py);
				p.PostB = new CircuitPoint(sx, sy);
				p.TextLoc = new CircuitPoint((sx * 3 + x + sizeX * c / 2 - h) / 4, (sy * 3 + y + sizeY * c / 2 - h) / 4);
			}
			_body = new Polygon(new PointF(left, top), new PointF(right, top), new PointF(right, bottom), new PointF(left, bottom));
			setBbox(new CircuitPoint(left, top), new CircuitPoint(right, bottom), c);
		}

		protected override void draw(IGraphics g)
		{
			var color = NeedsHighlight ? Color.Blue : Color.Gray;
			if (_body != null) {
				g.DrawPolygon(color, _body);
			}
			foreach (var p in pins) {
				if (p.PostA == null) {
					continue;
				}
				g.DrawLine(p.Value ? Color.Red : color, p.PostA.X, p.PostA.Y, p.PostB.X, p.PostB.Y);
				g.SetColor(color);
				g.DrawText(p.Text, p.TextLoc.X, p.TextLoc.Y);
			}
			var label = ChipLabel;
			if (label != null && _body != null) {
				g.DrawText(label, (_body.Points[0].X + _body.Points[2].X) / 2, (_body.Points[0].Y + _body.Points[2].Y) / 2);
			}
			drawPosts(g);
		}

		/// <summary>
		/// The chip's name, then each pin's text with its level (H or L).
		/// </summary>
		public override void getInfo(string[] arr)
		{
			arr[0] = LabelText ?? ChipLabel ?? DescriptionText;
			int line = 1;
			for (int i = 0; i != pins.Length && line != arr.Length; i++) {
				var p = pins[i];
				if (p.Input || p.Output) {
					arr[line++] = p.Text + (p.LineOver ? "'" : "") + " = " + (p.Value ? "H" : "L");
				}
			}
		}
	}
}
