/*
 * A message with a string id and optional descriptions that collects frames as they are added. The
 * frame list is locked both when appended to and when copied out, so one thread can add frames
 * while another reads. Frames returns a snapshot array in insertion order. The owning driver can
 * only be set from inside the assembly.
 */
using System.Collections.Generic;

namespace AnySerialPort
{
    public class Message
    {
        private Driver owner;
        private string id;
        private string[] optional;
        private List<string> frames;

        public Message(string id, params string[] optional)
        {
            this.id = id;
            this.optional = optional;

            frames = new List<string>();
        }

        /// <summary>
        /// Add the framed message to its message list
        /// </summary>
        /// <param name="frame"> frame message </param>
        public void AddFrame(string frame)
        {
            // Locking on the list itself pairs with the lock taken in Frames.
            lock (frames) frames.Add(frame);
        }

        /// <summary>
        /// Driver that owns this message
        /// </summary>
        public Driver Driver { get { return owner; } internal set { owner = value; } }

        /// <summary>
        /// Message identifier
        /// </summary> 
	    public string ID { get { return id; } }
        /// <summary>
        /// Optional descriptions of the message
        /// </summary>
        public string[] Optional { get { return optional; } }
        /// <summary>
        /// Frames added to this message
        /// </summary>
        public string[] Frames { get { lock (frames) { return frames.ToArray(); } } }

        /// <summary>
        /// Returns the id, so lists and debug output show the message by its identifier.
        /// </summary>
        public override string ToString()
        {
            return id;
        }
    }
}
