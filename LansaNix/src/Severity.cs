/*
 * Log severities ascending from Trace at 0; SeveritiesCount is 6, the number of levels.
 */
namespace LansaNix {
public enum Severity {
  Trace,
  Debug,
  Info,
  Warning,
  AssertFailure,
  Error,
  SeveritiesCount
}

}
