/*
 * Checks the expression library end to end. Each test parses text with an ExpressionParser,
 * evaluates the tree against a context of bound variables, and compares either the value or the
 * exception raised. ExpressionContext and ScopedContext supply the variable values.
 * TypedExpression decides whether a value is a variable, an expression or plain literal text
 * before resolving it. Every Eval call builds and disposes its own parser, so no parser state
 * carries from one case to the next.
 */
using System;
using System.Collections.Generic;
using AnySerialPort.ExpressionLibrary;
using AnySerialPort.StateMachine;
using Xunit;

namespace AnySerialPort.Tests
{
    public class ExpressionTests
    {
        /// <summary>
        /// Parse and evaluate happen inside this call, so both syntax errors and unbound-variable
        /// errors surface from here; the error theory records them with Record.Exception.
        /// </summary>
        static object Eval(string text, IContext context)
        {
            using (var parser = new ExpressionParser())
                return parser.Parse(text).Evaluate(context);
        }

        /// <summary>
        /// Names are bound with and without a leading dollar, and all three still resolve as $x, $s
        /// and $t. The keys test below shows that binding adds the dollar when it is missing.
        /// </summary>
        static ExpressionContext Vars()
        {
            var ctx = new ExpressionContext();
            ctx.Bind("x", 4);
            ctx.Bind("$s", "ab");
            ctx.Bind("t", "ab");
            return ctx;
        }

        /// <summary>
        /// Worked cases: "2 ^ 3 ^ 2" is 512 only if power groups from the right (2^9, not 8^2 =
        /// 64). "-2 ^ 2 + 2 ^ -1" is -4 + 0.5 = -3.5, so ^ binds tighter than a leading minus. "7 %
        /// 4 - 10 / 4" is 3 - 2.5 = 0.5, so division is not integer division. "$s + $x + 1" becomes
        /// "ab4" and then "ab41", because once a string is on the left, + concatenates. A single =
        /// compares just like ==.
        /// </summary>
        [Theory]
        [InlineData("1 + 2 * 3", 7.0)]
        [InlineData("(1 + 2) * 3", 9.0)]
        [InlineData("2 ^ 3 ^ 2", 512.0)]
        [InlineData("-2 ^ 2 + 2 ^ -1", -3.5)]
        [InlineData("7 % 4 - 10 / 4", 0.5)]
        [InlineData("$x * 2 - -1", 9.0)]
        [InlineData("$s + $x + 1", "ab41")]
        [InlineData("1 + 2 < 4 && 3 >= 3 && 2 <= 1.5 == 0 > 1", true)]
        [InlineData("!(1 <= 0) & 1 | 1 & 0 || 1 && 0", true)]
        [InlineData("$x = 4 && $s == $t && $s != $x", true)]
        [InlineData("abs(-3) + log(100) + log10(10) + log2(8) + ln(E)", 10.0)]
        [InlineData("exp(0) + exp2(3) + exp10(2)", 109.0)]
        [InlineData("sin(PI / 2) + cos(0) + tan(PI / 4) + sinh(0) + cosh(0) + tanh(0)", 4.0)]
        [InlineData("arcsin(1) + arccos(0) + arctan(1) * 4 + arcsinh(0) + arccosh(1) + arctanh(0)", 2 * Math.PI)]
        public void EvaluatesOperatorsFunctionsAndConstants(string text, object expected)
        {
            // Numeric results must be doubles even for integer input, and are compared to 9
            // decimal places because sums such as 2π from trigonometric functions are not exact.
            object actual = Eval(text, Vars());
            if (expected is double)
                Assert.Equal((double)expected, Assert.IsType<double>(actual), 9);
            else
                Assert.Equal(expected, actual);
        }

        [Fact]
        public void ContextNamesVariablesWithOrWithoutDollar()
        {
            var ctx = Vars();
            Assert.Equal(4, ctx.Lookup("$x"));
            Assert.Equal("ab", ctx.Lookup("s"));
            Assert.Null(ctx.Lookup("y"));
            // Bindings keeps the order in which names were bound, and every key carries the
            // leading dollar.
            Assert.Equal(new[] { "$x", "$s", "$t" }, ctx.Bindings.Keys);
        }

        /// <summary>
        /// Scoping trace: "our" puts $g = 1 at global level, and "local" gives the outer scope $a =
        /// 1. In the inner scope, "my" on a name that is already visible rebinds that existing
        /// binding, so the outer $a becomes 2 and the global $g becomes 5. "local" $b is new, so $a
        /// + $b + $g = 2 + 3 + 5 = 10.
        /// </summary>
        [Fact]
        public void ScopedContextBindsMyOurLocalInNestedScopes()
        {
            using (var ctx = new ScopedContext())
            using (var parser = new ExpressionParser())
            {
                ctx.Bind("$g", 1.0, "our");
                ctx.EnterScope();
                ctx.Bind("$a", 1.0, "local");
                ctx.EnterScope();
                ctx.Bind("$a", 2.0, "my");      // rebinds the outer $a
                ctx.Bind("$g", 5.0, "my");      // rebinds the global $g
                ctx.Bind("$b", 3.0, "local");
                Assert.Equal(10.0, parser.Parse("$a + $b + $g").Evaluate(ctx));
                ctx.Bind("$a", 7.0, "local");   // shadows the outer $a
                Assert.Equal(7.0, parser.Parse("$a").Evaluate(ctx));
                // Leaving the inner scope drops the shadowing $a = 7 and drops $b. The outer $a is
                // still 2 from the "my" rebinding, so $a + $g = 2 + 5 = 7, and looking up $b
                // throws.
                ctx.ExitScope();
                Assert.Equal(7.0, parser.Parse("$a + $g").Evaluate(ctx));
                Assert.Throws<KeyNotFoundException>(() => parser.Parse("$b").Evaluate(ctx));
            }
        }

        /// <summary>
        /// Each case shows one path. "$x" returns the bound int 4 unchanged. The expression yields
        /// the double 9, which converts to "9". "$x &gt; 3" yields a bool, which converts to
        /// "True". "hello" has no variable or operator, so it stays literal. The non-string 5 is
        /// returned as it is.
        /// </summary>
        [Theory]
        [InlineData("$x", 4, "4")]
        [InlineData("$x * 2 + 1", 9.0, "9")]
        [InlineData("$x > 3", true, "True")]
        [InlineData("hello", "hello", "hello")]
        [InlineData(5, 5, "5")]
        public void TypedExpressionResolvesVariableExpressionAndLiteral(object value, object expected, string converted)
        {
            var te = new TypedExpression(value);
            Assert.Equal(expected, te.GetValue<object>(Vars()));
            Assert.Equal(converted, te.ConvertValue<string>(Vars()));
        }

        [Fact]
        public void PlainTextWithAnOperatorIsQuicklyALiteral()
        {
            // Text containing an operator such as = but made of words that are not variables must
            // come back unchanged as a literal. Running it on a task with a two-second wait makes
            // a slow or hanging parse fail the test instead of blocking it.
            const string sql = "SELECT name FROM items WHERE id = 1";
            var value = System.Threading.Tasks.Task.Run(() => new TypedExpression(sql).GetValue<object>(Vars()));
            Assert.True(value.Wait(TimeSpan.FromSeconds(2)));
            Assert.Equal(sql, value.Result);
        }

        /// <summary>
        /// An unbound variable gives a KeyNotFoundException that names it. Syntax errors give a
        /// FormatException with a 1-based position. For example, "1 + " reports position 5, one
        /// past its four characters, and "2 3" reports position 3, where the unexpected second
        /// number starts.
        /// </summary>
        [Theory]
        [InlineData("$nope + 1", "$nope")]
        [InlineData("1 + ", "position 5")]
        [InlineData("2 * (3", "position 7")]
        [InlineData("2 3", "position 3")]
        [InlineData("foo(1)", "position 1")]
        [InlineData("abs 1", "position 5")]
        [InlineData("1 # 2", "position 3")]
        [InlineData("1.2.3", "position 1")]
        [InlineData("$ + 1", "position 2")]
        public void ErrorsNameTheVariableOrPosition(string text, string named)
        {
            Exception e = Record.Exception(() => Eval(text, Vars()));
            // Only the "$nope" case starts with "$n", so it alone expects the lookup exception.
            Assert.IsType(text.StartsWith("$n") ? typeof(KeyNotFoundException) : typeof(FormatException), e);
            Assert.Contains(named, e.Message);
        }
    }
}
