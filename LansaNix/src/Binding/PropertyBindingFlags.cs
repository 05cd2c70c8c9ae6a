namespace LansaNix.Binding
{
  /// <summary>
  /// Instance and Static are separate bits so they combine; All is 3, and Explicit is 0 so it sets
  /// neither bit.
  /// </summary>
  public enum PropertyBindingFlags : int
  {
    /// <summary>
    /// Gets only properties marked for binding
    /// </summary>
    Explicit = 0,
    /// <summary>
    /// Specifies binding of instance properties
    /// </summary>
    Instance = 1,
    /// <summary>
    /// Specifies binding of static properties
    /// </summary>
    Static = 2,
    /// <summary>
    /// Gets all properties
    /// </summary>
    All = (Static | Instance),
  }
}
