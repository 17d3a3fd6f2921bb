/*
 * Tells whether a data event concerns received data or sent data.
 */
namespace AnySerialPort
{
    public enum DataEventType
    {
        Received,
        Sent
    }
}
