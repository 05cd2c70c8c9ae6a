/*
 * Extends the settings base class with setters for five path-like string options, each forwarded
 * to a native SetX function on the derived pointer. One native object is seen through two
 * pointers: the base class gets it converted to the base type, and this class keeps the derived
 * one. The hiding properties read through the base and write through the derived setters. Disposal
 * deletes the native object once, through the derived delete function, and then lets the base
 * clear its own handle.
 */
namespace LansaNix {
  using System;
  using System.Runtime.InteropServices;

public class SystemSettings : SystemSettingsBase {
  private HandleRef swigCPtr;

  /// <summary>
  /// Both pointers refer to the same native object, and the base receives the same ownership flag
  /// as this class.
  /// </summary>
  internal SystemSettings(IntPtr cPtr, bool cMemoryOwn) : base(LansaNix_NativePINVOKE.SystemSettings_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Hides the base property: writes go through SetHostDirectory on the derived pointer and reads
  /// come from the base property, and the other four properties follow the same pattern.
  /// </summary>
  public new string HostDirectory {
    set {
      SetHostDirectory(value);
    } get {
      return base.HostDirectory;
    } 
  }

  public new string CookiesResource {
    set {
      SetCookiesResource(value);
    } get {
      return base.CookiesResource;
    } 
  }

  public new string CachePath {
    set {
      SetCachePath(value);
    } get {
      return base.CachePath;
    } 
  }

  public new string HTML5LocalStoragePath {
    set {
      SetHTML5LocalStoragePath(value);
    } get {
      return base.HTML5LocalStoragePath;
    } 
  }

  public new string MinidumpFolder {
    set {
      SetMinidumpFolder(value);
    } get {
      return base.MinidumpFolder;
    } 
  }

  public SystemSettings() : this(LansaNix_NativePINVOKE.new_SystemSettings__SWIG_0(), true) {
  }

  /// <summary>
  /// Passes every argument straight to the native constructor; the resulting object is owned by
  /// this wrapper.
  /// </summary>
  public SystemSettings(string hostDirectory, bool enableProxy, bool allowCookies, string cookiesResource, string cachePath, string html5LocalStoragePath, bool forceDisablePluginFullscreen, bool disableWebSecurity, int debuggerPort, bool writeMinidumps, string minidumpFolder) : this(LansaNix_NativePINVOKE.new_SystemSettings__SWIG_1(hostDirectory, enableProxy, allowCookies, cookiesResource, cachePath, html5LocalStoragePath, forceDisablePluginFullscreen, disableWebSecurity, debuggerPort, writeMinidumps, minidumpFolder), true) {
  }

  internal static HandleRef getCPtr(SystemSettings obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~SystemSettings() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        // swigCMemOwn is the base's protected field, so clearing it here makes the base.Dispose
        // call below skip its own delete and only zero its handle, which keeps the native object
        // from being freed twice.
        if (swigCMemOwn) {
          swigCMemOwn = false;
          LansaNix_NativePINVOKE.delete_SystemSettings(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    base.Dispose();
    }
  }

  public void SetHostDirectory(string value) {
    LansaNix_NativePINVOKE.SystemSettings_SetHostDirectory(swigCPtr, value);
  }

  public void SetCookiesResource(string value) {
    LansaNix_NativePINVOKE.SystemSettings_SetCookiesResource(swigCPtr, value);
  }

  public void SetCachePath(string value) {
    LansaNix_NativePINVOKE.SystemSettings_SetCachePath(swigCPtr, value);
  }

  public void SetHTML5LocalStoragePath(string value) {
    LansaNix_NativePINVOKE.SystemSettings_SetHTML5LocalStoragePath(swigCPtr, value);
  }

  public void SetMinidumpFolder(string value) {
    LansaNix_NativePINVOKE.SystemSettings_SetMinidumpFolder(swigCPtr, value);
  }
}
}
