/*
 * Wraps a native certificate-error response through which the pending request is either continued
 * or cancelled; when the wrapper owns the native object, Dispose or the finalizer deletes it once.
 */
using System;
using System.Runtime.InteropServices;

namespace LansaNix {

public class CertificateErrorResponse : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal CertificateErrorResponse(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(CertificateErrorResponse obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~CertificateErrorResponse() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          // Ownership is cleared before deleting so a later Dispose or the finalizer cannot delete
          // the same object twice.
          LansaNix_NativePINVOKE.delete_CertificateErrorResponse(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public virtual void ContinueRequest() {
    LansaNix_NativePINVOKE.CertificateErrorResponse_ContinueRequest(swigCPtr);
  }

  public virtual void CancelRequest() {
    LansaNix_NativePINVOKE.CertificateErrorResponse_CancelRequest(swigCPtr);
  }

}

}
