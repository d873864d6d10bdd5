/*
 * A process-wide logger singleton. Static entry points build messages through F# printf formats,
 * and Write tags each message with the calling assembly, found by walking the stack, before
 * posting it to a mailbox agent. The agent handles one command at a time. Under the monitor lock
 * it opens or rolls over the numbered log file, writes a header line, flushes, and notifies
 * listeners. No file is written until a log directory is set, and Shutdown blocks until the writes
 * queued before it have been handled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Logger
{
[Serializable]
  public sealed partial class Log : IDisposable
  {
    /// <summary>
    /// A single consumer that handles commands one after another, so the entryNumber it captures
    /// needs no lock of its own.
    /// </summary>
    internal FSharpMailboxProcessor<Command> writeAgent;
    internal System.Text.Encoding encoding;
    internal string moduleName;
    internal StreamWriter stream;
    internal string filename;
    internal string logDir;
    /// <summary>
    /// Guards stream, logDir and listeners, which the agent thread and the callers of the directory
    /// and listener methods share.
    /// </summary>
    internal Object monitor;
    internal List<IListener> listeners;
    /// <summary>
    /// Created by the static constructor; every static member routes through this instance.
    /// </summary>
    internal static Log instance;

    static Log()
    {
      instance = new Log();
    }

    private Log()
    {
      this.encoding = System.Text.Encoding.UTF8;
      this.moduleName = typeof(Log).Assembly.GetName().Name;
      this.monitor = new Object();
      this.listeners = new List<IListener>();
      // Entries are counted from 0; openLogFile rolls the file over on every 100th.
      long entryNumber = 0L;
      // Each received command is handled, then loop calls itself to wait for the next one.
      FSharpAsync<Unit> loop(FSharpMailboxProcessor<Command> inbox) =>
        ExtraTopLevelOperators.DefaultAsyncBuilder.Bind(inbox.Receive(null),
          FSharpFunc<Command, FSharpAsync<Unit>>.FromConverter(command => {
            if (command is Command.Write write)
            {
              var msg = write.Item;
              // Doubled braces in the interpolation produce literal braces around the thread name
              // and id.
              var header = $"{msg.dateTime:yyyy-MM-dd HH:mm:ss.fff} [{msg.severity}] {{{msg.threadName}, {msg.threadId}}} ({msg.moduleName})";
              lock (monitor)
              {
                // The post-increment passes the count of earlier entries, so the first entry is 0.
                openLogFile(entryNumber++);
                if (this.stream != null)
                {
                  this.stream.WriteLine("{0} : {1}", header, msg.message);
                  this.stream.Flush();
                }
                // Listeners are notified even when no file is open, for example before a directory
                // is set or after a failed open.
                foreach (var listener in listeners)
                  listener.NewEntry(msg.severity, header, msg.message);
              }
            }
            else if (command is Command.Close close)
            {
              lock (monitor)
                this.stream?.Flush();
              // The reply releases Stop's PostAndReply, and because the mailbox is handled in
              // order, earlier Write commands are finished by then.
              close.Item.Reply(null);
            }
            return loop(inbox);
          }));
      this.writeAgent = FSharpMailboxProcessor<Command>.Start(
        FSharpFunc<FSharpMailboxProcessor<Command>, FSharpAsync<Unit>>.FromConverter(loop), null);
    }

    /// <summary>
    /// Returns the frame's assembly name, or null (F# None) so that TryPick skips the frame and
    /// tries the next one.
    /// </summary>
    internal FSharpOption<string> extractModuleInfo(MethodBase method)
    {
      // The logger's own frames and FSharp.Core's (its printf machinery) name no source.
      if (method == null)
        return null;
      var assembly = method.Module.Assembly;
      if (assembly == typeof(Log).Assembly || assembly == typeof(FSharpFunc<,>).Assembly)
        return null;
      return FSharpOption<string>.Some(assembly.GetName().Name);
    }

    internal void setLogDirectory(string dir)
    {
      lock (monitor)
      {
        // The next entry opens its file in the new folder.
        if (this.stream != null)
        {
          this.stream.Close();
          this.stream = null;
        }
        this.logDir = dir;
        Directory.CreateDirectory(dir);
      }
    }

    internal void AddListener(IListener listener)
    {
      lock (monitor)
        listeners.Add(listener);
    }

    internal void RmListener(IListener listener)
    {
      lock (monitor)
        listeners.Remove(listener);
    }

    /// <summary>
    /// Writes file plus ".gzip" beside the original, replacing any existing one, and leaves
    /// deleting the original to the caller.
    /// </summary>
    internal void compress(string file)
    {
      using (var input = File.OpenRead(file))
      using (var output = new GZipStream(File.Create(file + ".gzip"), CompressionLevel.Optimal))
        input.CopyTo(output);
    }

    internal void Write(string message, Severity severity)
    {
      string modName;
      // The frames run from the innermost outward, so the first one outside the logger and
      // FSharp.Core is the caller; when none qualifies, the logger's own assembly name is used.
      var moduleName = ArrayModule.TryPick(
        FSharpFunc<StackFrame, FSharpOption<string>>.FromConverter(f => extractModuleInfo(f.GetMethod())),
        new StackTrace().GetFrames());
      if (moduleName != null)
        modName = moduleName.Value;
      else
        modName = this.moduleName;
      // The thread name and id are read here on the calling thread, because the agent runs
      // elsewhere.
      writeAgent.Post(Command.NewWrite(new Message(
        message,
        Thread.CurrentThread.Name,
        Thread.CurrentThread.ManagedThreadId,
        modName,
        severity
      )));
    }

    internal void Stop()
    {
      // To ensure all messages are processed before closing down.
      writeAgent.PostAndReply<Unit>(
        FSharpFunc<FSharpAsyncReplyChannel<Unit>, Command>.FromConverter(channel =>
          Command.NewClose(channel)),
        null);
    }
    public string LogDirectory
    {
      get { return logDir; }
      // Setting the directory closes the current file; the next entry opens one in the new folder.
      set { setLogDirectory(value); }
    }
    public static void SetLogDirectory(string dir)
    {
      Log.instance.setLogDirectory(dir);
    }
    public static void AddGlobalListener(IListener listener)
    {
      Log.instance.AddListener(listener);
    }
    public static void RemoveGlobalListener(IListener listener)
    {
      Log.instance.RmListener(listener);
    }
[CompilationArgumentCounts(new int[]{1, 1, 1})]
    public static TPrinter LogWithTime<TResult, TPrinter>(Severity severity, FSharpFunc<Unit, TResult> f, PrintfFormat<TPrinter, Unit, string, TResult> format)
    {
      var watch = new System.Diagnostics.Stopwatch();
      watch.Start();
      var ret = f.Invoke(null);
      watch.Stop();
      return PrintfModule.PrintFormatToStringThen<TResult, TPrinter>(
        FSharpFunc<string, TResult>.FromConverter((string msg)=>{
          Log.instance.Write($"{msg} ({watch.ElapsedMilliseconds} ms)", severity);
          return ret;
        }), format);
    }
    /// <summary>
    /// Returns a printer; the message is posted only when its last format argument is applied.
    /// </summary>
    public static TPrinter Debug<TPrinter>(PrintfFormat<TPrinter, Unit, string, Unit> format)
    {
      return PrintfModule.PrintFormatToStringThen<Unit, TPrinter>(
        FSharpFunc<string, Unit>.FromConverter((string msg)=>{
          Log.instance.Write(msg, Severity.Debug);
          return null;
        }), format);
    }
    public static TPrinter Info<TPrinter>(PrintfFormat<TPrinter, Unit, string, Unit> format)
    {
      return PrintfModule.PrintFormatToStringThen<Unit, TPrinter>(
        FSharpFunc<string, Unit>.FromConverter((string msg)=>{
          Log.instance.Write(msg, Severity.Info);
          return null;
        }), format);
    }
    public static TPrinter Warning<TPrinter>(PrintfFormat<TPrinter, Unit, string, Unit> format)
    {
      return PrintfModule.PrintFormatToStringThen<Unit, TPrinter>(
        FSharpFunc<string, Unit>.FromConverter((string msg)=>{
          Log.instance.Write(msg, Severity.Warning);
          return null;
        }), format);
    }
    public static TPrinter Error<TPrinter>(PrintfFormat<TPrinter, Unit, string, Unit> format)
    {
      return PrintfModule.PrintFormatToStringThen<Unit, TPrinter>(
        FSharpFunc<string, Unit>.FromConverter((string msg)=>{
          Log.instance.Write(msg, Severity.Error);
          return null;
        }), format);
    }
    public static TPrinter Fatal<TPrinter>(PrintfFormat<TPrinter, Unit, string, Unit> format)
    {
      return PrintfModule.PrintFormatToStringThen<Unit, TPrinter>(
        FSharpFunc<string, Unit>.FromConverter((string msg)=>{
          Log.instance.Write(msg, Severity.Fatal);
          return null;
        }), format);
    }
    public static void Shutdown()
    {
      Log.instance.Stop();
    }
    /// <summary>
    /// Disposes the writer and the agent directly, without taking the monitor or waiting for queued
    /// commands.
    /// </summary>
    void IDisposable.Dispose()
    {
      if (this.stream != null)
        this.stream.Dispose();
      ((IDisposable)this.writeAgent).Dispose();
    }

		/// <summary>
		/// Parses the text between the last separator and the first dot. For example,
		/// ".../0003.log.gzip" gives "0003" and then 3, while "notes.txt" gives null.
		/// </summary>
		internal FSharpOption<int> extractNumberFromLogfilepath(string path)
		{
			if (path != null)
			{
				var filename = path.Substring(path.LastIndexOf(Path.DirectorySeparatorChar) + 1);
				int dot = filename.IndexOf('.');
				string numString = dot >= 0 ? filename.Remove(dot) : filename;
				int num;
				if (int.TryParse(numString, out num))
					return FSharpOption<int>.Some(num);
				else
					return null;
			}
			return null;
		}

		/// <summary>
		/// Called for every entry; it returns early unless a new file is needed. A failure is
		/// caught and printed, so a logging error never escapes to the agent.
		/// </summary>
		internal void openLogFile(long entryNumber)
		{
			if (logDir != null)
			try
			{
				// The current writer is kept unless the entry number is a multiple of 100 (0, 100,
				// 200, …) and the file exceeds 52428800 bytes (50 MiB).
				if (this.stream != null)
					if (!(entryNumber % 100L == 0L && this.stream.BaseStream.Length > 52428800L))
					{
						return;
					}
				if (this.stream != null)
				{
					// The writer must be closed before compressing so buffered text reaches disk
					// and the file is not held open; the uncompressed copy is deleted only after
					// compression. The closed writer is dropped at once, so that a failure below
					// leaves the next entry to open a file anew.
					this.stream.Close();
					this.stream = null;
					compress(this.filename);
					File.Delete(filename);
				}
				// Picks the highest number among the files in the directory, at least 1.
				// Compressed files count too, since parsing stops at the first dot.
				int logNumber = 1;
				foreach (string file in Directory.GetFiles(logDir))
				{
					var numberOption = extractNumberFromLogfilepath(file);
					if (numberOption != null)
					{
						var num = numberOption.Value;
						if (num > logNumber)
							logNumber = num;
					}
				}
				this.filename = Path.Combine(logDir, $"{logNumber:D4}.log");
				try
				{
					// Moves to the next number when the highest file is already compressed or is
					// still over the size limit. For example, if 0003.log.gzip exists, the name
					// becomes 0004.log.
					if (File.Exists(filename + ".gzip"))
					{
						filename = Path.Combine(logDir, $"{logNumber + 1:D4}.log");
					}
					else if (new FileInfo(this.filename).Length > 52428800L)
					{
						// FileInfo.Length throws FileNotFoundException when the plain file does
						// not exist yet; the catch keeps the name so the file is created below.
						filename = Path.Combine(logDir, $"{logNumber + 1:D4}.log");
					}
				}
				catch (FileNotFoundException)
				{
				}
				// Opens in append mode, so a restart continues the current numbered file rather
				// than truncating it.
				this.stream = new StreamWriter(filename, append: true, encoding: encoding);
			}
			catch (Exception e)
			{
				// The stream stays null, so this entry reaches only the listeners, and the next
				// entry tries to open a file again.
				Console.Error.WriteLine("Can't open the file log: {0}", e);
			}
		}
  }
}
