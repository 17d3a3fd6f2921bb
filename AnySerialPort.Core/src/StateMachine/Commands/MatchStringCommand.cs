/*
 * Matches a regular expression against a string expression. On success it binds the whole match to
 * an optional target variable and each named group in the pattern to a context variable of the
 * same name. An enclosing IfCommand or WhileCommand receives true or false through the return
 * table. Under a WhileCommand the Match object is kept between runs, so each pass advances to the
 * next match; for any other sender it is reset after every run. Matching is always multiline and
 * ignores case unless requested.
 */
using System;
using System.Windows.Forms.Design;
using System.Text.RegularExpressions;
using System.Security.Permissions;
using AnySerialPort;

namespace AnySerialPort.StateMachine.Commands
{
    [Serializable()]
    /// <summary>
    /// Represents the match argument command of the next state machine application
    /// </summary>
    public sealed class MatchStringCommand : CommandBase
    {
        private TypedExpression source;
        private TypedExpression pattern;
        private string target;
        /// <summary>
        /// False by default, so patterns ignore case unless a constructor sets the flag.
        /// </summary>
        private bool isCaseSensitive = false;

        /// <summary>
        /// Excluded from serialization, so a reloaded command starts with no match in progress.
        /// </summary>
        [NonSerialized]
        private Match match; //The result of a match call , next time get the match from this result rather then  from return table
        
        /// <summary>
        /// Constructor a matching command declarer
        /// </summary>
        /// <param name="source"> Source string </param>
        /// <param name="pattern"> Regular expression for matching the source string </param>
        public MatchStringCommand(string source, string pattern)
        {
            this.source = new TypedExpression(source);
            this.pattern = new TypedExpression(pattern);
        }

        /// <summary>
        /// Constructing a match command declarer
        /// </summary>
        /// <param name="source"> Source string </param>
        /// <param name="pattern"> Regular expression for matching the source string </param>
        /// <param name="target"> Save the target for subsequent use </param>
        public MatchStringCommand(string source, string pattern, string target)
            : this(source, pattern)
        {
            this.target = target;
        }

        /// <summary>
        /// Constructing a match command declarer
        /// </summary>
        /// <param name="source"> Source string </param>
        /// <param name="pattern"> Regular expression for matching the source string </param>
        /// <param name="isCaseSensitive"> Case sensitive </param>
        public MatchStringCommand(string source, string pattern, bool isCaseSensitive)
            : this(source, pattern)
        {
            this.isCaseSensitive = isCaseSensitive;
        }

        /// <summary>
        /// Constructing a match command declarer
        /// </summary>
        /// <param name="source"> Source string </param>
        /// <param name="pattern"> Regular expression for matching the source string </param>
        /// <param name="isCaseSensitive"> Case sensitive </param>
        /// <param name="target"> Save the target for subsequent use </param>
        public MatchStringCommand(string source, string pattern, bool isCaseSensitive, string target)
            : this(source, pattern, isCaseSensitive)
        {
            this.target = target;
        }

        protected override void InnerExecute(object sender, StateMachine sm)
        {
            //Copy string from input
            string _source = source.GetValue<string>(sm.Context);
            //Copy string from pattern
            string _pattern = pattern.GetValue<string>(sm.Context);

            // A new match is made only when none is pending. While a WhileCommand is walking the
            // matches, later runs reuse the pending match, and the newly read source is not
            // matched again.
            if (match == null)
            {
                if (isCaseSensitive)
                    match = Regex.Match(_source, _pattern, RegexOptions.Multiline);
                else // by default case in-sensitive
                    match = Regex.Match(_source, _pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            }
            
            if (match.Success)
            {
                //Store the target
                if (target != null)
                    sm.Context.Bind(target, match.Value);
                //for named group checking
                string groupNamePattern = @"\(\?<(?<GROUP>[^>]+)>";
                //check the named groups and take them
                Match groupNameMatch = Regex.Match(_pattern, groupNamePattern);
                // Group names are read from the pattern text by finding each (?<name> opening, and
                // each is bound to that group's value in the current match. Example: pattern
                // (?<id>\d+) against "x42" binds id to "42".
                if (groupNameMatch.Success)
                {  //while we are finding the named groups inside the pattern
                    while (groupNameMatch.Success)
                    {
                        //create the variable name string
                        string variableName = groupNameMatch.Groups["GROUP"].Value;
                        //create the variable value string
                        string variableValue = match.Groups[variableName].Value;
                        //bind to the context
                        sm.Context.Bind(variableName, variableValue);
                        //we move to the next group inside the regular expression 
                        groupNameMatch = groupNameMatch.NextMatch();
                    }
                    
                }

                // Advances before the sender checks, so a WhileCommand's next run sees the
                // following match. Example: pattern \d on "a1b2" under a while yields true, true,
                // then false, and the false run resets the state.
                match = match.NextMatch();
       
                //because the parent is the if-command then we put in the return table a bool element for the if-command
                if (sender is IfCommand || sender is WhileCommand)
                    sm.ReturnTable.Push(new ReturnTableItem(this, true));
                // For any sender other than a WhileCommand the advanced match is discarded, so the
                // next run matches from the start.
                if(!(sender is WhileCommand))
                    //only a while-command walks on through the matches, anywhere else we have to rematch thus we set match equals to null
                    match = null;


            }
            else
            {
                // A failed match clears the state as well, so a later run starts over from the
                // beginning of the source.
                if (sender is IfCommand || sender is WhileCommand)
                    sm.ReturnTable.Push(new ReturnTableItem(this, false));
                match = null;
            }
        }

        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            //Matching command assembly
            if (target != null)
            {
                // The true flag is written only for case-sensitive matching, matching the
                // constructors' default of false. Example: source s, pattern p and target t,
                // case-sensitive, write match(s, p, true, t).
                if (isCaseSensitive)
                    writer.Write(string.Format("match({0}, {1}, true, {2})", source, pattern, target));
                else
                    writer.Write(string.Format("match({0}, {1}, {2})", source, pattern, target));
            }
            else
            {
                if (isCaseSensitive)
                    writer.Write(string.Format("match({0}, {1}, true)", source, pattern));
                else
                    writer.Write(string.Format("match({0}, {1})", source, pattern));
            }
        }
    }
}
