/*
 * Defines log entries with time, level, message and extra info, a log typed to such entries with
 * clear and per-level helpers, and three levels numbered from Info up to Error.
 */
using System;
using System.Collections.Generic;

namespace TriangleNet.Log
{
	public interface ILogItem
	{
		DateTime Time { get; }
		LogLevel Level { get; }
		string Message { get; }
		string Info { get; }
	}

	public interface ILog<T> where T : ILogItem
	{
		void Add(T item);
		void Clear();
		void Info(string message);
		void Error(string message, string info);
		void Warning(string message, string info);

		IList<T> Data { get; }
		LogLevel Level { get; }
	}

	public enum LogLevel
	{
		Info = 0,
		Warning = 1,
		Error = 2,
	}
}
