using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;
using AnySerialPort.ExpressionLibrary;
using AnySerialPort.Log;
using AnySerialPort.StateMachine.Commands;

namespace AnySerialPort.StateMachine
{
    /// <summary>
    /// Runs a driver's states on its own thread. The first state is where a run starts; each pass
    /// of the run loop executes the current state, so a jump takes effect on the next pass.
    /// </summary>
    [Serializable]
    public class StateMachine
    {
        /// <summary>
        /// How long Terminate waits for the run thread and Invoke waits for an invoked state.
        /// </summary>
        private static readonly TimeSpan THREAD_JOIN_TIMEOUT = TimeSpan.FromSeconds(3d);
        private static readonly TimeSpan INVOKE_TIMEOUT = TimeSpan.FromSeconds(5d);

        private List<State> states;

        [NonSerialized]
        private Driver driver;
        [NonSerialized]
        private State currentState;
        [NonSerialized]
        private ScopedContext context;
        [NonSerialized]
        private ReturnTableStack returnTable;
        [NonSerialized]
        private RecvCommandArgs args;
        [NonSerialized]
        private Thread thread;
        [NonSerialized]
        private List<ICommand> invocationList;

        /// <summary>
        /// Commands being executed, innermost on top; comments and code blocks are not pushed.
        /// </summary>
        [NonSerialized]
        public Stack<ICommand> cmdStack;

        /// <summary>
        /// Cleared by Terminate; commands stop running once it is false.
        /// </summary>
        [NonSerialized]
        public volatile bool isRunning;

        public StateMachine(Driver driver)
        {
            this.driver = driver;
            states = new List<State>();
            Init();
        }

        private void Init()
        {
            context = new ScopedContext();
            returnTable = new ReturnTableStack();
            args = new RecvCommandArgs();
            cmdStack = new Stack<ICommand>();
            invocationList = new List<ICommand>();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext sc)
        {
            Init();
        }

        public Driver Driver
        {
            get { return driver; }
            internal set { driver = value; }
        }

        public List<State> States
        {
            get { return states; }
        }

        /// <summary>
        /// Returns null when no state has the name.
        /// </summary>
        public State FindState(string name)
        {
            return states.Find(s => s.Name == name);
        }

        public State CurrentState
        {
            get { return currentState; }
        }

        /// <summary>
        /// Only sets the current state; the run loop executes it on its next pass.
        /// </summary>
        public void ChangeState(State state)
        {
            currentState = state;
        }

        public IContext Context
        {
            get { return context; }
        }

        public void EnterScope()
        {
            context.EnterScope();
        }

        public void ExitScope()
        {
            context.ExitScope();
        }

        public ReturnTableStack ReturnTable
        {
            get { return returnTable; }
        }

        /// <summary>
        /// Raised on the machine's thread with each command about to run (states, code blocks and
        /// comments are not pushed); a debugger may hold the thread here.
        /// </summary>
        [field: NonSerialized]
        public event Action<ICommand> CommandPushed;

        public void PushCommand(ICommand command)
        {
            cmdStack.Push(command);
            if (CommandPushed != null)
                CommandPushed(command);
        }

        public void PopCommand()
        {
            cmdStack.Pop();
        }

        /// <summary>
        /// Commands queued from other threads; CommandBase runs them after the command in
        /// progress.
        /// </summary>
        public List<ICommand> InvocationList
        {
            get { return invocationList; }
        }

        public RecvCommandArgs Args
        {
            get { return args; }
        }

        /// <summary>
        /// Receives through the driver with the timeout in Args and binds the received text (null
        /// when nothing came) to $DATA_PACKET.
        /// </summary>
        public void Recv()
        {
            driver.Recv(args);
            context.Bind("$DATA_PACKET", args.Buffer, "our");
        }

        public void Send(string data)
        {
            driver.Send(data);
        }

        public void Send(Message msg, bool urgent)
        {
            driver.Send(msg, urgent);
        }

        public Message GetWaitingMessage()
        {
            return driver.GetWaitingMessage();
        }

        /// <summary>
        /// Queues the state to run on the machine's thread after the command in progress, and
        /// waits until it has run or the time limit has passed.
        /// </summary>
        public void Invoke(State state)
        {
            Invocation invocation = new Invocation(state);
            lock (invocationList)
                invocationList.Add(invocation);

            if (!invocation.Done.WaitOne(INVOKE_TIMEOUT))
            {
                lock (invocationList)
                    invocationList.Remove(invocation);
            }
        }

        /// <summary>
        /// Starts the run thread and returns at once.
        /// </summary>
        public void Run()
        {
            cmdStack.Clear();
            invocationList.Clear();
            returnTable.Clear();
            context = new ScopedContext();

            // Set here rather than on the thread, so a Terminate right after Run is not undone.
            isRunning = true;
            thread = new Thread(ThreadProc);
            thread.IsBackground = true;
            thread.Start();
        }

        private void ThreadProc()
        {
            try
            {
                currentState = states[0];
                while (isRunning)
                {
                    returnTable.Clear();
                    context.Bind("$WAITING_MESSAGE_COUNT", driver.WaitingMessageCount, "our");
                    currentState.Execute(this, this);
                }
            }
            catch (Exception ex)
            {
                driver.Logger.Write(string.Format("State {0}, command {1}: {2}", currentState,
                    cmdStack.Count > 0 ? cmdStack.Peek() : null, ex.Message), LogLevel.Error);
                isRunning = false;
            }
        }

        public void Terminate()
        {
            isRunning = false;
            if (thread != null)
                thread.Join(THREAD_JOIN_TIMEOUT);
        }

        /// <summary>
        /// Writes each state followed by a line break.
        /// </summary>
        public void GenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            foreach (State state in states)
            {
                state.GenerateCode(writer, callback);
                writer.WriteLine("");
            }
        }

        /// <summary>
        /// Runs an invoked state and signals when it is done.
        /// </summary>
        private sealed class Invocation : ICommand
        {
            private State state;
            public readonly ManualResetEvent Done = new ManualResetEvent(false);

            public Invocation(State state)
            {
                this.state = state;
            }

            public void Execute(object sender, StateMachine sm)
            {
                try
                {
                    state.Execute(sender, sm);
                }
                finally
                {
                    Done.Set();
                }
            }

            public void GenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
            {
                state.GenerateCode(writer, callback);
            }
        }
    }
}
