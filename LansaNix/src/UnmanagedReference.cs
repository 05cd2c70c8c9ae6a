namespace LansaNix {
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Holds a managed wrapper reachable while native code holds its callbacks, keyed by its native
/// pointer. Unregistering a pointer that was never registered does nothing.
/// </summary>
internal static class UnmanagedReference {
  private static readonly Dictionary<IntPtr, object> live = new Dictionary<IntPtr, object>();

  internal static void Register(HandleRef handle) {
    lock (live) live[handle.Handle] = handle.Wrapper;
  }

  internal static void Unregister(HandleRef handle) {
    lock (live) live.Remove(handle.Handle);
  }
}

}
