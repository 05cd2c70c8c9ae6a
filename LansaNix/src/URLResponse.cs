/*
 * Wraps a native URL response through which a handler decides the fate of an intercepted request.
 * It can allow the request, deny it, or redirect it to a new URL. Each call passes the stored
 * pointer to native code, and instances come only from internal code holding an existing pointer.
 */
namespace LansaNix {
  using System;
  using System.Runtime.InteropServices;

public class URLResponse : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal URLResponse(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(URLResponse obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~URLResponse() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          LansaNix_NativePINVOKE.delete_URLResponse(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public virtual void AllowRequest() {
    LansaNix_NativePINVOKE.URLResponse_AllowRequest(swigCPtr);
  }

  public virtual void DenyRequest() {
    LansaNix_NativePINVOKE.URLResponse_DenyRequest(swigCPtr);
  }

  /// <summary>
  /// The new URL string is handed to native code without any managed validation.
  /// </summary>
  public virtual void RedirectRequest(string newURL) {
    LansaNix_NativePINVOKE.URLResponse_RedirectRequest(swigCPtr, newURL);
  }
}
}
