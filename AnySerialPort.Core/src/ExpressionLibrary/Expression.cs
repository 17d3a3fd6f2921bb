using System;

namespace AnySerialPort.ExpressionLibrary
{
    /// <summary>
    /// A parsed expression; it can be evaluated any number of times against different contexts.
    /// </summary>
    public sealed class Expression
    {
        private readonly Func<IContext, object> evaluate;

        internal Expression(Func<IContext, object> evaluate)
        {
            this.evaluate = evaluate;
        }

        /// <summary>
        /// Numbers and arithmetic give double, '+' with a string operand gives string, and
        /// comparisons and logic give bool. An unbound variable throws KeyNotFoundException.
        /// </summary>
        public object Evaluate(IContext context)
        {
            return evaluate(context);
        }
    }
}
