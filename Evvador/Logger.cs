/*
 * Chained logging: Logger writes each message through its subclass's DoLog and then forwards it to
 * an inner ILogger. That inner logger defaults to NullLogger.Instance, so the chain always has an
 * end. ConsoleLogger prints to the console, DebugLogger discards its own output, and FileLogger
 * appends time-stamped lines to a file.
 */
using System;
using System.IO;
using Evvador.Interfaces;
using Evvador.Nullables;

namespace Evvador
{
	public abstract class Logger : ILogger
	{
		ILogger m_innerLogger = NullLogger.Instance;

		abstract protected void DoLog(string message);

		protected Logger() { }
		protected Logger(ILogger innerLogger)
		{
			m_innerLogger = innerLogger;
		}

		#region ILogger Members

		public void LogFormat(string format, params object[] args)
		{
			// Formatting happens once here, so DoLog and the inner logger receive the same
			// finished string.
			Log(string.Format(format, args));
		}

		public void LogFormat(IFormatProvider provider, string format, params object[] args)
		{
			Log(string.Format(provider, format, args));
		}

		public void Log(string message)
		{
			DoLog(message);
			m_innerLogger.Log(message);
		}

		public void Log(Exception ex)
		{
			// DoLog gets the exception flattened to its message and stack trace, but the inner
			// logger receives the original exception object.
			DoLog(string.Format("{0} - {1}", ex.Message, ex.StackTrace));
			m_innerLogger.Log(ex);
		}

		#endregion
	}

	public class ConsoleLogger : Logger
	{
		public ConsoleLogger(ILogger innerLogger)
			: base(innerLogger)
		{
		}

		public ConsoleLogger() { }

		protected override void DoLog(string message)
		{
			Console.WriteLine(message);
		}
	}

	public class DebugLogger : Logger
	{
		protected override void DoLog(string message)
		{
		}
	}

	public class FileLogger : Logger
	{
		string m_fileName = string.Empty;

		/// <summary>
		/// This overload writes no creation header; only the single-argument constructor does.
		/// </summary>
		public FileLogger(string fileName, ILogger innerLogger)
			: base(innerLogger)
		{
			m_fileName = fileName;
		}

		public FileLogger(string fileName)
		{
			m_fileName = fileName;

			// Writes a header when the logger is built, creating the file if it does not exist
			// yet.
			TextWriter writer = GetWriter();
			writer.WriteLine("Created at {0}", DateTime.Now);
			writer.WriteLine("--------------------");
			writer.Close();
		}

		protected override void DoLog(string message)
		{
			// Locking on the instance serialises writes from this logger. The file is opened and
			// closed for each message, so each line is written out before the next.
			lock (this)
			{
				TextWriter writer = GetWriter();
				writer.WriteLine(string.Format("{0} >> {1}", DateTime.Now, message));
				writer.Close();
			}
		}

		private TextWriter GetWriter()
		{
			// A missing file is created, and an existing one is appended to rather than truncated.
			if (!File.Exists(m_fileName))
				return File.CreateText(m_fileName);

			return TextWriter.Synchronized(File.AppendText(m_fileName));
		}
	}
}
