namespace Command.MNEReader.Services
{
    public static class LogService
    {
        /// <summary>
        /// Set by the program that hosts the reader. While it is null the reader logs nothing.
        /// </summary>
        public static ILogger Logger { get; set; }
    }
}
