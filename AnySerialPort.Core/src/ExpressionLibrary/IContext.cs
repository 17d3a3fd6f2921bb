using System.Collections.Generic;

namespace AnySerialPort.ExpressionLibrary
{
    /// <summary>
    /// Holds the variables an expression reads.
    /// </summary>
    public interface IContext
    {
        /// <summary>
        /// Binds a value to a name; "x" and "$x" name the same variable.
        /// </summary>
        void Bind(string name, object value);

        /// <summary>
        /// Returns the value bound to the name, or null for an unbound name.
        /// </summary>
        object Lookup(string name);

        /// <summary>
        /// The bound variables, keyed by their names with the leading '$'.
        /// </summary>
        Dictionary<string, object> Bindings { get; }
    }
}
