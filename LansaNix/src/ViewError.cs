/*
 * Wraps a view error record from a native pointer. With no public constructor, instances come only
 * from native, and ownership follows the flag given.
 */
namespace LansaNix {
  using System;
  using System.Runtime.InteropServices;

/// <summary>
/// A view's error record passed to OnError. Both fields are read from native on each access.
/// </summary>
public class ViewError : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal ViewError(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public ViewErrorType ErrorCode {
    get {
      // Cast without a range check, so a code outside ViewErrorType still comes through as its
      // number.
      return (ViewErrorType)LansaNix_NativePINVOKE.ViewError_ErrorCode_get(swigCPtr);
    }
  }

  public string Error {
    get {
      return LansaNix_NativePINVOKE.ViewError_Error_get(swigCPtr);
    }
  }

  internal static HandleRef getCPtr(ViewError obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ViewError() {
    Dispose();
  }

  /// <summary>
  /// Deletes the record only when this wrapper owns it.
  /// </summary>
  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          LansaNix_NativePINVOKE.delete_ViewError(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }
}
}
