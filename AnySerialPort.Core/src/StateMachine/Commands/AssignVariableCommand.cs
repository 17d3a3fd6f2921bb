using System;
#if DEBUG
using System.Diagnostics;
#endif

namespace AnySerialPort.StateMachine.Commands
{
    [Serializable]
    public sealed class AssignVariableCommand : CommandBase
    {
        string left;
        object right;
        AssignOperatorType op;
        string scope;
        string[] readonlyVars = new string[] {"$WAITING_MESSAGE_COUNT", "$DATA_PACKET"};
        
        /// <summary>
        /// Assignment with command execution as right param
        /// </summary>
        /// <example>$var1 = call $SubState1(2)"</example>
        public AssignVariableCommand(string left, AssignOperatorType op, ICommand right)
        {
            for (int i = 0; i < readonlyVars.Length; ++i)
            {
                if (left == readonlyVars[i])
                    throw new Exception(left + " is a readonly variable.");
            }
                        
            this.left = left;
            this.right = right;
            this.op = op;
            this.scope = "my";
        }

        /// <param name="scope">Variable scope: one of 'my', 'our', 'local'</param>
        public AssignVariableCommand(string scope, string left, AssignOperatorType op, ICommand right)
            :this(left, op, right)
        {
            if (scope != "our" && scope != "my" && scope != "local")
                throw new ArgumentOutOfRangeException("scope", 
                                "scope must be one of 'our', 'my' or 'local'");

            if (op != AssignOperatorType.Assign)
                throw new Exception("scope must be defined with only variable assignment");

            this.scope = scope;
        }

        /// <summary>
        /// Assignment with expression or constants as right param
        /// </summary>
        /// <example>$var1 = 1 + 3</example>
        public AssignVariableCommand(string left, AssignOperatorType op, object right)
        {
            for (int i = 0; i < readonlyVars.Length; ++i)
            {
                if (left == readonlyVars[i])
                    throw new Exception(left + " is a readonly variable.");
            }

            this.left = left;
            this.right = right;
            this.op = op;
            this.scope = "my";
        }

        /// <param name="scope">Variable scope: one of 'my', 'our', 'local' (by default 'my')</param>
        public AssignVariableCommand(string scope, string left, AssignOperatorType op, object right)
            : this(left, op, right)
        {
            if (scope != "our" && scope != "my" && scope != "local")
                throw new ArgumentOutOfRangeException("scope", 
                                    "scope must be one of 'our', 'my' or 'local'");

            if (op != AssignOperatorType.Assign)
                throw new Exception("scope must be defined with only variable assignment");

            this.scope = scope;
        }

        protected override void InnerExecute(object sender, StateMachine sm)
        {
            object assigned_val = right;

            if(right is ICommand)
            {
                (right as ICommand).Execute(this, sm);

                if(right is CallStateCommand)
                    System.Diagnostics.Debug.Assert(sm.ReturnTable.Count > 0 && !(sm.ReturnTable.Peek().Sender == (object)typeof(State)), 
                                                    "State did not return any value");
                else
                    System.Diagnostics.Debug.Assert(sm.ReturnTable.Count > 0 && sm.ReturnTable.Peek().Sender == right, 
                                                    "Last command did not return any value");

                ReturnTableItem item = sm.ReturnTable.Pop();
                if (item == null) return;
                assigned_val = item.Value;
            }
            else
            {
                TypedExpression te = new TypedExpression(right);
                assigned_val = te.GetValue<object>(sm.Context);
                // variable does not exist in the context, assignment uses RValue
                if(assigned_val == null)
                    assigned_val = right;
            }

            object res;
            if(op == AssignOperatorType.Assign)
            {
                res = (assigned_val != null) ? assigned_val : right;
            }
            else
            {
                if (op == AssignOperatorType.Add && assigned_val is string)
                    res = Convert.ChangeType(sm.Context.Lookup(left), typeof(string));
                else
                {
                    assigned_val = Convert.ChangeType(assigned_val, typeof(double));
                    res = Convert.ChangeType(sm.Context.Lookup(left), typeof(double));
                }

                switch (op)
                {
                    case AssignOperatorType.Add:
                        if(assigned_val is string)
                            res = (string)res + (string)assigned_val;
                        else
                            res = (double)res + (double)assigned_val;                            
                        break;
                    case AssignOperatorType.Sub:
                        res = (double)res - (double)assigned_val;                        
                        break;
                    case AssignOperatorType.Mul:
                        res = (double)res * (double)assigned_val;
                        break;
                    case AssignOperatorType.Div:
                        res = (double)res / (double)assigned_val;
                        break;
                    case AssignOperatorType.Mod:
                        res = (double)res % (double)assigned_val;
                        break;
                }
            }

            if (sm.Context is ScopedContext)
                (sm.Context as ScopedContext).Bind(this.left, res, scope);
            else
                sm.Context.Bind(this.left, res);
        }

        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            if (this.scope != "my")
                writer.Write(this.scope + " ");

            if (right is ICommand)
            {
                writer.Write(string.Format("{0} {1} ", left, OutputOperator));
                (right as ICommand).GenerateCode(writer, callback);
            }
            else
            {
                writer.Write(string.Format("{0} {1} {2}", left, OutputOperator, TryQuote(right)));
            }
        }

        private string OutputOperator
        {
            get
            {
                switch (op)
                {
                    case AssignOperatorType.Add:
                        return "+=";
                    case AssignOperatorType.Sub:
                        return "-=";
                    case AssignOperatorType.Mul:
                        return "*=";
                    case AssignOperatorType.Div:
                        return "/=";
                    case AssignOperatorType.Mod:
                        return "%=";
                    case AssignOperatorType.Assign:
                        return "=";
                }
                                
                return null;
            }
        }        
    }
}
