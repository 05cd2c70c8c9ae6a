/*
 * Describes one touch point as a native record. It holds the position, an identifier, the event
 * kind and optional radius values. Every property getter and setter calls a native accessor on the
 * stored pointer, so nothing is cached in the managed object and each read reflects the current
 * native value. The public constructor creates and owns a new record. Disposal deletes the record
 * only when this wrapper owns it, and it is safe to call more than once.
 */
namespace LansaNix {
  using System;
  using System.Runtime.InteropServices;

public class TouchEventData : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal TouchEventData(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Reads and writes forward directly to the native field on each access; there is no managed copy
  /// to keep in sync.
  /// </summary>
  public int X {
    set {
      LansaNix_NativePINVOKE.TouchEventData_X_set(swigCPtr, value);
    } 
    get {
      int ret = LansaNix_NativePINVOKE.TouchEventData_X_get(swigCPtr);
      return ret;
    } 
  }

  public int Y {
    set {
      LansaNix_NativePINVOKE.TouchEventData_Y_set(swigCPtr, value);
    } 
    get {
      int ret = LansaNix_NativePINVOKE.TouchEventData_Y_get(swigCPtr);
      return ret;
    } 
  }

  public uint Id {
    set {
      LansaNix_NativePINVOKE.TouchEventData_Id_set(swigCPtr, value);
    } 
    get {
      uint ret = LansaNix_NativePINVOKE.TouchEventData_Id_get(swigCPtr);
      return ret;
    } 
  }

  public EventType Type {
    set {
      // The enum is sent as its int value, so the native side sees TouchMove as 0, TouchDown as 1
      // and TouchUp as 2.
      LansaNix_NativePINVOKE.TouchEventData_Type_set(swigCPtr, (int)value);
    } 
    get {
      EventType ret = (EventType)LansaNix_NativePINVOKE.TouchEventData_Type_get(swigCPtr);
      return ret;
    } 
  }

  public bool HasRadiusInformation {
    set {
      LansaNix_NativePINVOKE.TouchEventData_HasRadiusInformation_set(swigCPtr, value);
    } 
    get {
      bool ret = LansaNix_NativePINVOKE.TouchEventData_HasRadiusInformation_get(swigCPtr);
      return ret;
    } 
  }

  public uint RadiusX {
    set {
      LansaNix_NativePINVOKE.TouchEventData_RadiusX_set(swigCPtr, value);
    } 
    get {
      uint ret = LansaNix_NativePINVOKE.TouchEventData_RadiusX_get(swigCPtr);
      return ret;
    } 
  }

  public uint RadiusY {
    set {
      LansaNix_NativePINVOKE.TouchEventData_RadiusY_set(swigCPtr, value);
    } 
    get {
      uint ret = LansaNix_NativePINVOKE.TouchEventData_RadiusY_get(swigCPtr);
      return ret;
    } 
  }

  /// <summary>
  /// Members take implicit values 0, 1 and 2 in declaration order, and those ints are what crosses
  /// to native code, so reordering or inserting members changes their meaning there.
  /// </summary>
  public enum EventType {
    TouchMove,
    TouchDown,
    TouchUp
  }

  public TouchEventData() : this(LansaNix_NativePINVOKE.new_TouchEventData(), true) {
  }

  internal static HandleRef getCPtr(TouchEventData obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~TouchEventData() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      // A second call finds the zero handle and deletes nothing; SuppressFinalize still runs each
      // time.
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          LansaNix_NativePINVOKE.delete_TouchEventData(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

}
}
