namespace LansaNix {
  using System;
  using System.Runtime.InteropServices;

/// <summary>
/// Receives the UI system's log lines at or above the severity given to InitializeUISystem.
/// Subscribe to WriteLogEvent or override WriteLog.
/// </summary>
public class ILogHandler : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal ILogHandler(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public ILogHandler() : this(LansaNix_NativePINVOKE.new_ILogHandler(), true) {
    SwigDirectorConnect();
    UnmanagedReference.Register(swigCPtr);
  }

  internal static HandleRef getCPtr(ILogHandler obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ILogHandler() {
    Dispose();
  }

  public virtual void Dispose() {
    UnmanagedReference.Unregister(swigCPtr);
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          LansaNix_NativePINVOKE.delete_ILogHandler(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public delegate void LansaNix_WriteLog(Severity severity, string message);
  public event LansaNix_WriteLog WriteLogEvent;

  public virtual void WriteLog(Severity severity, string message) {
    if (WriteLogEvent != null) WriteLogEvent(severity, message);
  }

  private void SwigDirectorConnect() {
    swigDelegate0 = new SwigDelegateILogHandler_0(SwigDirectorWriteLog);
    LansaNix_NativePINVOKE.ILogHandler_director_connect(swigCPtr, swigDelegate0);
  }

  /// <summary>
  /// The severity crosses as an int and is cast unchecked, like the other enums.
  /// </summary>
  private void SwigDirectorWriteLog(int severity, string message) {
    WriteLog((Severity)severity, message);
  }

  internal delegate void SwigDelegateILogHandler_0(int severity, string message);

  private SwigDelegateILogHandler_0 swigDelegate0;
}
}
