namespace Logger
{
  /// <summary>
  /// Hears every entry that the logger writes, with its formatted header, in the order written.
  /// </summary>
  public interface IListener
  {
    void NewEntry(Severity severity, string header, string message);
  }
}
