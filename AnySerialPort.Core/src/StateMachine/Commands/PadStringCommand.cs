/*
 * Pads a string expression to a given width on one side and returns it to an enclosing
 * AssignVariableCommand. It writes itself back as pad(...). The direction name is parsed into
 * TextDirection at construction. The padding character is the one at code point 32 unless the
 * four-argument constructor supplies another.
 */
using System;
using System.Windows.Forms.Design;
using System.Security.Permissions;
using AnySerialPort.Extensions;
using AnySerialPort;

namespace AnySerialPort.StateMachine.Commands
{
    [Serializable()]
    /// <summary>
    /// Represents the fill in string command of the next state machine application
    /// </summary>
    public sealed class PadStringCommand : CommandBase
    {
        private TypedExpression source;
        private TextDirection dir;
        private int totalWidth;
        private char paddingChar;
        /// <summary>
        /// True only when a padding character was passed in, so generated code includes the
        /// character only then.
        /// </summary>
        private bool isSetPaddingChar;

        /// <summary>
        /// Constructing string command
        /// </summary>
        /// <param name="dir"> Filled directional </param>
        /// <param name="source"> Source string </param>
        /// <param name="totalWidth"> Full width </param>
        public PadStringCommand(string dir, string source, int totalWidth)
        {
            this.source = new TypedExpression(source);
            // Enum.Parse matches case-sensitively here and throws ArgumentException for a name
            // that is not a TextDirection member.
            this.dir = (TextDirection)Enum.Parse(typeof(TextDirection), dir);
            this.totalWidth = totalWidth;
            this.paddingChar = char.ConvertFromUtf32(32)[0];
        }

        /// <summary>
        /// Constructing string command
        /// </summary>
        /// <param name="dir"> Filled directional </param>
        /// <param name="source"> Source string </param>
        /// <param name="totalWidth"> Full width </param>
        /// <param name="paddingChar"> Fill character </param>
        public PadStringCommand(string dir, string source, int totalWidth, char paddingChar)
            : this(dir, source, totalWidth)
        {
            this.paddingChar = paddingChar;
            this.isSetPaddingChar = true;
        }

        protected override void InnerExecute(object sender, StateMachine sm)
        {
            //The expression for the command
            string _source = source.GetValue<string>(sm.Context);

            // Left keeps the text on the left and pads on the right through PadRight; any other
            // direction pads on the left. Example: "ab" at width 5 with '*' gives "ab***" for Left
            // and "***ab" otherwise. A width at or below the text length returns the text
            // unchanged.
            string str = "";

            //Left and right fill
            if (dir == TextDirection.Left)
                str = _source.PadRight(totalWidth, paddingChar);
            else
                str = _source.PadLeft(totalWidth, paddingChar);
            
            //command expression state machine
            if (sender is AssignVariableCommand)
                sm.ReturnTable.Push(new ReturnTableItem(this, str));
        }

        /// <summary>
        /// With a padding character the output is, for example, pad(Left, s, 5, "*"), the character
        /// in quotes; otherwise the three-argument form is written.
        /// </summary>
        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            //Generating the pad command code
            if (isSetPaddingChar)
                writer.Write(string.Format("pad({0}, {1}, {2}, \"{3}\")", dir.ToString(), source, totalWidth, paddingChar));
            else
                writer.Write(string.Format("pad({0}, {1}, {2})", dir.ToString(), source, totalWidth));
        }
    }
}
