/*
 * Wraps a native browser view handle so managed code can read its view type and move back, forward
 * or ask for its navigation history; each call passes the stored pointer to the native layer, and
 * Dispose deletes the native object only when this wrapper owns it.
 */
using System;
using System.Runtime.InteropServices;

namespace LansaNix {

public class BrowserView : View {
  private HandleRef swigCPtr;

  internal BrowserView(IntPtr cPtr, bool cMemoryOwn) : base(LansaNix_NativePINVOKE.BrowserView_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null wrapper becomes a zero handle, so native calls receive a null pointer instead of
  /// failing on a null object.
  /// </summary>
  internal static HandleRef getCPtr(BrowserView obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~BrowserView() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          LansaNix_NativePINVOKE.delete_BrowserView(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  public override ViewType GetViewType() {
    ViewType ret = (ViewType)LansaNix_NativePINVOKE.BrowserView_GetViewType(swigCPtr);
    return ret;
  }

  public virtual void GoBack() {
    LansaNix_NativePINVOKE.BrowserView_GoBack(swigCPtr);
  }

  public virtual void GoForward() {
    LansaNix_NativePINVOKE.BrowserView_GoForward(swigCPtr);
  }

  public virtual void GetHistory() {
    LansaNix_NativePINVOKE.BrowserView_GetHistory(swigCPtr);
  }

}

}
