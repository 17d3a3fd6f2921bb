/*
 * Renders a Node tree as text by walking an identifier tree, which TemplateParser builds from a
 * template string or the caller passes in. Parse asks WriterFactory for the writer that matches
 * the root identifier. Each writer appends to one shared StringBuilder. ArrayWriter recurses
 * through WriterFactory for its child identifiers and moves the context down to the node it
 * matched. Because the builder is never cleared, a second Parse call appends to the first result.
 */
using AnySerialPort.Data;
using System;
using System.Linq;
using System.Text;

namespace AnySerialPort.Parsers
{
    class TreeParser : IDisposable
    {
        private interface INodeWriter
        {
            void Write(Node context, StringBuilder output);
        }

        private class FieldWriter : INodeWriter
        {
            FieldIdentifier identifier;
            public FieldWriter(FieldIdentifier field)
            {
                identifier = field;
            }
            public void Write(Node context, StringBuilder output)
            {
                // Only the first direct child with a matching name is used; with no match nothing
                // is written, so a missing field leaves no placeholder in the output.
                var node = context.Nodes.Find(p => p.Name == identifier.Name);
                if (node != null)
                {
                    output.Append(node.Value);
                }
            }
        }

        private class LiteralWriter : INodeWriter
        {
            LiteralIdentifier literal;
            public LiteralWriter(LiteralIdentifier literal)
            {
                this.literal = literal;
            }
            public void Write(Node context, StringBuilder output)
            {
                // TemplateParser has already unescaped the literal, so it is written as it is.
                output.Append(literal.Value);
            }
        }

        private class ArrayWriter : INodeWriter
        {
            ArrayIdentifier array;
            public ArrayWriter(ArrayIdentifier array)
            {
                this.array = array;
            }
            public void Write(Node context, StringBuilder output)
            {
                // Direct children are searched first; failing that, the context itself is used
                // when its own name matches, and with neither nothing is written.
                Node target = context.Nodes.Find(p => p.Name == array.Name);

                // This could be a single array!
                if (target == null && context.Name == array.Name)
                { target = context; }

                if (target == null)
                { return; }

                // No Node inside has a value, so it is an aggregated array:
                // [foo [bar 1 2] [bar 3 4]]
                if (target.Nodes.All(p => p.Value == null))
                {
                    // All is true for an empty node list, so an empty target takes this branch and
                    // the loop writes nothing.
                    for (int i = 0; i < target.Nodes.Count; i++)
                    {
                        var node = target.Nodes[i];
                        foreach (var identifier in array.Children)
                        {
                            // Skipping a trailing literal only for the last node turns it into a
                            // separator: children [field v, literal ";"] over nodes with v 1 and v
                            // 3 give "1;3" rather than "1;3;".
                            if (i == target.Nodes.Count - 1 && identifier is LiteralIdentifier
                                && identifier == array.Children.Last())
                            {
                                continue;
                            }

                            TreeParser.WriterFactory(identifier).Write(node, output);
                        }
                    }
                }
                else
                {
                    // Here the target holds values itself, so the children are rendered once
                    // against it instead of once per child node.
                    foreach (var identifier in array.Children)
                    {
                        TreeParser.WriterFactory(identifier).Write(target, output);
                    }
                }
            }
        }

        Node tree;
        IIdentifier ident;
        StringBuilder builder;

        public TreeParser(Node tree, String template)
        {
            this.tree = tree;

            var parser = new TemplateParser(template);
            ident = parser.Parse();

            builder = new StringBuilder();
        }

        public TreeParser(Node tree, IIdentifier ident)
        {
            this.tree = tree;
            this.ident = ident;
            builder = new StringBuilder();
        }

        /// <summary>
        /// Dispose(false) does nothing, so the finalizer releases no state.
        /// </summary>
        ~TreeParser()
        {
            Dispose(false);
        }

        public String Parse()
        {
            WriterFactory(ident).Write(tree, builder);
            return builder.ToString();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only drops references; after Dispose, Parse fails on the null builder.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                tree = null;
                ident = null;
                builder = null;
            }
        }

        /// <summary>
        /// A new writer is made on every call; a null identifier or any other identifier type falls
        /// through to the exception.
        /// </summary>
        private static INodeWriter WriterFactory(IIdentifier identifier)
        {
            if (identifier is LiteralIdentifier)
                return new LiteralWriter(identifier as LiteralIdentifier);

            if (identifier is FieldIdentifier)
                return new FieldWriter(identifier as FieldIdentifier);

            if (identifier is ArrayIdentifier)
                return new ArrayWriter(identifier as ArrayIdentifier);

            throw new Exception("unknown identifier");
        }
    }
}
