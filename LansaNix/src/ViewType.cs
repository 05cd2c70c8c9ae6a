using System;
using LansaNix.Binding;

namespace LansaNix
{
  /// <summary>
  /// View kinds with explicit int values starting at zero; VWT_Count stays last so it equals the
  /// number of real view types.
  /// </summary>
  public enum ViewType : int
  {
    /// <summary>
    /// A Solrovio UI view attached Unity3D
    /// </summary>
    VWT_UIView = 0,
    /// <summary>
    /// Standalone Solrovio Browser View
    /// </summary>
    VWT_BrowserView,
    /// <summary>
    /// Enum count - for internal use only
    /// </summary>
    VWT_Count,
  }
}
