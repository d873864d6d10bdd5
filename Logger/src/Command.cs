using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Logger
{
  /// <summary>
  /// The write agent's messages: an entry to write, or a request to flush and reply.
  /// </summary>
  internal abstract class Command
  {
    internal sealed class Write : Command
    {
      internal readonly Message Item;
      internal Write(Message item) { Item = item; }
    }

    internal sealed class Close : Command
    {
      internal readonly FSharpAsyncReplyChannel<Unit> Item;
      internal Close(FSharpAsyncReplyChannel<Unit> item) { Item = item; }
    }

    internal static Command NewWrite(Message item) => new Write(item);

    internal static Command NewClose(FSharpAsyncReplyChannel<Unit> item) => new Close(item);
  }
}
