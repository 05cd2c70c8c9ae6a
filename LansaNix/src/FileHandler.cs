/*
 * Wraps one native file handler behind a HandleRef. The public constructor creates the native
 * object and owns it; the internal one adopts a pointer with whatever ownership the caller states.
 */
namespace LansaNix {
  using System;
  using System.Runtime.InteropServices;

/// <summary>
/// Handed to InitializeUISystem for the engine's file access; the wrapper owns the native object it creates.
/// </summary>
public class FileHandler : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal FileHandler(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public FileHandler() : this(LansaNix_NativePINVOKE.new_FileHandler(), true) {
  }
  internal static HandleRef getCPtr(FileHandler obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~FileHandler() {
    Dispose();
  }

  /// <summary>
  /// Deletes only while owned, clearing the flag and zeroing the handle, so later calls and the
  /// finalizer do nothing more.
  /// </summary>
  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          LansaNix_NativePINVOKE.delete_FileHandler(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }
}
}
