/*
 * Wraps a native handle object whose integer value and shared-memory name live on the native side
 * and are fetched or stored on every property access. The public constructors create a native
 * object and own it, while wrappers built from an existing pointer may only borrow it. Equality
 * and hashing compare HandleValue.
 */
namespace LansaNix {
using System;
using System.Runtime.InteropServices;

public class SolrovioHandle : IEquatable<SolrovioHandle>, IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;
  
  /// <summary>
  /// ViewListenerBase passes false here for the handles it gives to callbacks, so their Dispose
  /// never deletes the native object.
  /// </summary>
  internal SolrovioHandle(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SolrovioHandle() : this(LansaNix_NativePINVOKE.new_SolrovioHandle__SWIG_0(), true) {
  }

  public SolrovioHandle(int handle) : this(LansaNix_NativePINVOKE.new_SolrovioHandle__SWIG_1(handle), true) {
  }

  public SolrovioHandle(string sharedMemoryName) : this(LansaNix_NativePINVOKE.new_SolrovioHandle__SWIG_2(sharedMemoryName), true) {
  }

  public SolrovioHandle(int handle, string sharedMemoryName) : this(LansaNix_NativePINVOKE.new_SolrovioHandle__SWIG_3(handle, sharedMemoryName), true) {
  }

  public int HandleValue {
    set {
      LansaNix_NativePINVOKE.SolrovioHandle_HandleValue_set(swigCPtr, value);
    } 
    get {
      int ret = LansaNix_NativePINVOKE.SolrovioHandle_HandleValue_get(swigCPtr);
      return ret;
    } 
  }

  public string SharedMemoryName {
    set {
      LansaNix_NativePINVOKE.SolrovioHandle_SharedMemoryName_set(swigCPtr, value);
    } 
    get {
      string ret = LansaNix_NativePINVOKE.SolrovioHandle_SharedMemoryName_get(swigCPtr);
      return ret;
    } 
  }

  internal static HandleRef getCPtr(SolrovioHandle obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~SolrovioHandle() {
    Dispose();
  }

  /// <summary>
  /// Ownership is cleared before the delete, so a repeat call, including the finalizer's, deletes
  /// at most once; the pointer is then zeroed.
  /// </summary>
  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          LansaNix_NativePINVOKE.delete_SolrovioHandle(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// Setting HandleValue changes the hash code, so don't set it while the wrapper is a key in a
  /// hash collection.
  /// </summary>
  public override int GetHashCode() {
    return HandleValue;
  }

  public override bool Equals(object obj) {
    SolrovioHandle other = obj as SolrovioHandle;
    if (other == null)
      return false;

    return Equals(other);
  }

  /// <summary>
  /// Wrappers of different native objects compare equal when their handle values match.
  /// </summary>
  public bool Equals(SolrovioHandle other) {
    if (ReferenceEquals(other, null))
      return false;

    return HandleValue == other.HandleValue;
  }
}

}
