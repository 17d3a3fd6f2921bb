/*
 * Read-only record of one transfer on a port: the decoded text, whether it was sent or received,
 * byte counts and the local time the args were built. CommPort fills ReceivedBytes for reads and
 * SentBytes for writes, and passes 0 for the other count.
 */
using System;

namespace AnySerialPort
{
    public class SerialDataEventArgs : EventArgs
    {
        string data;
        uint receivedBytes;
        uint sentBytes;
        DataEventType eventType;
        DateTime dateTime;

        public SerialDataEventArgs(string data, DataEventType eventType, uint receivedBytes, uint sentBytes)
        {
            this.data = data;
            this.eventType = eventType;
            this.receivedBytes = receivedBytes;
            this.sentBytes = sentBytes;
            // Taken when the args are constructed, which is right after the write or read they
            // describe, in local time.
            this.dateTime = DateTime.Now;
        }

        public string Data { get { return data; } }
        public DataEventType EventType { get { return eventType; } }
        public uint ReceivedBytes { get { return receivedBytes; } }
        public uint SentBytes { get { return sentBytes; } }
        public DateTime DateTime { get { return dateTime; } }

    }

}
