/*
 * Demonstrates the logger. It takes a log folder as its only argument, adds a console listener,
 * and writes entries at several severities plus a timed sum. It then shuts down twice, removing
 * the listener in between.
 */
using System;
using Logger;
using Microsoft.FSharp.Core;

namespace LoggerExample
{
  /// <summary>
  /// Prints each entry that it hears to the console.
  /// </summary>
  class ConsoleListener : IListener
  {
    public void NewEntry(Severity severity, string header, string message)
    {
      Console.WriteLine("{0} : {1}", header, message);
    }
  }

  static class Program
  {
    static int Main(string[] args)
    {
      // Anything other than exactly one argument prints the usage line and exits with code 1.
      if (args.Length != 1)
      {
        Console.Error.WriteLine("Usage: LoggerExample <log folder>");
        return 1;
      }
      Log.SetLogDirectory(args[0]);
      var listener = new ConsoleListener();
      Log.AddGlobalListener(listener);

      Log.Debug(new PrintfFormat<Unit, Unit, string, Unit>("Starting"));
      Log.Info(new PrintfFormat<FSharpFunc<string, Unit>, Unit, string, Unit>("Log folder: %s")).Invoke(args[0]);
      Log.Warning(new PrintfFormat<Unit, Unit, string, Unit>("A warning"));
      Log.Error(new PrintfFormat<Unit, Unit, string, Unit>("An error"));
      // LogWithTime returns the function's result, here 1 + 2 + … + 1000 = 500500, and logs the
      // message.
      int sum = Log.LogWithTime(Severity.Info, FuncConvert.FromFunc(() => {
        int total = 0;
        for (int i = 1; i <= 1000; i++)
          total += i;
        return total;
      }), new PrintfFormat<int, Unit, string, int>("Summed 1 to 1000"));
      Console.WriteLine("Sum: {0}", sum);

      // Entries are written in the background: wait until the listener has heard them all.
      Log.Shutdown();
      Log.RemoveGlobalListener(listener);
      // With the listener removed, this entry is not printed to the console, and the second
      // Shutdown waits for it.
      Log.Fatal(new PrintfFormat<Unit, Unit, string, Unit>("Written to the file alone"));
      Log.Shutdown();
      return 0;
    }
  }
}
