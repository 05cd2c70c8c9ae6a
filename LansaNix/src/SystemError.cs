/*
 * Exposes a native error record with two fields, a numeric error code and a message string. Each
 * field is read and written through its own native getter and setter, so the values live in
 * unmanaged memory rather than in this object. The public constructor creates and owns a new
 * record, while the internal one wraps an existing pointer with whatever ownership the caller
 * passes.
 */
namespace LansaNix {
  using System;
  using System.Runtime.InteropServices;

public class SystemError : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal SystemError(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SystemErrorType ErrorCode {
    set {
      // The enum crosses as its int value and is cast back on read, so any int the native side
      // holds comes back as a SystemErrorType even when no named member matches it.
      LansaNix_NativePINVOKE.SystemError_ErrorCode_set(swigCPtr, (int)value);
    } 
    get {
      SystemErrorType ret = (SystemErrorType)LansaNix_NativePINVOKE.SystemError_ErrorCode_get(swigCPtr);
      return ret;
    } 
  }

  public string Error {
    set {
      LansaNix_NativePINVOKE.SystemError_Error_set(swigCPtr, value);
    } 
    get {
      string ret = LansaNix_NativePINVOKE.SystemError_Error_get(swigCPtr);
      return ret;
    } 
  }

  /// <summary>
  /// Takes ownership of the newly created native record, so Dispose or the finalizer deletes it.
  /// </summary>
  public SystemError() : this(LansaNix_NativePINVOKE.new_SystemError(), true) {
  }

  internal static HandleRef getCPtr(SystemError obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~SystemError() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          LansaNix_NativePINVOKE.delete_SystemError(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }
}
}
