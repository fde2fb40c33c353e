/*
 * Checks the expression parser end to end. Expression.Parse takes text, a number format and an
 * optional element list, and its result is either evaluated with Eval(t) or written back with
 * Dump. Parsed values are compared against the same formula written in C#. Bad text must raise a
 * FormatException that carries a message, and a dump must parse back to the same value and the
 * same text. The last two tests pass an expression through a circuit dump into a dependent source
 * and read the result from the resistor.
 */
using System;
using System.Globalization;
using Xunit;

namespace Circuit.Tests
{
    public class ExpressionTests
    {
        static readonly NumberFormatInfo Invariant = NumberFormatInfo.InvariantInfo;

        [Fact]
        public void MixedExpressionEvaluatesAtSeveralTimes()
        {
            // The last term is minus a negative: -(-0.1*8) adds 0.8, which is the constant in the
            // expected value.
            var e = Expression.Parse("2*sin(t*3.5) + max(1, t)/4 - -1e-1*pow(2,3)", Invariant, null);
            foreach (var t in new[] { 0, 0.5, 2 })
                Assert.Equal(2 * Math.Sin(t * 3.5) + Math.Max(1, t) / 4 + 0.8, e.Eval(t), 12);
            // Subtraction groups from the left: 1-6-2 gives -7, where 1-(6-2) would give -3.
            Assert.Equal(-7, Expression.Parse("1-2*3-(2)", Invariant, null).Eval(0), 12);
        }

        /// <summary>
        /// Each case is refused for its own reason: empty text, an unclosed call, a trailing
        /// operator, an unknown function, a missing argument, a second exponent, two operands side
        /// by side with no operator, and an element reference while the element list is null.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("sin(t")]
        [InlineData("2+")]
        [InlineData("foo(1)")]
        [InlineData("pow(2)")]
        [InlineData("1e5e3")]
        [InlineData("2 t")]
        [InlineData("E5.1")]
        public void TextThatDoesNotParseIsRefusedWithAMessage(string text)
        {
            var ex = Assert.Throws<FormatException>(() => Expression.Parse(text, Invariant, null));
            Assert.False(string.IsNullOrEmpty(ex.Message));
        }

        [Fact]
        public void DumpParsesBackToAnEqualValue()
        {
            // The second case uses a comma as decimal separator and U+2212 as minus sign, so the
            // number format decides how numbers are read and dumped.
            var comma = new NumberFormatInfo { NumberDecimalSeparator = ",", NegativeSign = "\u2212" };
            foreach (var (text, format) in new[] { ("-(2.5e-3*t)+pow(2,-t)/abs(-3)*1E+2", Invariant), ("max(1,5 , t*2,5) \u2212 \u22121,5", comma) })
            {
                var e = Expression.Parse(text, format, null);
                var dump = e.Dump(format, null, null);
                var back = Expression.Parse(dump, format, null);
                foreach (var t in new[] { 0.25, 3 })
                    Assert.Equal(e.Eval(t), back.Eval(t), 12);
                // Dumping the reparsed expression must give identical text, so Dump output reads
                // back to itself.
                Assert.Equal(dump, back.Dump(format, null, null));
            }
        }

        static CirSim Dependent(string expression)
        {
            // A dependent source (waveform 6, minus at the bottom) across a 1 kOhm resistor.
            var sim = new CirSim();
            sim.ReadDump("v 100 300 100 100 0 6 40 5 0 0 0.5 " + expression + "\nr 100 100 100 300 0 1000\n", false);
            return sim;
        }

        [Fact]
        public void DependentSourceFromADumpFollowsItsExpression()
        {
            var sim = Dependent("1+t*100+cos(t*50)");
            for (int frame = 0; frame < 3; frame++)
            {
                sim.RunCircuitIfNeeded();
                // The value read back belongs to the step that started one timeStep before the
                // current SimTime, so the formula is evaluated at that time.
                var t = sim.SimTime - sim.timeStep;
                Assert.True(t > 0);
                Assert.Equal(1 + t * 100 + Math.Cos(t * 50), sim.elmList[1].getVoltageDelta(), 9);
            }
            Assert.False(sim.HasError);
            // A reference to value 2 (Vd) of element 1, the resistor.
            var vd = Expression.Parse("E1.2*2", Invariant, sim.elmList);
            // Eval(0) does not use t here; the reference reads the resistor's present voltage
            // delta and doubles it.
            Assert.Equal(2 * sim.elmList[1].getVoltageDelta(), vd.Eval(0), 1);
            // When given the same element list, Dump keeps the reference in its E1.2 form and
            // wraps the whole expression in parentheses.
            Assert.Equal("(E1.2*2)", vd.Dump(Invariant, null, sim.elmList));
        }

        [Fact]
        public void DependentSourceWithBadTextReportsItAndKeepsRunning()
        {
            var sim = Dependent("sin(t");
            string message = null;
            sim.Error += (s, e) => message = e.Message;
            sim.RunCircuitIfNeeded();
            Assert.True(sim.HasError);
            Assert.False(string.IsNullOrEmpty(message));
            // With the expression refused, the source drives nothing, so the resistor sees 0 V
            // while HasError stays set.
            Assert.Equal(0, sim.elmList[1].getVoltageDelta());
        }
    }
}
