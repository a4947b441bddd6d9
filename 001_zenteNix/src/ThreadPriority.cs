namespace zenteNix
{
    /// <summary>
    /// Priority of the thread a PortableScheduler runs its tasks on.
    /// </summary>
    public enum ThreadPriority
    {
        Lowest,
        BelowNormal,
        Normal,
        AboveNormal,
        Highest
    }
}
