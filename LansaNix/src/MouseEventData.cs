/*
 * Wraps one native mouse event; the public constructor allocates it and takes ownership, so
 * Dispose or the finalizer deletes it.
 */
namespace LansaNix {
  using System;
  using System.Runtime.InteropServices;

/// <summary>
/// One mouse event for View.MouseEvent, in native memory owned by the wrapper that made it.
/// </summary>
public class MouseEventData : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal MouseEventData(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public MouseEventData() : this(LansaNix_NativePINVOKE.new_MouseEventData(), true) {
  }
  internal static HandleRef getCPtr(MouseEventData obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Runs only when Dispose was never called, and then frees the native event.
  /// </summary>
  ~MouseEventData() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          LansaNix_NativePINVOKE.delete_MouseEventData(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      // After the first Dispose the finalizer is suppressed, and the zeroed handle makes any
      // further call skip the delete.
      GC.SuppressFinalize(this);
    }
  }
}
}
