/*
 * Checks the text-template round trip. TemplateParser turns a template such as "$a,$b;" into
 * identifiers, StringParser splits input text into a Node tree by that template, and TreeParser
 * writes a tree back to text with the same template. Node path lookup, AddNode, Normalize and
 * TreeFilter are tested on their own. The escape rules for literal text and the
 * TreeTemplateCustomizer form are also covered, the form through reflection on its private
 * members.
 */
using System;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using AnySerialPort.Data;
using AnySerialPort.Parsers;
using Xunit;

namespace AnySerialPort.Tests
{
    public class NodeTests
    {
        /// <summary>
        /// The template identifiers are parsed afresh on each call, and the TreeParser is disposed
        /// once the text is written.
        /// </summary>
        static string Text(Node tree, string template)
        {
            using (var parser = new TreeParser(tree, new TemplateParser(template).Parse()))
                return parser.Parse();
        }

        [Fact]
        public void FlatTemplateSplitsTwoRecordsAndWritesThemBack()
        {
            // The whole template repeats once per record, so "1,2;3,4" gives two children of ROOT,
            // named "0" and "1", each with fields a and b.
            Node tree = new StringParser("1,2;3,4", "$a,$b;").Parse();

            Assert.Equal("ROOT", tree.Name);
            Assert.Equal(new[] { "0", "1" }, tree.Nodes.ConvertAll(n => n.Name));
            Assert.Equal("4", tree.GetNodeOrValue("1/b", false));
            Assert.Same(tree, tree.Nodes[1].Parent);
            Assert.Equal("1,2;3,4", Text(tree, "$a,$b;"));
        }

        [Fact]
        public void NestedGroupBecomesSubtreeAndWritesBack()
        {
            // @v{$x,} is a repeated group, so v becomes an array node whose children 0 to 2 each
            // hold x. The last item "3" has no trailing comma and is still read.
            Node tree = new StringParser("A:1,2,3", "$id:@v{$x,}").Parse();

            Assert.Equal("A", tree.GetNodeOrValue("id", false));
            Assert.True(((Node)tree.GetNodeOrValue("v", false)).IsArray);
            Assert.Equal("3", tree.GetNodeOrValue("v/2/x", false));
            Assert.Equal("A:1,2,3", Text(tree, "$id:@v{$x,}"));
        }

        [Fact]
        public void AddNodeWalksPathAndGetNodeOrValueTakesFirstMatch()
        {
            var root = new Node("r");
            // AddNode reuses the existing "rec" node on the path but always adds a new leaf, so
            // rec ends up with a, a and g.
            Node a1 = root.AddNode("rec/a", "1");
            root.AddNode("rec/a", "2");
            Node g = root.AddNode("rec/g", null);

            Assert.Single(root.Nodes);
            Assert.Equal(3, root.Nodes[0].Nodes.Count);
            // GetNodeOrValue returns the first match's value. It returns the node itself when
            // asked with true, or when the node's value is null as for g, and it returns null when
            // nothing matches.
            Assert.Equal("1", root.GetNodeOrValue("rec/a", false));
            Assert.Same(a1, root.GetNodeOrValue("rec/a", true));
            Assert.Same(g, root.GetNodeOrValue("rec/g", false));
            Assert.Null(root.GetNodeOrValue("rec/none", false));

            // Normalize returns a new tree, and the Parent links in that copy point into the copy
            // rather than into the original.
            Node copy = root.Normalize().Normalize();
            Assert.NotSame(root.Nodes[0], copy.Nodes[0]);
            Assert.Same(copy.Nodes[0], copy.Nodes[0].Nodes[1].Parent);
            Assert.Equal("2", copy.Nodes[0].Nodes[1].Value);
        }

        [Fact]
        public void TreeFilterKeepsNamedNodesInTemplateOrderInEveryRecord()
        {
            var tree = new Node("CONTAINER");
            tree.Nodes.Add(new StringParser("1,2,3", "$a,$b,$c").Parse());
            tree.Nodes.Add(new StringParser("4,5,6", "$a,$b,$c").Parse());
            IIdentifier template = new TemplateParser("$c$a").Parse();

            // Each record keeps only c and a, in the template's order rather than the input's. A
            // null template returns the very same tree.
            Node filtered = TreeFilter.Filter(tree.Normalize(), template);

            Assert.Equal(new[] { "c", "a" }, filtered.Nodes[1].Nodes.ConvertAll(n => n.Name));
            Assert.Equal("6", filtered.Nodes[1].Nodes[0].Value);
            Assert.Same(filtered.Nodes[1], filtered.Nodes[1].Nodes[0].Parent);
            Assert.Same(tree, TreeFilter.Filter(tree, null));
        }

        [Theory]
        [InlineData(@"-a$b@c}d\e{")]
        [InlineData("\r\n\t\f x")]
        public void EscapedTemplateTextParsesBackToTheSameTemplate(string text)
        {
            var group = new ArrayIdentifier("g");
            group.Children.Add(new FieldIdentifier("x"));
            group.Children.Add(new LiteralIdentifier(text));
            var root = new ArrayIdentifier("ROOT");
            root.Children.Add(new FieldIdentifier("a"));
            root.Children.Add(new LiteralIdentifier(text));
            root.Children.Add(group);
            var written = new StringBuilder();
            root.GenerateOutput(written);

            var parsed = (ArrayIdentifier)new TemplateParser(written.ToString()).Parse();
            var again = new StringBuilder();
            parsed.GenerateOutput(again);

            Assert.Equal(text, ((LiteralIdentifier)parsed.Children[1]).Value);
            Assert.Equal(text, ((LiteralIdentifier)((ArrayIdentifier)parsed.Children[2]).Children[1]).Value);
            Assert.Equal(written.ToString(), again.ToString());
        }

        [Fact]
        public void FailedGroupMatchLeavesRootAsResult()
        {
            // "@host" is not followed by a brace group, so the group match fails and the parser
            // returns ROOT with a single child.
            var parsed = (ArrayIdentifier)new TemplateParser("mail@host.com $x").Parse();

            Assert.Equal("ROOT", parsed.Name);
            Assert.Single(parsed.Children);
        }

        [Fact]
        public void TreeParserWritesBackslashesOfLiteralsOnce()
        {
            var tree = new Node("ROOT");
            tree.AddNode("a", "1");
            tree.AddNode("b", "2");

            // The template's escaped backslash before n comes out as one backslash followed by n
            // between the two values.
            Assert.Equal(@"1\n2", Text(tree, @"$a\\n$b"));
        }

        [Theory]
        [InlineData("1", "$a;$b", "1", "")]          // literal not found: the last field gets the empty rest
        [InlineData("1aaab2", @"$a\aab$b", "1a", "2")] // overlapping prefix of the literal "aab"
        public void StringParserFindsLiteralsAndTakesTheRest(string input, string template, string a, string b)
        {
            Node tree = new StringParser(input, template).Parse();

            Assert.Equal(a, tree.GetNodeOrValue("a", false));
            Assert.Equal(b, tree.GetNodeOrValue("b", false));
        }

        [Fact]
        public void CustomizerKeepsLiteralTextAfterUpdateAndUp()
        {
            using (var form = new TreeTemplateCustomizer(@"@g{$x:a\$b:$y;}"))
            {
                form.Show();
                var tree = (TreeView)Field(form, "treeView1");
                // Selects the second child of group g, which holds the escaped literal. After the
                // two handlers run, that literal must be written back with its escape intact and
                // $x must sit after $y.
                tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes[1];
                Call(form, "btnAddTextToField_Click");
                Call(form, "btnNodeUp_Click");

                Assert.Equal(@"@g{:a\$b:$y$x;}", ((TextBox)Field(form, "outputTextTemplate")).Text);
                form.Close();
            }
        }

        /// <summary>
        /// Reads a private instance field by name; a wrong name makes GetField return null and the
        /// call throw.
        /// </summary>
        static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// Invokes a private event handler with a null sender and empty event args, as a button
        /// click would.
        /// </summary>
        static void Call(object o, string name)
        {
            o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, new object[] { null, EventArgs.Empty });
        }
    }
}
