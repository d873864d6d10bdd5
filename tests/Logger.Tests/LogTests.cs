/*
 * Exercises the shared Log through its public calls. Each test points it at a fresh temporary
 * folder, writes entries, calls Shutdown to wait for them, then reads the files back. Together the
 * tests pin down the numbered file names, the header-then-message line format, adding and removing
 * listeners, LogWithTime, which file a new folder continues, and rolling a file past 50 MB over to
 * a gzip copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Logger;
using Microsoft.FSharp.Core;
using Xunit;

// Log is one shared instance: its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Logger.Tests
{
  public class LogTests : IDisposable
  {
    /// <summary>
    /// Keeps each entry in the order heard, so a test can compare entries with the file's lines.
    /// </summary>
    class Recorder : IListener
    {
      public readonly List<(Severity severity, string header, string message)> Entries = new List<(Severity, string, string)>();
      public void NewEntry(Severity severity, string header, string message) => Entries.Add((severity, header, message));
    }

    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own GUID-named folder, and
    /// Dispose deletes only that one.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "logtests-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
      if (Directory.Exists(dir))
        Directory.Delete(dir, true);
    }

    static PrintfFormat<Unit, Unit, string, Unit> Text(string text) => new PrintfFormat<Unit, Unit, string, Unit>(text);

    string[] Lines(string name) => File.ReadAllLines(Path.Combine(dir, name));

    [Fact]
    public void AnEntryReachesTheFileAndTheListeners()
    {
      Log.SetLogDirectory(dir);
      var recorder = new Recorder();
      Log.AddGlobalListener(recorder);
      // The %d makes Warning return a function of an int; Invoke(7) writes "cells: 7".
      Log.Warning(new PrintfFormat<FSharpFunc<int, Unit>, Unit, string, Unit>("cells: %d")).Invoke(7);
      Log.Shutdown();
      Log.RemoveGlobalListener(recorder);

      var line = Assert.Single(Lines("0001.log"));
      Assert.Contains("[Warning]", line);
      Assert.Contains("(Logger.Tests)", line);
      Assert.EndsWith(" : cells: 7", line);
      var entry = Assert.Single(recorder.Entries);
      Assert.Equal(Severity.Warning, entry.severity);
      Assert.Equal("cells: 7", entry.message);
      Assert.Equal(line, entry.header + " : " + entry.message);
    }

    [Fact]
    public void SettingTheDirectoryMovesTheFollowingEntries()
    {
      Log.SetLogDirectory(Path.Combine(dir, "a"));
      Log.Info(Text("first"));
      Log.Shutdown();
      Log.SetLogDirectory(Path.Combine(dir, "b"));
      Log.Info(Text("second"));
      Log.Shutdown();

      Assert.EndsWith("first", Assert.Single(Lines(Path.Combine("a", "0001.log"))));
      Assert.EndsWith("second", Assert.Single(Lines(Path.Combine("b", "0001.log"))));
    }

    [Fact]
    public void ARemovedListenerHearsNothingMore()
    {
      Log.SetLogDirectory(dir);
      var recorder = new Recorder();
      Log.AddGlobalListener(recorder);
      Log.Info(Text("heard"));
      Log.Shutdown();
      Log.RemoveGlobalListener(recorder);
      Log.Info(Text("unheard"));
      Log.Shutdown();

      Assert.Equal("heard", Assert.Single(recorder.Entries).message);
      // The file still receives the entry the removed listener missed, giving two lines.
      Assert.Equal(2, Lines("0001.log").Length);
    }

    [Fact]
    public void LogWithTimeReturnsTheResultAndWritesTheTime()
    {
      Log.SetLogDirectory(dir);
      int result = Log.LogWithTime(Severity.Debug, FuncConvert.FromFunc(() => 42), new PrintfFormat<int, Unit, string, int>("answered"));
      Log.Shutdown();

      Assert.Equal(42, result);
      // The line must end with the message and the elapsed milliseconds in parentheses.
      Assert.Matches(@"\[Debug\] .* : answered \(\d+ ms\)$", Assert.Single(Lines("0001.log")));
    }

    [Fact]
    public void ShutdownReturnsOnceEveryEarlierEntryIsWritten()
    {
      Log.SetLogDirectory(dir);
      // All 250 entries are queued before a single Shutdown, and the last line must be entry 249.
      for (int i = 0; i < 250; i++)
        Log.Debug(new PrintfFormat<FSharpFunc<int, Unit>, Unit, string, Unit>("entry %d")).Invoke(i);
      Log.Shutdown();

      var lines = Lines("0001.log");
      Assert.Equal(250, lines.Length);
      Assert.EndsWith("entry 249", lines.Last());
    }

    // The file that a new folder's first entry opens: the newest number, unless it is finished.
    [Theory]
    [InlineData("0003.log", false, "0003.log")]
    [InlineData("0004.log.gzip", false, "0005.log")]
    [InlineData("0006.log", true, "0007.log")]
    public void TheFirstEntryContinuesTheNewestUnfinishedNumber(string newest, bool over50MB, string expected)
    {
      // The existing 0001.log makes the newest file the highest number, not the only one. The file
      // 52428801 bytes long is 50 × 1048576 + 1, one byte past 50 MB.
      Directory.CreateDirectory(dir);
      File.WriteAllText(Path.Combine(dir, "0001.log"), "old\n");
      File.WriteAllText(Path.Combine(dir, newest), "old\n");
      if (over50MB)
        using (var file = File.OpenWrite(Path.Combine(dir, newest)))
          file.SetLength(52428801L);
      Log.SetLogDirectory(dir);
      Log.Info(Text("new"));
      Log.Shutdown();

      var lines = Lines(expected);
      Assert.EndsWith("new", lines.Last());
      // A continued file keeps its "old" line, giving 2 lines; a new number holds only the new
      // entry.
      Assert.Equal(newest == expected ? 2 : 1, lines.Length);
    }

    void WriteAFirstEntryThenGrowItsFilePast50MB()
    {
      Log.SetLogDirectory(dir);
      Log.Info(Text("first"));
      Log.Shutdown();
      // SetLength pads with zero bytes, so the "first" line stays at the start of the file.
      using (var file = new FileStream(Path.Combine(dir, "0001.log"), FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
        file.SetLength(52428801L);
    }

    [Fact]
    public void AHundredthEntryRollsAFileOver50MBOverToTheNextNumber()
    {
      WriteAFirstEntryThenGrowItsFilePast50MB();
      // The test expects 0001.log to be gone, its gzip copy to start with "first", and every line
      // of 0002.log to be "later".
      for (int i = 0; i < 100; i++)
        Log.Info(Text("later"));
      Log.Shutdown();

      Assert.False(File.Exists(Path.Combine(dir, "0001.log")));
      using (var reader = new StreamReader(new GZipStream(File.OpenRead(Path.Combine(dir, "0001.log.gzip")), CompressionMode.Decompress)))
        Assert.EndsWith("first", reader.ReadLine());
      Assert.All(Lines("0002.log"), line => Assert.EndsWith("later", line));
    }

    [Fact]
    public void AFailedRollOverLetsTheFollowingEntriesReachTheNextNumber()
    {
      WriteAFirstEntryThenGrowItsFilePast50MB();
      // A folder where the compressed copy goes makes the roll-over's compression fail.
      Directory.CreateDirectory(Path.Combine(dir, "0001.log.gzip"));
      for (int i = 0; i < 100; i++)
        Log.Info(Text("later"));
      // This entry comes after the hundredth, so it shows whether logging goes on past the failed
      // compression.
      Log.Info(Text("after"));

      // Shutdown runs on a task with a 10-second limit, so a hang fails this test instead of
      // blocking the whole run.
      Assert.True(System.Threading.Tasks.Task.Run(Log.Shutdown).Wait(TimeSpan.FromSeconds(10)));
      Assert.EndsWith("after", Lines("0002.log").Last());
    }
  }
}
