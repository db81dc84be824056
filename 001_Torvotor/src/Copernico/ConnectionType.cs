namespace Torvotor.Copernico
{
    /// <summary>
    /// The channel a piece of data is sent through; stored as its number.
    /// </summary>
    public enum ConnectionType
    {
        MMS = 1
    }
}
