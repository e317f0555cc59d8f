using System;

namespace Command.MNEReader.Services
{
    /// <summary>
    /// What the reader logs through: level 0 is debug, 1 warning and 2 error.
    /// </summary>
    public interface ILogger
    {
        void Log(int level, string message);

        void LogException(Exception ex, string message);
    }
}
