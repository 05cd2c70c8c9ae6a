/*
 * Holds browser-wide settings in a native object and exposes each setting as a property whose
 * getter and setter call straight through to native code. Nothing is cached on the managed side,
 * so every read reflects the current native value. Only code in this assembly can construct an
 * instance, and the path-like string settings are internal too, while the flags and the debugger
 * port are public. Dispose deletes the native object when this wrapper owns it, and the finalizer
 * calls the same Dispose.
 */
namespace LansaNix {
using System;
using System.Runtime.InteropServices;

public class SystemSettingsBase : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;
  
  /// <summary>
  /// The internal default constructor passes ownership true. With false, Dispose only forgets the
  /// pointer and leaves the native object in place.
  /// </summary>
  internal SystemSettingsBase(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal SystemSettingsBase() : this(LansaNix_NativePINVOKE.new_SystemSettingsBase(), true) {
  }

  /// <summary>
  /// String getters pass the native return value through SWIGWStringHelper.CreateWString before
  /// returning it, while setters hand the managed string to native code directly. Every string
  /// property below follows the same pairing.
  /// </summary>
  internal string HostDirectory {
    set {
      LansaNix_NativePINVOKE.SystemSettingsBase_HostDirectory_set(swigCPtr, value);
    } 
    get {
      string ret = LansaNix_NativePINVOKE.SWIGWStringHelper.CreateWString( LansaNix_NativePINVOKE.SystemSettingsBase_HostDirectory_get(swigCPtr));
      return ret;
    } 
  }

  public bool EnableProxy {
    set {
      LansaNix_NativePINVOKE.SystemSettingsBase_EnableProxy_set(swigCPtr, value);
    } 
    get {
      bool ret = LansaNix_NativePINVOKE.SystemSettingsBase_EnableProxy_get(swigCPtr);
      return ret;
    } 
  }

  public bool AllowCookies {
    set {
      LansaNix_NativePINVOKE.SystemSettingsBase_AllowCookies_set(swigCPtr, value);
    } 
    get {
      bool ret = LansaNix_NativePINVOKE.SystemSettingsBase_AllowCookies_get(swigCPtr);
      return ret;
    } 
  }

  internal string CookiesResource {
    set {
      LansaNix_NativePINVOKE.SystemSettingsBase_CookiesResource_set(swigCPtr, value);
    } 
    get {
      string ret = LansaNix_NativePINVOKE.SWIGWStringHelper.CreateWString( LansaNix_NativePINVOKE.SystemSettingsBase_CookiesResource_get(swigCPtr));
      return ret;
    } 
  }

  internal string CachePath {
    set {
      LansaNix_NativePINVOKE.SystemSettingsBase_CachePath_set(swigCPtr, value);
    } 
    get {
      string ret = LansaNix_NativePINVOKE.SWIGWStringHelper.CreateWString( LansaNix_NativePINVOKE.SystemSettingsBase_CachePath_get(swigCPtr));
      return ret;
    } 
  }

  internal string HTML5LocalStoragePath {
    set {
      LansaNix_NativePINVOKE.SystemSettingsBase_HTML5LocalStoragePath_set(swigCPtr, value);
    } 
    get {
      string ret = LansaNix_NativePINVOKE.SWIGWStringHelper.CreateWString( LansaNix_NativePINVOKE.SystemSettingsBase_HTML5LocalStoragePath_get(swigCPtr));
      return ret;
    } 
  }

  public bool ForceDisablePluginFullscreen {
    set {
      LansaNix_NativePINVOKE.SystemSettingsBase_ForceDisablePluginFullscreen_set(swigCPtr, value);
    } 
    get {
      bool ret = LansaNix_NativePINVOKE.SystemSettingsBase_ForceDisablePluginFullscreen_get(swigCPtr);
      return ret;
    } 
  }

  public bool DisableWebSecurity {
    set {
      LansaNix_NativePINVOKE.SystemSettingsBase_DisableWebSecurity_set(swigCPtr, value);
    } 
    get {
      bool ret = LansaNix_NativePINVOKE.SystemSettingsBase_DisableWebSecurity_get(swigCPtr);
      return ret;
    } 
  }

  /// <summary>
  /// The value is forwarded as given; no port range check happens on this side.
  /// </summary>
  public int DebuggerPort {
    set {
      LansaNix_NativePINVOKE.SystemSettingsBase_DebuggerPort_set(swigCPtr, value);
    } 
    get {
      int ret = LansaNix_NativePINVOKE.SystemSettingsBase_DebuggerPort_get(swigCPtr);
      return ret;
    } 
  }

  public bool WriteMinidumps {
    set {
      LansaNix_NativePINVOKE.SystemSettingsBase_WriteMinidumps_set(swigCPtr, value);
    } 
    get {
      bool ret = LansaNix_NativePINVOKE.SystemSettingsBase_WriteMinidumps_get(swigCPtr);
      return ret;
    } 
  }

  internal string MinidumpFolder {
    set {
      LansaNix_NativePINVOKE.SystemSettingsBase_MinidumpFolder_set(swigCPtr, value);
    } 
    get {
      string ret = LansaNix_NativePINVOKE.SWIGWStringHelper.CreateWString( LansaNix_NativePINVOKE.SystemSettingsBase_MinidumpFolder_get(swigCPtr));
      return ret;
    } 
  }

  /// <summary>
  /// Returns a zero HandleRef for null, so native code receives a null pointer instead of the call
  /// failing on the managed side.
  /// </summary>
  internal static HandleRef getCPtr(SystemSettingsBase obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~SystemSettingsBase() {
    Dispose();
  }

  /// <summary>
  /// Ownership is cleared before the native delete, so repeated calls, including the one from the
  /// finalizer, delete at most once. The pointer is then zeroed and finalization suppressed, all
  /// under a lock on this object.
  /// </summary>
  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          LansaNix_NativePINVOKE.delete_SystemSettingsBase(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }
}

}
