/*
 * Holds one log entry as the caller built it: its text, the calling thread's name and id, the
 * module, and the severity.
 */
using System;

namespace Logger
{
  internal sealed class Message
  {
    internal readonly string message;
    internal readonly string threadName;
    internal readonly int threadId;
    internal readonly string moduleName;
    internal readonly Severity severity;
    internal readonly DateTime dateTime;

    internal Message(string message, string threadName, int threadId, string moduleName, Severity severity)
    {
      this.message = message;
      this.threadName = threadName;
      this.threadId = threadId;
      this.moduleName = moduleName;
      this.severity = severity;
      // DateTime.Now gives local time, taken when the entry is constructed.
      this.dateTime = DateTime.Now;
    }
  }
}
