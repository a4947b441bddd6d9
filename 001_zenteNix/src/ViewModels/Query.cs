namespace zenteNix.ViewModels
{
    /// <summary>
    /// SQL text with its positional parameters.
    /// </summary>
    public class Query
    {
        public string CommandText { get; set; }

        public object[] Parameters { get; set; }
    }
}
