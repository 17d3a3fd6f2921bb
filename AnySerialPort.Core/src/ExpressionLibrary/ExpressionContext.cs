using System;
using System.Collections.Generic;

namespace AnySerialPort.ExpressionLibrary
{
    /// <summary>
    /// A single flat set of variables. Names are stored with a leading '$', so code that binds
    /// "arg0" and a script that reads "$arg0" meet on one variable.
    /// </summary>
    public sealed class ExpressionContext : IContext, IDisposable
    {
        private readonly Dictionary<string, object> bindings = new Dictionary<string, object>();

        public void Bind(string name, object value)
        {
            bindings[VariableName(name)] = value;
        }

        public object Lookup(string name)
        {
            object value;
            bindings.TryGetValue(VariableName(name), out value);
            return value;
        }

        public Dictionary<string, object> Bindings
        {
            get { return bindings; }
        }

        /// <summary>
        /// Drops every binding; ScopedContext disposes a scope when it leaves it.
        /// </summary>
        public void Dispose()
        {
            bindings.Clear();
        }

        private static string VariableName(string name)
        {
            return name.StartsWith("$", StringComparison.Ordinal) ? name : "$" + name;
        }
    }
}
