/*
 * Splits input text into a Node tree that follows an identifier template, either parsed from a
 * template string or given directly. The template root must be an ArrayIdentifier, and its
 * children are applied over and over to the input, giving one numbered child node per pass.
 * Literals must match in order, fields capture text up to the next literal or to the end, and
 * nested arrays recurse. The cursor pos and length srcLen come from CharParser and are shared by
 * the recursive calls. The public Parse resets pos, lifts a single pass out of node "0" and
 * normalizes the tree.
 */
using AnySerialPort.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AnySerialPort.Parsers
{
	public class StringParser : CharParser
	{
		private IIdentifier ident;
		
		public StringParser(string input, string template) : base(input)
		{
			TemplateParser parser = new TemplateParser(template);
			ident = parser.Parse();
		}
		
		public StringParser(string input, IIdentifier template) : base(input)
		{
			ident = template;
		}
		
		/// <summary>
		/// sender is the enclosing array identifier, or null at the root; ident is cast to
		/// ArrayIdentifier, so any other identifier throws. The loop ends when input runs out, a
		/// literal fails to match, or a nested field is cut at one of its parent's literals.
		/// </summary>
		private Node Parse(IIdentifier sender, IIdentifier ident)
		{
			ArrayIdentifier arrIdent = (ArrayIdentifier)ident;
			
			Node root = new Node(arrIdent.Name);
			
			while (pos < srcLen)
			{
				// Passes are named by their ordinal: "0", "1", and so on.
				Node node = new Node(root.Nodes.Count.ToString());
				root.Nodes.Add(node);
				
				bool cutAtParentLiteral = false;
				
				for (int i = 0; i < arrIdent.Children.Count; i++)
				{
					int start = pos;
					IIdentifier idChild = arrIdent.Children[i];
					
					if (idChild is LiteralIdentifier)
					{
						LiteralIdentifier lit = (LiteralIdentifier)idChild;
						
						// A failed literal returns what has been collected so far, including the
						// partly filled current node.
						if (!Literal(lit.Value))
							return root;
					}
					
					else if (idChild is FieldIdentifier)
					{
						FieldIdentifier fld = (FieldIdentifier)idChild;
						
						string val = "";
						// A field followed by a literal ends at it; this advances i past the literal,
						// so the next iteration does not match that literal a second time.
						if (arrIdent.Children.ElementAtOrDefault(i + 1) is LiteralIdentifier) {
							LiteralIdentifier litNext = (LiteralIdentifier)arrIdent.Children[i = i + 1];
							
							if (!Literal(litNext.Value))
								return root;
							
							// The length is the span from start to pos, minus the literal's
							// length, or minus only the overshoot when pos is past srcLen.
							// Example: start 2, pos 4 and literal ";" give Substring(2, 1).
							val = src.Substring(start, pos - start - (pos > srcLen ? pos - srcLen : litNext.Value.Length));
							
							// This removes the literal if it still ends the captured text, as when
							// only the overshoot was subtracted.
							if (val.EndsWith(litNext.Value))
								val = val.Remove(val.Length - litNext.Value.Length);
						}
						
						else {
							// A field with no literal after it (the last one of the template, or one
							// followed by a field or group) takes the rest of the input; after a
							// literal that was not found, pos is past the end and the rest is empty.
							val = src.Substring(Math.Min(start, srcLen));
							pos += val.Length;
						}
						
						// Inside a nested array, the value is also cut at the literal just before
						// or just after this array in the parent's children. This way a repeated
						// group stops where the parent's delimiter begins.
						if (sender != null)
						{
							IIdentifier prev = (sender as ArrayIdentifier).Children
								.Where(item => (sender as ArrayIdentifier).Children.IndexOf(item) == (sender as ArrayIdentifier).Children.IndexOf(ident) - 1)
								.ElementAtOrDefault(0);
							
							IIdentifier next = (sender as ArrayIdentifier).Children
								.Where(item => (sender as ArrayIdentifier).Children.IndexOf(item) == (sender as ArrayIdentifier).Children.IndexOf(ident) + 1)
								.ElementAtOrDefault(0);
							
							int prevLiteralIndex = -1;
							int nextLiteralIndex = -1;
							
							if (prev != null && prev is LiteralIdentifier)
							{
								prevLiteralIndex = val.IndexOf((prev as LiteralIdentifier).Value);
							}
							
							if (next != null && next is LiteralIdentifier)
							{
								nextLiteralIndex = val.IndexOf((next as LiteralIdentifier).Value);
							}
							
							// When both literals occur, Min picks the earlier one. When only one
							// occurs, Min is -1 and Max takes the one found. Example: prev 5 and
							// next -1 give Min -1, then Max 5.
							int cutIndex = Math.Min(prevLiteralIndex, nextLiteralIndex);
							if (cutIndex < 0 && (prevLiteralIndex > -1 || nextLiteralIndex > -1))
								cutIndex = Math.Max(prevLiteralIndex, nextLiteralIndex);
							
							if (cutIndex > -1)
							{
								val = val.Substring(0, cutIndex);
								// pos moves back to the cut so the parent matches its own literal
								// from there, and this nested parse ends.
								pos = start + cutIndex;
								cutAtParentLiteral = true;
							}
						}
						
						node.Nodes.Add(new Node(fld.Name, val));
						
						if (cutAtParentLiteral)
							return root;
					} // ArrayIdentifier
					
					else if (idChild is ArrayIdentifier) {
						// The nested call advances the same pos and returns its passes under the
						// array's name.
						Node currIdNode = Parse(ident, idChild);
						
						if (currIdNode.Nodes.Count > 0)
						{
							// A trailing pass that captured no values is dropped.
							if (currIdNode.Nodes.Last().Nodes.Count == 0)
								currIdNode.Nodes.Remove(currIdNode.Nodes.Last());
						}
						
						node.Nodes.Add(currIdNode);
					}
				}
			}
			
			return root;
		}
		
		public Node Parse()
		{
			pos = 0;
			Node rootNode = Parse(null, ident);
			
			// When the whole input formed one pass, its children sit directly under the root
			// instead of under node "0".
			if (rootNode.Nodes.Count == 1 && rootNode.Nodes[0].Name == "0") {
				NodeCollection nodes = rootNode.Nodes[0].Nodes;
				rootNode.Nodes.RemoveAt(0);
				rootNode.Nodes.AddRange(nodes);
			}
			
			return rootNode.Normalize();
		}
	}
}
