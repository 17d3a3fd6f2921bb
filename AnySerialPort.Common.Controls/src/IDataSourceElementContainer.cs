namespace AnySerialPort.Common.Controls
{
    /// <summary>
    /// Marks a tree node that stands for a table or a column of the data source, as opposed to the
    /// root Tables node. Such nodes can be renamed.
    /// </summary>
    public interface IDataSourceElementContainer
    {
    }
}
