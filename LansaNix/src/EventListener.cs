namespace LansaNix {
  using System;
  using System.Runtime.InteropServices;

/// <summary>
/// Receives the UI system's own events: Error when it fails or
/// refuses to start (for instance SE_InvalidKey). Subscribe to the events or override the On*
/// methods; the director delegates below carry the native calls to them.
/// </summary>
public class EventListener : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal EventListener(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public EventListener() : this(LansaNix_NativePINVOKE.new_EventListener(), true) {
    SwigDirectorConnect();
    UnmanagedReference.Register(swigCPtr);
  }

  internal static HandleRef getCPtr(EventListener obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~EventListener() {
    Dispose();
  }

  public virtual void Dispose() {
    UnmanagedReference.Unregister(swigCPtr);
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          LansaNix_NativePINVOKE.delete_EventListener(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// The error record is borrowed for the duration of the call: copy what you need from it.
  /// </summary>
  public delegate void LansaNix_OnError(SystemError error);
  public event LansaNix_OnError Error;

  public virtual void OnError(SystemError error) {
    if (Error != null) Error(error);
  }

  private void SwigDirectorConnect() {
    swigDelegate1 = new SwigDelegateEventListener_1(SwigDirectorOnError);
    LansaNix_NativePINVOKE.EventListener_director_connect(swigCPtr, swigDelegate1);
  }

  private void SwigDirectorOnError(IntPtr error) {
    OnError(new SystemError(error, false));
  }

  internal delegate void SwigDelegateEventListener_1(IntPtr error);

  private SwigDelegateEventListener_1 swigDelegate1;
}
}
