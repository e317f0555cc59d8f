using System;

namespace ZensaLix.Command.Data.LocalHost
{
    public static class LocalHostManager
    {
        /// <summary>
        /// Made once per run. It names this run's log file, so a user can find the log of a run.
        /// </summary>
        public static readonly string AppInstanceGuid = Guid.NewGuid().ToString();
    }
}
