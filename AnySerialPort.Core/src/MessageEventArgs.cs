/*
 * Two event-argument types that each carry one Message, set in the constructor and exposed
 * read-only. MessageCancelEventArgs also inherits the Cancel flag of CancelEventArgs, so a handler
 * can ask the code that raised the event not to go on.
 */
using System;
using System.ComponentModel;

namespace AnySerialPort
{
    public class MessageEventArgs : EventArgs
    {
        private readonly Message msg;

        public MessageEventArgs(Message msg)
        {
            this.msg = msg;
        }

        public Message Message
        {
            get
            {
                return this.msg;
            }
        }
    }

    public class MessageCancelEventArgs : CancelEventArgs
    {
        private readonly Message msg;

        public MessageCancelEventArgs(Message msg)
        {
            this.msg = msg;
        }

        public Message Message
        {
            get
            {
                return this.msg;
            }
        }
    }
}
