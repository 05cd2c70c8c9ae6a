/*
 * Wraps a media stream request built only from a native pointer, since there is no public
 * constructor; the caller's flag decides whether Dispose deletes it.
 */
namespace LansaNix {
  using System;
  using System.Runtime.InteropServices;

/// <summary>
/// A page's request for a camera or microphone stream, passed to OnRequestMediaStream.
/// </summary>
public class MediaStreamRequest : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal MediaStreamRequest(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(MediaStreamRequest obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~MediaStreamRequest() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        // A borrowed request (flag false) is never deleted here; only the handle is zeroed.
        if (swigCMemOwn) {
          swigCMemOwn = false;
          LansaNix_NativePINVOKE.delete_MediaStreamRequest(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }
}
}
