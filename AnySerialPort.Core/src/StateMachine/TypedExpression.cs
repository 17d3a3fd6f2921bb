using AnySerialPort.ExpressionLibrary;
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace AnySerialPort.StateMachine
{
    /// <summary>
    /// Represents strongly typed expression for creating script in StateMaching.
    /// Makes safety to value types or variables in C# style for StateMachine codes.
    /// </summary>
    [Serializable]
    public sealed class TypedExpression
    {
        private object value;

        /// <summary>
        /// Any character outside operators, parentheses, whitespace, '$', '_', '.' and
        /// alphanumerics rules out an expression.
        /// </summary>
        private static readonly Regex invalidChars = new Regex(@"[^-+*/%^|&<>!=()\s$_.a-zA-Z0-9]",
        RegexOptions.Compiled);
        private static readonly Regex badFirstChar = new Regex(@"^[^$a-zA-Z0-9(]",
            RegexOptions.Compiled);
        private static readonly Regex badLastChar = new Regex(@"[^a-zA-Z0-9)]$",
            RegexOptions.Compiled);
        /// <summary>
        /// Words separated only by spaces, such as "3 4", have no operator and are not an
        /// expression.
        /// </summary>
        private static readonly Regex noOperators = new Regex(@"^\s*\w+(?:\s+\w+)*\s*$",
            RegexOptions.Compiled);
        /// <summary>
        /// Bare identifiers, meaning ones not preceded by '$'; each one must be a function name
        /// allowed by functionNames.
        /// </summary>
        private static readonly Regex bareIdentifiers = new Regex(@"\b(?<!\$)([a-zA-Z][a-zA-Z0-9_]*)\b",
            RegexOptions.Compiled);
        private static readonly Regex functionNames = new Regex(@"\b(abs|ln|(?:log|exp)(?:2|10)?|(?:arc)?(sin|cos|tan)h?|PI|E)\b",
            RegexOptions.Compiled);

        /// <summary>
        /// Throws for anything but the listed primitive types and string; null is rejected too.
        /// </summary>
        public TypedExpression(object value)
        {
            if (!isPrimitive(value))
                throw new ArgumentOutOfRangeException("value", "Only primitive types are supported");

            this.value = value;
        }

        private bool isPrimitive(object value)
        {
            if (value is byte ||
                value is sbyte ||
                value is int ||
                value is uint ||
                value is short ||
                value is ushort ||
                value is long ||
                value is ulong ||
                value is float ||
                value is double ||
                value is char ||
                value is bool ||
                value is string ||
                value is decimal)
                return true;

            return false;
        }

        /// <summary>
        /// Only the full form "$name" counts, e.g. "$arg1"; "arg1" and "$1a" do not.
        /// </summary>
        public bool isVariable()
        {
            string str = value.ToString();

            if (string.IsNullOrEmpty(str)) return false;
            return Regex.IsMatch(str, @"^\$[a-zA-Z][a-zA-Z0-9_]*$");
        }

        /// <summary>
        /// Heuristic checks only: "1+2" passes, while "hello", "3 4", "foo(1)" and any value that
        /// is not a string, such as the number 1.5, fail. Passing here does not promise the parser
        /// will accept the text.
        /// </summary>
        public bool isExpression()
        {
            string str = value as string;

            if (string.IsNullOrEmpty(str)) return false;
            // quick check for some likely failures using previously compiled regex's
            if (invalidChars.IsMatch(str))		// invalid chars
                return false;
            if (badFirstChar.IsMatch(str))		// bad 1st char
                return false;
            if (badLastChar.IsMatch(str))		// bad last char
                return false;
            if (noOperators.IsMatch(str)) 	// Token stream with no operators
                return false;

            // check for recognized function()s
            foreach (Match m in bareIdentifiers.Matches(str))
            {
                if (!functionNames.IsMatch(m.Value))
                    return false;
            }

            // Match any sequence of alphanumeric, spaces, symbols, with optional leading and training spaces.
            // This also implicitly checks for 2 consecutive values with space(s) between being used as multiplication,
            // which is not allowed unless the * operator is used, for example. But.. "3 -4" which is actually "3 - 4"
            // but missing the "-", will also fail this test.
            return Regex.IsMatch(str, @"[$\w]+\s*[^\w\s]+\s*[$\w]+");
        }

        /// <summary>
        /// A literal is never null here; only a variable's bound value or an evaluated expression
        /// can be.
        /// </summary>
        public bool isNull(IContext context)
        {
            bool retval = false;

            if (isVariable())
            {
                retval = context.Lookup((string)value) == null;
            }
            else if (isExpression())
            {
                try
                {
                    using (ExpressionParser parser = new ExpressionParser())
                    {
                        Expression ex = parser.Parse(value.ToString());
                        retval = ex.Evaluate(context) == null;
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            return retval;
        }


        public T GetValue<T>(IContext context)
        {
            if (isVariable())
            {
                if (!context.Bindings.ContainsKey((string)value))
                    throw new ArgumentNullException("value", value + " does not exist in current context");

                object ovalue = context.Lookup((string)value);
                // Needs the exact bound type: an int binding asked for as long or double throws,
                // unlike ConvertValue.
                if (!(ovalue is T))
                    throw new ArgumentOutOfRangeException("type", ovalue, "type must be " + typeof(T));

                return (T)ovalue;
            }
            else if (isExpression())
            {
                using (ExpressionParser parser = new ExpressionParser())
                {
                    Expression ex = parser.Parse(value.ToString());
                    return (T)ex.Evaluate(context);
                }
            }

            // A plain literal is cast as stored, so asking for double from an int value throws
            // InvalidCastException.
            return (T)value;
        }

        /// <summary>
        /// Same resolution as GetValue, but goes through Convert.ChangeType, so e.g. the int 5 can
        /// be read as the string "5". Null results throw.
        /// </summary>
        public T ConvertValue<T>(IContext context)
        {
            if (isVariable())
            {
                if (!context.Bindings.ContainsKey((string)value))
                    throw new ArgumentNullException("value", value + " does not exist in current context");

                object ovalue = context.Lookup((string)value);

                if (ovalue == null)
                    throw new ArgumentNullException("value", value + " is NULL");

                return (T)Convert.ChangeType(ovalue, typeof(T));
            }
            else if (isExpression())
            {
                using (ExpressionParser parser = new ExpressionParser())
                {
                    Expression ex = parser.Parse(value.ToString());
                    var ovalue = ex.Evaluate(context);

                    if (ovalue == null)
                        throw new ArgumentNullException("value", value + " is NULL");

                    return (T)Convert.ChangeType(ovalue, typeof(T));
                }
            }

            return (T)Convert.ChangeType(value, typeof(T));
        }

        /// <summary>
        /// Quotes strings, chars and expressions so the code writer outputs them as script
        /// literals; variables and numbers are written bare, numbers with a decimal point.
        /// </summary>
        public string TryQuote()
        {
            if ((value is string && !isVariable()) || isExpression() || value is char)
                return string.Format(CultureInfo.CurrentCulture, "\"{0}\"", value);

            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return TryQuote();
        }

        public object ValueWithoutContext
        {
            get
            {
                return value;
            }
        }
    }
}
