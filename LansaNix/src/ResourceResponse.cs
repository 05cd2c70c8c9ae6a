/*
 * Wraps a native resource-response object behind a pointer held in a HandleRef. GetBuffer asks the
 * native side for a buffer of the requested size, and SignalSuccess or SignalFailure report the
 * outcome. Each member simply passes the stored pointer to a P/Invoke function. The only
 * constructor is internal, so instances come from code in this assembly that already holds a
 * native pointer.
 */
namespace LansaNix {
  using System;
  using System.Runtime.InteropServices;

public class ResourceResponse : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal ResourceResponse(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ResourceResponse obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ResourceResponse() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          LansaNix_NativePINVOKE.delete_ResourceResponse(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// Returns the native pointer exactly as received; no managed check is made on size or on a zero
  /// result.
  /// </summary>
  public virtual IntPtr GetBuffer(uint size) {
    IntPtr cPtr = LansaNix_NativePINVOKE.ResourceResponse_GetBuffer(swigCPtr, size);
    return cPtr;
  }

  public virtual void SignalSuccess() {
    LansaNix_NativePINVOKE.ResourceResponse_SignalSuccess(swigCPtr);
  }

  public virtual void SignalFailure() {
    LansaNix_NativePINVOKE.ResourceResponse_SignalFailure(swigCPtr);
  }
}
}
