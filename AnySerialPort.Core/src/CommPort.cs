using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;

namespace AnySerialPort
{
    /// <summary>
    /// This class inherited SerialPort class provides more
    /// features to simply our codes when using the 
    /// SerialPort class
    /// </summary>
    public sealed class CommPort : SerialPort
    {
        /// <summary>
        /// Each queued array is written in one Write call and reported as one Sent event; items
        /// leave in the order Send added them.
        /// </summary>
        private Queue<byte[]> sendQueue = new Queue<byte[]>();
        /// <summary>
        /// Each entry holds the text of one read pass, so one reply can arrive split across several
        /// entries. Recv takes them while the receive thread adds more.
        /// </summary>
        private ConcurrentQueue<string> recvQueue = new ConcurrentQueue<string>();

        private Thread sendThread;
        private Thread recvThread;

        /// <summary>
        /// Poll interval shared by both worker threads and by Recv; it sets the delay of every
        /// send, read and timeout check.
        /// </summary>
        private readonly TimeSpan THREAD_WAIT_TIME = TimeSpan.FromMilliseconds(100d);

        /// <summary>
        /// Default constructor of CommPort
        /// </summary>
        public CommPort()
            : base()
        {
        }

        /// <summary>
        /// Constructor with parameters to creates a CommPort instance
        /// </summary>
        /// <param name="portName">COM port name</param>
        /// <param name="baudRate">baud rate</param>
        /// <param name="parity">parity check</param>
        /// <param name="dataBits">data bits</param>
        /// <param name="stopBits">stop bits</param>
        public CommPort(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
            : base(portName, baudRate, parity, dataBits, stopBits)
        {
        }

        /// <summary>
        /// Handle EventHandler<SerialDataEventArgs>
        /// </summary>
        private EventHandler<SerialDataEventArgs> dataHandled;

        /// <summary>
        /// Raised when data has been sent to or received from the port
        /// </summary>
        public event EventHandler<SerialDataEventArgs> DataHandled
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                dataHandled += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                dataHandled -= value;
            }
        }

        private void OnDataHandled(SerialDataEventArgs e)
        {
            EventHandler<SerialDataEventArgs> handler = dataHandled;

            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Hides SerialPort.Open so the workers start together with the port. Each opening makes
        /// new workers, as a Thread can be started only once.
        /// </summary>
        public new void Open()
        {
            if (!IsOpen)
            {
                // The workers of an earlier opening end once they see the port closed.
                if (recvThread != null)
                {
                    recvThread.Join();
                    sendThread.Join();
                }
                base.Open(); // serialport open
                sendThread = new Thread(ThreadSendProc);
                sendThread.IsBackground = true; // Application exits even if this thread is running
                recvThread = new Thread(ThreadRecvProc);
                recvThread.IsBackground = true;
                // The workers loop only while IsOpen is true, so the port must be open before they
                // start or they exit at once.
                recvThread.Start();
                sendThread.Start();
            }
            
        }

        /// <summary>
        /// Writes data to communication port
        /// </summary>
        /// <param name="buffer"></param>
        public void Send(byte[] buffer)
        {
            // Data given while the port is closed is dropped, not kept for later.
            if (!IsOpen) return;
            lock (sendQueue)
            {
                sendQueue.Enqueue(buffer);
                // Wakes the sender from its timed wait so the data is written without waiting out
                // the rest of the 100 ms.
                Monitor.Pulse(sendQueue);
            }
        }

        /// <summary>
        /// Writes data to communication port
        /// </summary>
        /// <param name="data">data string to write</param>
        public void Send(string data)
        {
            // The port's Encoding turns text into bytes, and the Sent event turns them back with
            // the same Encoding.
            byte[] buffer = Encoding.GetBytes(data);
            Send(buffer);
        }

        /// <summary>
        /// Runs on the send thread until the port closes, writing at most one queued buffer per
        /// pass.
        /// </summary>
        private void ThreadSendProc()
        {
            // The lock is released only inside Monitor.Wait, which is where Send can get in to
            // enqueue.
            lock (sendQueue)
            {
                while (IsOpen)
                {
                    // Check if the queue is empty
                    while (sendQueue.Count == 0 && IsOpen)
                        Monitor.Wait(sendQueue, THREAD_WAIT_TIME); // if not pulsed, waits for 100(ms), so it checks condition every 100ms

                    if (IsOpen && sendQueue.Count > 0)
                    {
                        byte[] buffer = sendQueue.Dequeue(); // dequeue and use the first item
                        // Write blocks until the driver takes the bytes; the Sent event is raised
                        // only after it returns.
                        Write(buffer, 0, buffer.Length); // core: write the serial IO data

                        string data = Encoding.GetString(buffer);
                        OnDataHandled(new SerialDataEventArgs(data, DataEventType.Sent, 0, (uint)buffer.Length));
                    }

                    Monitor.Pulse(sendQueue); // Sends a signal to a waiting object
                    // Sleeps while still holding the lock, so Send blocks for up to 100 ms and
                    // each buffer is followed by at least that much delay.
                    Thread.Sleep(THREAD_WAIT_TIME);
                }
            }
        }

        /// <summary>
        /// Reads data from communication port.
        /// </summary>
        public void Recv(RecvCommandArgs e)
        {
            if (!IsOpen) return;

            // Cleared first so a caller never sees a reply or timeout left from an earlier call.
            e.Buffer = null;
            e.Expired = false;

            // Use System.Diagnostic.Stopwatch class for real time stopwatch
            Stopwatch sw = Stopwatch.StartNew(); // initialized new one, and start measuring elapsed time.

            // The timeout is checked only every 100 ms, so Expired becomes true up to one interval
            // after e.Timeout, and data that arrives in that last pass is still taken.
            while (recvQueue.Count == 0 && !e.Expired && IsOpen)
            {
                e.Expired = sw.Elapsed > e.Timeout;
                Thread.Sleep(THREAD_WAIT_TIME); //sleep by main thread
            }
            sw.Stop();

            Debug.WriteLine("Elapsed time (ms) = " + sw.ElapsedMilliseconds);

            // Buffer stays null when nothing arrived, both on timeout and when the port closed.
            string chunk;
            if (recvQueue.TryDequeue(out chunk)) e.Buffer = chunk;

        }

        /// <summary>
        /// Runs on the receive thread until the port closes, draining whatever bytes are buffered
        /// about every 100 ms.
        /// </summary>
        private void ThreadRecvProc()
        {
            lock (recvQueue)
            {
                while (IsOpen)
                {
                    // Runtime polling the available bytes data form serial port Read buffer
                    if (BytesToRead > 0)
                    {
                        // Sized from one BytesToRead reading; bytes that arrive after it are
                        // picked up on the next pass.
                        byte[] buffer = new byte[BytesToRead];
                        Read(buffer, 0, buffer.Length);

                        string data = Encoding.GetString(buffer);
                        // The event is raised on the receive thread before the chunk is queued, so
                        // handlers that touch controls must marshal to the UI thread.
                        OnDataHandled(new SerialDataEventArgs(data, DataEventType.Received, (uint)buffer.Length, 0));

                        recvQueue.Enqueue(data);
                    }

                    Monitor.Pulse(recvQueue);
                    Thread.Sleep(THREAD_WAIT_TIME);
                }
            }
        }

    }


    /// <summary>
    /// This class inherited the System.EventArgs class. It provides a
    /// conversation context for the CommPort object
    /// </summary>
    public class RecvCommandArgs : EventArgs
    {
        TimeSpan timeout;

        public RecvCommandArgs()
        {
        }

        /// <summary>
        /// Declaration of the data that string object to receive
        /// </summary>
        string buffer;
        public string Buffer
        {
            get { return buffer; }
            set { buffer = value; }
        }

        bool expired;
        public bool Expired
        {
            get { return expired; }
            set { expired = value; }
        }

        public TimeSpan Timeout
        {
            get
            {
                return timeout;
            }
            // The setter silently ignores TimeSpan.MinValue and MaxValue, keeping the earlier
            // timeout.
            set
            {
                if (TimeSpan.MinValue < value && value < TimeSpan.MaxValue)
                    timeout = value;
            }
        }
    }
}
