/*
 * Wraps one native key event: the public constructor allocates and owns it, and getCPtr hands its
 * handle to native calls.
 */
namespace LansaNix {
  using System;
  using System.Runtime.InteropServices;

/// <summary>
/// One key event for View.KeyEvent, in native memory owned by the wrapper that made it.
/// </summary>
public class KeyEventData : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal KeyEventData(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public KeyEventData() : this(LansaNix_NativePINVOKE.new_KeyEventData(), true) {
  }
  internal static HandleRef getCPtr(KeyEventData obj) {
    // A null wrapper becomes a zero handle, so native receives a null pointer.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~KeyEventData() {
    Dispose();
  }

  public virtual void Dispose() {
    // The lock keeps an explicit Dispose and the finalizer from deleting the native object twice.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          LansaNix_NativePINVOKE.delete_KeyEventData(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }
}
}
