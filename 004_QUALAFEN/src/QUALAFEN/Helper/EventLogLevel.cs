namespace QUALAFEN.Helper
{
    /// <summary>
    /// Level of a LogFile.wrLog entry; each level is written as the matching EventLogEntryType.
    /// </summary>
    public enum EventLogLevel
    {
        Info,
        Warning,
        Error
    }
}
