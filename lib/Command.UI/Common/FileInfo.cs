namespace Command.UI.Common
{
    /// <summary>
    /// The case, user and server that an evidence file names.
    /// </summary>
    public class FileInfo
    {
        public string CaseName { get; set; }
        public string ServerName { get; set; }
        public string FileUserName { get; set; }
    }
}
