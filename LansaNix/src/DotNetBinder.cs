/*
 * Wraps a native binder pointer: Dispose, called directly or by the finalizer, deletes the native
 * object only when this wrapper owns it, then zeroes the pointer so later calls do nothing.
 */
namespace LansaNix {
  using System;
  using System.Runtime.InteropServices;

/// <summary>
/// The native side of a view's script bindings. The wrapper from View.GetBinder never owns it.
/// </summary>
internal class DotNetBinder : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal DotNetBinder(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(DotNetBinder obj) {
    // A null wrapper becomes a zero pointer for native calls.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~DotNetBinder() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // Ownership is dropped before the delete, under the lock, so a repeated Dispose never
          // deletes twice.
          swigCMemOwn = false;
          LansaNix_NativePINVOKE.delete_DotNetBinder(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }
}
}
