/*
 * Wraps a native view settings object: the public constructor allocates and owns it, each property
 * writes and reads the native fields directly, and Dispose frees it once when owned.
 */
namespace LansaNix {
  using System;
  using System.Runtime.InteropServices;

/// <summary>
/// The settings a view is created with. UISystem.CreateView copies them into the new view, whose
/// getters (GetWidth, IsTransparent, ...) then report them.
/// </summary>
public class ViewInfo : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal ViewInfo(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public ViewInfo() : this(LansaNix_NativePINVOKE.new_ViewInfo(), true) {
  }

  /// <summary>
  /// No managed copy is kept: the setter stores into native and the getter reads it back, so the
  /// values are whatever native holds.
  /// </summary>
  public int Width {
    set {
      LansaNix_NativePINVOKE.ViewInfo_Width_set(swigCPtr, value);
    }
    get {
      return LansaNix_NativePINVOKE.ViewInfo_Width_get(swigCPtr);
    }
  }

  public int Height {
    set {
      LansaNix_NativePINVOKE.ViewInfo_Height_set(swigCPtr, value);
    }
    get {
      return LansaNix_NativePINVOKE.ViewInfo_Height_get(swigCPtr);
    }
  }

  public bool IsTransparent {
    set {
      LansaNix_NativePINVOKE.ViewInfo_IsTransparent_set(swigCPtr, value);
    }
    get {
      return LansaNix_NativePINVOKE.ViewInfo_IsTransparent_get(swigCPtr);
    }
  }

  /// <summary>
  /// A null wrapper becomes a zero handle.
  /// </summary>
  internal static HandleRef getCPtr(ViewInfo obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ViewInfo() {
    Dispose();
  }

  /// <summary>
  /// The flag is cleared before the delete and the handle zeroed after, so a second call, including
  /// the finalizer, deletes nothing.
  /// </summary>
  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          LansaNix_NativePINVOKE.delete_ViewInfo(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }
}
}
