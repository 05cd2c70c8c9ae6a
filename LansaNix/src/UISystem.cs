namespace LansaNix {
  using System;
  using System.Runtime.InteropServices;

/// <summary>
/// Wraps the native UI system object, which creates views and drives per-frame work through Update
/// and FetchSurfaces. Instances come only from internal code that already holds a native pointer.
/// The CreateView overloads hand the native side raw pointers for the view info and listener, and
/// then rethrow any exception the native call left pending.
/// </summary>
public class UISystem : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal UISystem(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(UISystem obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~UISystem() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          LansaNix_NativePINVOKE.delete_UISystem(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public virtual bool Uninitialize() {
    bool ret = LansaNix_NativePINVOKE.UISystem_Uninitialize(swigCPtr);
    return ret;
  }

  public virtual void Update() {
    LansaNix_NativePINVOKE.UISystem_Update(swigCPtr);
  }

  public virtual void FetchSurfaces() {
    LansaNix_NativePINVOKE.UISystem_FetchSurfaces(swigCPtr);
  }

  /// <summary>
  /// A null info or listener is passed as a zero pointer through getCPtr rather than rejected here.
  /// </summary>
  public virtual void CreateView(ViewInfo info, string path, ViewListenerBase listener) {
    LansaNix_NativePINVOKE.UISystem_CreateView__SWIG_0(swigCPtr, ViewInfo.getCPtr(info), path, ViewListenerBase.getCPtr(listener));
    // If the native call recorded a pending exception, it is retrieved and thrown here so that the
    // failure surfaces as a managed exception to the caller.
    if (LansaNix_NativePINVOKE.SWIGPendingException.Pending) throw LansaNix_NativePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Same as the overload above, with an extra script string passed to the native call.
  /// </summary>
  public virtual void CreateView(ViewInfo info, string path, ViewListenerBase listener, string scriptToExecute) {
    LansaNix_NativePINVOKE.UISystem_CreateView__SWIG_1(swigCPtr, ViewInfo.getCPtr(info), path, ViewListenerBase.getCPtr(listener), scriptToExecute);
    if (LansaNix_NativePINVOKE.SWIGPendingException.Pending) throw LansaNix_NativePINVOKE.SWIGPendingException.Retrieve();
  }
}
}
