/*
 * Turns expression text into a tree of nested delegates. Scan splits the text into tokens, always
 * ending with one end token. A recursive-descent chain from ParseOr down to ParsePrimary, one
 * method per precedence level, consumes the tokens through Current and Accept. Each level wraps
 * its operands' delegates in a new lambda, so nothing is evaluated until the Expression returned
 * by Parse runs the root against an IContext. The text, token list and index are instance state
 * that each Parse call resets, so one instance must not parse two texts at the same time. Values
 * travel as object: numbers are double, comparisons and logic give bool, and + can join strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace AnySerialPort.ExpressionLibrary
{
    /// <summary>
    /// Parses expression text such as "$var &lt; 3 &amp;&amp; abs($x - 1) &gt;= PI" into an Expression.
    /// One parser can parse many texts.
    /// <para>Precedence from low to high: ||, &amp;&amp;, |, &amp;, == != = (a lone '=' compares),
    /// &lt; &gt; &lt;= &gt;=, + -, * / %, unary ! and -, ^ (power, right-associative).</para>
    /// A syntax error throws FormatException naming the position (counted from 1).
    /// </summary>
    public sealed class ExpressionParser : IDisposable
    {
        /// <summary>
        /// Every character that can begin an operator token. Scan also builds the two-character
        /// forms &lt;=, &gt;=, ==, !=, &amp;&amp; and || from these characters.
        /// </summary>
        private const string Operators = "+-*/%^<>=!&|()";

        /// <summary>
        /// Kept only so that Error can quote the whole text in its message.
        /// </summary>
        private string text;
        /// <summary>
        /// Always ends with the 'e' token, which no method consumes, so Current never reads past
        /// the end of the list.
        /// </summary>
        private List<Token> tokens;
        /// <summary>
        /// Index of the next token that has not been consumed yet.
        /// </summary>
        private int index;

        private sealed class Token
        {
            public string Text;     // operator, name (without '$') or number text; null at the end
            public char Kind;       // 'o' operator, 'v' $variable, 'n' name, 'd' number, 'e' end
            /// <summary>
            /// Zero-based offset where the token starts; for a $variable this is the offset of the
            /// '$'.
            /// </summary>
            public int Position;
        }

        /// <summary>
        /// Resets the shared state, parses the lowest precedence level, and then requires the end
        /// token. This makes trailing input an error rather than silently ignored: for "1)",
        /// ParseOr stops after 1, Current is ')', and Parse throws "unexpected ')'".
        /// </summary>
        public Expression Parse(string text)
        {
            this.text = text;
            tokens = Scan(text);
            index = 0;
            Func<IContext, object> root = ParseOr();
            if (Current.Kind != 'e')
                throw Error("unexpected '" + Current.Text + "'");
            return new Expression(root);
        }

        /// <summary>
        /// Has nothing to release, because the parser owns no resources and each Parse replaces its
        /// state.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Reads the text left to right into number, variable, name and operator tokens, skipping
        /// white space. It throws FormatException at the first character that cannot begin any
        /// token, including a comma and any non-ASCII letter.
        /// </summary>
        private static List<Token> Scan(string text)
        {
            List<Token> list = new List<Token>();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                int start = i;
                if (char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }
                // Digits and dots are taken greedily without checking their form. ".5" is allowed,
                // while "1.2.3" becomes one token that ParsePrimary then rejects as a bad number.
                if (char.IsDigit(c) || c == '.')
                {
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.'))
                        i++;
                    list.Add(new Token { Kind = 'd', Text = text.Substring(start, i - start), Position = start });
                }
                else if (c == '$' || IsNameStart(c))
                {
                    // A letter or underscore must follow the '$' directly. "$1" and a trailing "$"
                    // throw here, reporting the position of the character after the '$'.
                    if (c == '$')
                        i++;
                    if (i >= text.Length || !IsNameStart(text[i]))
                        throw new FormatException(string.Format(CultureInfo.InvariantCulture,
                            "Variable name expected at position {0} in \"{1}\"", i + 1, text));
                    // The token text leaves out the '$', but Position stays at start, so later
                    // errors point at the '$'.
                    int nameStart = i;
                    while (i < text.Length && (IsNameStart(text[i]) || char.IsDigit(text[i])))
                        i++;
                    // A leading '$' makes a variable token; a bare name is later read as a
                    // constant or a function.
                    list.Add(new Token { Kind = c == '$' ? 'v' : 'n', Text = text.Substring(nameStart, i - nameStart), Position = start });
                }
                else if (Operators.IndexOf(c) >= 0)
                {
                    // Only an '=' after <, >, = or !, or a doubled & or |, makes a two-character
                    // token. So "=<" stays as '=' then '<', and "&&&" becomes "&&" then "&".
                    i++;
                    // two-character operators: <= >= == != && ||
                    if (i < text.Length && ((text[i] == '=' && "<>=!".IndexOf(c) >= 0) ||
                        (text[i] == c && (c == '&' || c == '|'))))
                        i++;
                    list.Add(new Token { Kind = 'o', Text = text.Substring(start, i - start), Position = start });
                }
                else
                    throw new FormatException(string.Format(CultureInfo.InvariantCulture,
                        "Unexpected character '{0}' at position {1} in \"{2}\"", c, i + 1, text));
            }
            // The end token sits at text.Length, so an error at the end reports the position one
            // past the last character.
            list.Add(new Token { Kind = 'e', Position = text.Length });
            return list;
        }

        /// <summary>
        /// Accepts ASCII letters and underscore only; digits are allowed only after the first
        /// character.
        /// </summary>
        private static bool IsNameStart(char c)
        {
            return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || c == '_';
        }

        private Token Current
        {
            get { return tokens[index]; }
        }

        /// <summary>
        /// Consumes the current token only when its whole text equals op. For example,
        /// Accept("&lt;") does not match a "&lt;=" token.
        /// </summary>
        private bool Accept(string op)
        {
            if (Current.Kind == 'o' && Current.Text == op)
            {
                index++;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the exception but does not throw it; callers throw it. The position is counted
        /// from 1 and comes from the token at Current.
        /// </summary>
        private FormatException Error(string what)
        {
            return new FormatException(string.Format(CultureInfo.InvariantCulture,
                "Syntax error at position {0} in \"{1}\": {2}", Current.Position + 1, text, what));
        }

        /// <summary>
        /// Builds a left-associative chain: "a || b || c" becomes ((a || b) || c). The C# || inside
        /// the lambda skips evaluating b when a is true.
        /// </summary>
        private Func<IContext, object> ParseOr()
        {
            Func<IContext, object> left = ParseAnd();
            while (Accept("||"))
            {
                // Copies of left and of the right operand are captured because left is reassigned
                // on the next loop pass. A lambda that captured left itself would end up calling
                // itself.
                Func<IContext, object> a = left, b = ParseAnd();
                left = ctx => Convert.ToBoolean(a(ctx)) || Convert.ToBoolean(b(ctx));
            }
            return left;
        }

        /// <summary>
        /// Same pattern as ParseOr one level down; &amp;&amp; skips evaluating the right side when
        /// the left side is false.
        /// </summary>
        private Func<IContext, object> ParseAnd()
        {
            Func<IContext, object> left = ParseBitOr();
            while (Accept("&&"))
            {
                Func<IContext, object> a = left, b = ParseBitOr();
                left = ctx => Convert.ToBoolean(a(ctx)) && Convert.ToBoolean(b(ctx));
            }
            return left;
        }

        /// <summary>
        /// '|' and '&amp;' are logical too, but always evaluate both sides.
        /// </summary>
        private Func<IContext, object> ParseBitOr()
        {
            Func<IContext, object> left = ParseBitAnd();
            while (Accept("|"))
            {
                Func<IContext, object> a = left, b = ParseBitAnd();
                left = ctx => Convert.ToBoolean(a(ctx)) | Convert.ToBoolean(b(ctx));
            }
            return left;
        }

        private Func<IContext, object> ParseBitAnd()
        {
            Func<IContext, object> left = ParseEquality();
            while (Accept("&"))
            {
                Func<IContext, object> a = left, b = ParseEquality();
                left = ctx => Convert.ToBoolean(a(ctx)) & Convert.ToBoolean(b(ctx));
            }
            return left;
        }

        /// <summary>
        /// A lone '=' is accepted as equality. The level is left-associative, so "a = b != c"
        /// parses as ((a = b) != c), and the second comparison sees a bool.
        /// </summary>
        private Func<IContext, object> ParseEquality()
        {
            Func<IContext, object> left = ParseRelational();
            while (true)
            {
                bool equal;
                if (Accept("==") || Accept("="))
                    equal = true;
                else if (Accept("!="))
                    equal = false;
                else
                    return left;
                Func<IContext, object> a = left, b = ParseRelational();
                // equal is declared inside the loop, so each lambda keeps its own value.
                left = ctx => AreEqual(a(ctx), b(ctx)) == equal;
            }
        }

        /// <summary>
        /// A string on either side compares the text of both sides; otherwise bools compare as
        /// bools and the rest as numbers.
        /// </summary>
        private static bool AreEqual(object a, object b)
        {
            // Example: 3 == "3" formats the number as "3" with the invariant culture and is true.
            // By contrast, 1 == true falls to the numeric branch, where true becomes 1.0, and is
            // also true.
            if (a is string || b is string)
                return string.Equals(Convert.ToString(a, CultureInfo.InvariantCulture),
                    Convert.ToString(b, CultureInfo.InvariantCulture), StringComparison.Ordinal);
            if (a is bool && b is bool)
                return (bool)a == (bool)b;
            // Doubles are compared exactly, so 0.1 + 0.2 == 0.3 is false.
            return Convert.ToDouble(a) == Convert.ToDouble(b);
        }

        /// <summary>
        /// Comparisons chain left to right. "1 &lt; 2 &lt; 3" compares the bool true, converted to
        /// 1.0, with 3, and so is true.
        /// </summary>
        private Func<IContext, object> ParseRelational()
        {
            Func<IContext, object> left = ParseAdditive();
            while (true)
            {
                Func<double, double, bool> compare;
                // Trying "<" before "<=" does not matter, because Accept matches whole tokens.
                if (Accept("<"))
                    compare = (x, y) => x < y;
                else if (Accept(">"))
                    compare = (x, y) => x > y;
                else if (Accept("<="))
                    compare = (x, y) => x <= y;
                else if (Accept(">="))
                    compare = (x, y) => x >= y;
                else
                    return left;
                Func<IContext, object> a = left, b = ParseAdditive();
                left = ctx => compare(Convert.ToDouble(a(ctx)), Convert.ToDouble(b(ctx)));
            }
        }

        /// <summary>
        /// + goes through Add, which may join text; - always converts both sides to double.
        /// </summary>
        private Func<IContext, object> ParseAdditive()
        {
            Func<IContext, object> left = ParseMultiplicative();
            while (true)
            {
                Func<IContext, object> a = left;
                if (Accept("+"))
                {
                    Func<IContext, object> b = ParseMultiplicative();
                    left = ctx => Add(a(ctx), b(ctx));
                }
                else if (Accept("-"))
                {
                    Func<IContext, object> b = ParseMultiplicative();
                    left = ctx => Convert.ToDouble(a(ctx)) - Convert.ToDouble(b(ctx));
                }
                else
                    return left;
            }
        }

        /// <summary>
        /// Joins text when either side is a string, as the '+=' assignment does.
        /// </summary>
        private static object Add(object a, object b)
        {
            // Example: "v" + 2 gives "v2". For 1 + 2 + "x", the left-associative chain adds the
            // numbers first, so the result is "3x".
            if (a is string || b is string)
                return Convert.ToString(a, CultureInfo.InvariantCulture) + Convert.ToString(b, CultureInfo.InvariantCulture);
            return Convert.ToDouble(a) + Convert.ToDouble(b);
        }

        /// <summary>
        /// Uses double arithmetic, so division by zero gives infinity or NaN instead of throwing. %
        /// is the floating-point remainder and keeps the sign of the left side: 7 % 3 is 1 and -7 %
        /// 3 is -1.
        /// </summary>
        private Func<IContext, object> ParseMultiplicative()
        {
            Func<IContext, object> left = ParseUnary();
            while (true)
            {
                Func<double, double, double> op;
                if (Accept("*"))
                    op = (x, y) => x * y;
                else if (Accept("/"))
                    op = (x, y) => x / y;
                else if (Accept("%"))
                    op = (x, y) => x % y;
                else
                    return left;
                Func<IContext, object> a = left, b = ParseUnary();
                left = ctx => op(Convert.ToDouble(a(ctx)), Convert.ToDouble(b(ctx)));
            }
        }

        /// <summary>
        /// Unary operators recurse, so "!!x" and "--2" parse. The scanner makes two '-' tokens from
        /// "--", so "--2" evaluates to 2.
        /// </summary>
        private Func<IContext, object> ParseUnary()
        {
            if (Accept("!"))
            {
                Func<IContext, object> a = ParseUnary();
                return ctx => !Convert.ToBoolean(a(ctx));
            }
            if (Accept("-"))
            {
                Func<IContext, object> a = ParseUnary();
                return ctx => -Convert.ToDouble(a(ctx));
            }
            return ParsePower();
        }

        /// <summary>
        /// Power binds tighter than unary minus on its left, so -2^2 is -4, and takes a signed
        /// exponent on its right, so 2^-1 is 0.5.
        /// </summary>
        private Func<IContext, object> ParsePower()
        {
            Func<IContext, object> left = ParsePrimary();
            // Only one '^' is taken here; a chain continues through the ParseUnary call on the
            // right. So 2^3^2 is 2^(3^2) = 512.
            if (Accept("^"))
            {
                Func<IContext, object> a = left, b = ParseUnary();
                left = ctx => Math.Pow(Convert.ToDouble(a(ctx)), Convert.ToDouble(b(ctx)));
            }
            return left;
        }

        /// <summary>
        /// Reads one operand: a number, a $variable, the constant PI or E, a one-argument function
        /// call, or a parenthesized expression. Anything else throws.
        /// </summary>
        private Func<IContext, object> ParsePrimary()
        {
            Token t = Current;
            if (t.Kind == 'd')
            {
                double number;
                // Only a decimal point is allowed, with no sign or exponent, because signs come
                // from ParseUnary. "1e5" never reaches this point: Scan splits it into 1 and the
                // name e5, and Parse then reports the unexpected 'e5'.
                if (!double.TryParse(t.Text, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
                    throw Error("bad number '" + t.Text + "'");
                index++;
                // Boxed once at parse time, so every evaluation returns the same object.
                object boxed = number;
                return ctx => boxed;
            }
            if (t.Kind == 'v')
            {
                index++;
                // The name gets its '$' back before lookup. The lookup happens at each evaluation
                // rather than at parse time, so the expression sees the variable's value when it
                // runs.
                string name = "$" + t.Text;
                return ctx =>
                {
                    object value = ctx.Lookup(name);
                    // A null result is reported as unbound only when the expression runs; parsing
                    // never checks variables.
                    if (value == null)
                        throw new KeyNotFoundException("Variable " + name + " is not bound");
                    return value;
                };
            }
            if (t.Kind == 'n')
            {
                // PI and E match case-sensitively. "pi" is treated as a function name and fails as
                // an unknown name.
                if (t.Text == "PI" || t.Text == "E")
                {
                    index++;
                    object constant = t.Text == "PI" ? Math.PI : Math.E;
                    return ctx => constant;
                }
                // Function names are checked while parsing, and each function takes exactly one
                // argument in parentheses.
                Func<double, double> function = Function(t.Text);
                if (function == null)
                    throw Error("unknown name '" + t.Text + "'");
                index++;
                if (!Accept("("))
                    throw Error("'(' expected after " + t.Text);
                // The argument can be any full expression, since parsing restarts at the lowest
                // precedence level.
                Func<IContext, object> argument = ParseOr();
                if (!Accept(")"))
                    throw Error("')' expected");
                return ctx => function(Convert.ToDouble(argument(ctx)));
            }
            if (Accept("("))
            {
                Func<IContext, object> inner = ParseOr();
                if (!Accept(")"))
                    throw Error("')' expected");
                // Parentheses add no delegate of their own; they only change how the tree is
                // grouped.
                return inner;
            }
            throw Error(t.Kind == 'e' ? "unexpected end of expression" : "unexpected '" + t.Text + "'");
        }

        /// <summary>
        /// The one-argument functions; log is base 10 and ln the natural logarithm.
        /// </summary>
        private static Func<double, double> Function(string name)
        {
            // Names are case-sensitive, and an unknown name returns null, which ParsePrimary turns
            // into a syntax error. The inverse hyperbolic functions use logarithm formulas, so
            // arccosh below 1, and arctanh outside -1 to 1, give NaN.
            switch (name)
            {
                case "abs": return Math.Abs;
                case "ln": return Math.Log;
                case "log": return Math.Log10;
                case "log2": return x => Math.Log(x, 2);
                case "log10": return Math.Log10;
                case "exp": return Math.Exp;
                case "exp2": return x => Math.Pow(2, x);
                case "exp10": return x => Math.Pow(10, x);
                case "sin": return Math.Sin;
                case "cos": return Math.Cos;
                case "tan": return Math.Tan;
                case "sinh": return Math.Sinh;
                case "cosh": return Math.Cosh;
                case "tanh": return Math.Tanh;
                case "arcsin": return Math.Asin;
                case "arccos": return Math.Acos;
                case "arctan": return Math.Atan;
                case "arcsinh": return x => Math.Log(x + Math.Sqrt(x * x + 1));
                case "arccosh": return x => Math.Log(x + Math.Sqrt(x * x - 1));
                case "arctanh": return x => 0.5 * Math.Log((1 + x) / (1 - x));
            }
            return null;
        }
    }
}
