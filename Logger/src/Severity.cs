/*
 * Five levels, numbered 0 for Debug up to 4 for Fatal.
 */
namespace Logger
{
  public enum Severity
  {
    Debug,
    Info,
    Warning,
    Error,
    Fatal
  }
}
