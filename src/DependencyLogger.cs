/*
 * Adapts the MNEReader ILogger interface to the app's Log, mapping integer levels to Debug,
 * Warning and Error; with a null Log every call is dropped.
 */
using System;

using ZensaLix.Command;

namespace CommandPlayer
{
	public class DependencyLogger : Command.MNEReader.Services.ILogger
	{
		private ZensaLix.Command.Log _logger;

		public DependencyLogger(ZensaLix.Command.Log log)
		{
			this._logger = log;
		}

		#region ILogger Members

		void Command.MNEReader.Services.ILogger.Log(int level, string message)
		{
			if (_logger == null)
			{
				return;
			}

			// 0 maps to Debug, 1 to Warning, and 2 or any other value, including negatives, to
			// Error.
			switch (level)
			{
				case 0:
					this._logger.Debug(message);
					break;
				case 1:
					this._logger.Warning(message);
					break;
				case 2:
				default:
					this._logger.Error(message);
					break;
			}
		}

		void Command.MNEReader.Services.ILogger.LogException(Exception ex, string message)
		{
			if (_logger == null)
			{
				return;
			}

			this._logger.Error(ex, message);
		}

		#endregion
	}
}
