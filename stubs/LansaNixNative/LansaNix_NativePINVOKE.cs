// Stand-in for the native HTML UI engine (the LansaNix_Native library): managed, objects in a table behind counter-made pointers; only file:// pages load, nothing is drawn, no script runs.
namespace LansaNix {
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;

internal class LansaNix_NativePINVOKE {
  private class Obj : Dictionary<string, object> {
    public Obj() { }
    public Obj(Obj copy) : base(copy) { }
  }

  private static readonly Dictionary<IntPtr, Obj> table = new Dictionary<IntPtr, Obj>();
  private static readonly Dictionary<string, IntPtr> wide = new Dictionary<string, IntPtr>();
  private static long counter;

  /// <summary>
  /// The licence check accepts no key. Only a test, on its own thread, may set this to have
  /// InitializeUISystem create a system anyway.
  /// </summary>
  [ThreadStatic] internal static bool TestAllowSystem;

  /// <summary>
  /// Pointers here are counter values used as table keys, not addresses of native objects as in a
  /// SWIG module over a native library, so reading memory through them with Marshal would fail.
  /// </summary>
  private static IntPtr New(Obj o) { IntPtr p = new IntPtr(Interlocked.Increment(ref counter)); lock (table) table[p] = o; return p; }
  private static IntPtr New() => New(new Obj());
  private static Obj O(IntPtr p) { Obj o; lock (table) table.TryGetValue(p, out o); return o; }
  private static T G<T>(IntPtr p, string k) { Obj o = O(p); object v; return o != null && o.TryGetValue(k, out v) ? (T)v : default(T); }
  private static T G<T>(HandleRef h, string k) => G<T>(h.Handle, k);
  private static void S(HandleRef h, string k, object v) => O(h.Handle)[k] = v;
  private static void Del(IntPtr p) { lock (table) table.Remove(p); }
  private static void Del(HandleRef h) => Del(h.Handle);

  private static IntPtr W(string s) {
    if (s == null) return IntPtr.Zero;
    lock (table) { IntPtr p; if (!wide.TryGetValue(s, out p)) wide[s] = p = New(new Obj { { "s", s } }); return p; }
  }

  /// <summary>
  /// Calls director slot `slot` of a listener, if connected. Returns the slot's result, or null.
  /// </summary>
  private static object Call(IntPtr target, int slot, params object[] args) {
    Delegate[] d = G<Delegate[]>(target, "d");
    if (d == null || slot >= d.Length || d[slot] == null) return null;
    try { return d[slot].DynamicInvoke(args); } catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); return null; }
  }

  private static void Log(IntPtr handler, int minSeverity, Severity severity, string message) {
    if ((int)severity >= minSeverity) Call(handler, 0, (int)severity, message);
  }

  private static void Post(IntPtr view, Action a) => G<Queue<Action>>(view, "q").Enqueue(a);

  internal class SWIGPendingException {
    [ThreadStatic] private static Exception pending;
    internal static bool Pending => pending != null;
    internal static void Set(Exception e) => pending = e;
    internal static Exception Retrieve() { Exception e = pending; pending = null; return e; }
  }

  internal class SWIGWStringHelper {
    /// <summary>
    /// SWIG's generated helper reads a native UTF-16 string at the address with
    /// Marshal.PtrToStringUni, but this stub looks the pointer up in the table instead. Only
    /// pointers made by W give text here, and any other pointer gives null.
    /// </summary>
    internal static string CreateWString(IntPtr p) => G<string>(p, "s");
  }

  internal class SolrovioWCharArrayToStringArrayHelper {
    internal static string[] Convert(IntPtr p, int length) { string[] r = new string[length]; Array.Copy(G<string[]>(p, "a"), r, length); return r; }
  }

  private static void Missing(string name) => SWIGPendingException.Set(new ArgumentNullException(name));

  // The system: refused without a key, its views' queued work run by Update.
  internal static IntPtr InitializeUISystem__SWIG_0(string licenseKey, HandleRef settings, HandleRef listener, int logSeverity, HandleRef logHandler, HandleRef fileHandler) {
    if (settings.Handle == IntPtr.Zero) { Missing("settings"); return IntPtr.Zero; }
    if (!TestAllowSystem) {
      Log(logHandler.Handle, logSeverity, Severity.Error, "UI system refused: invalid licence key");
      IntPtr error = New(new Obj { { "ErrorCode", (int)SystemErrorType.SE_InvalidKey }, { "Error", "invalid licence key" } });
      try { Call(listener.Handle, 0, error); } finally { Del(error); }
      return IntPtr.Zero;
    }
    return New(new Obj { { "listener", listener.Handle }, { "log", logHandler.Handle }, { "sev", logSeverity }, { "files", fileHandler.Handle }, { "views", new List<IntPtr>() } });
  }
  internal static IntPtr InitializeUISystem__SWIG_1(string licenseKey, HandleRef settings, HandleRef listener, int logSeverity, HandleRef logHandler) => InitializeUISystem__SWIG_0(licenseKey, settings, listener, logSeverity, logHandler, new HandleRef(null, IntPtr.Zero));
  internal static void delete_UISystem(HandleRef p) => Del(p);
  internal static void UISystem_FetchSurfaces(HandleRef p) { }

  internal static bool UISystem_Uninitialize(HandleRef p) {
    foreach (IntPtr v in G<List<IntPtr>>(p, "views").ToArray()) Destroy(v);
    return true;
  }

  /// <summary>
  /// Each view runs the work queued before this call, in order.
  /// </summary>
  internal static void UISystem_Update(HandleRef p) {
    foreach (IntPtr v in G<List<IntPtr>>(p, "views").ToArray()) {
      Queue<Action> q = G<Queue<Action>>(v, "q");
      for (int n = q.Count; n > 0 && q.Count > 0; n--) q.Dequeue()();
    }
  }

  internal static void UISystem_CreateView__SWIG_0(HandleRef p, HandleRef info, string path, HandleRef listener) {
    if (info.Handle == IntPtr.Zero) { Missing("info"); return; }
    Obj v = new Obj(O(info.Handle));
    v["type"] = Call(listener.Handle, 1) ?? G<int>(listener, "type");
    v["sys"] = p.Handle; v["listener"] = listener.Handle; v["q"] = new Queue<Action>();
    v["back"] = new List<string>(); v["fwd"] = new List<string>(); v["bindings"] = new List<IntPtr>();
    IntPtr view = New(v);
    G<List<IntPtr>>(p, "views").Add(view);
    Post(view, () => Call(listener.Handle, 2, view));
    Load(view, path, true);
  }
  internal static void UISystem_CreateView__SWIG_1(HandleRef p, HandleRef info, string path, HandleRef listener, string scriptToExecute) => UISystem_CreateView__SWIG_0(p, info, path, listener);

  /// <summary>
  /// Queues one page load: start loading, the URL request when intercepted (allow, deny or
  /// redirect; no answer denies), navigate, finish (then ready for bindings) or fail, stop loading.
  /// </summary>
  private static void Load(IntPtr view, string url, bool newEntry) {
    Obj v = O(view);
    IntPtr l = (IntPtr)v["listener"];
    v["requested"] = url;
    Post(view, () => {
      Call(l, 9);
      string error = null;
      if (G<bool>(view, "intercept")) {
        Obj response = new Obj();
        IntPtr rp = New(response);
        try { Call(l, 6, url, rp); } finally { Del(rp); }
        object answer;
        response.TryGetValue("answer", out answer);
        if ("redirect".Equals(answer)) url = (string)response["url"];
        else if (!"allow".Equals(answer)) error = "request denied";
      }
      if (error == null) { Call(l, 11, url); error = Read(v, url); }
      if (error == null) {
        if (newEntry && v.ContainsKey("path")) { ((List<string>)v["back"]).Add((string)v["path"]); ((List<string>)v["fwd"]).Clear(); }
        v["path"] = v["loaded"] = url;
        Call(l, 4, 0, url, true);
        Call(l, 7, 0, url, true);
      } else {
        v["failed"] = url;
        Obj s = O((IntPtr)v["sys"]);
        Log((IntPtr)s["log"], (int)s["sev"], Severity.Warning, "load failed: " + url + ": " + error);
        Call(l, 5, 0, url, true, error);
      }
      Call(l, 10);
    });
  }

  private static string Read(Obj v, string url) {
    if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return "no network: only file:// pages load";
    string file = new Uri(url).LocalPath;
    if (!File.Exists(file)) return "file not found: " + file;
    v["document"] = File.ReadAllText(file);
    return null;
  }

  private static void Destroy(IntPtr view) {
    G<List<IntPtr>>(G<IntPtr>(view, "sys"), "views").Remove(view);
    G<Queue<Action>>(view, "q").Clear();
  }

  private static void Walk(HandleRef p, string from, string to) {
    List<string> source = G<List<string>>(p, from), target = G<List<string>>(p, to);
    if (source.Count == 0) return;
    string page = source[source.Count - 1];
    source.RemoveAt(source.Count - 1);
    target.Add(G<string>(p, "path"));
    Load(p.Handle, page, false);
  }

  // Listeners: their kind, and the director delegates each connects.
  internal static IntPtr new_ViewListenerBase() => New(new Obj { { "type", (int)ViewType.VWT_UIView } });
  internal static IntPtr new_BrowserViewListenerBase() => New(new Obj { { "type", (int)ViewType.VWT_BrowserView } });
  internal static IntPtr new_BrowserViewListener() => new_BrowserViewListenerBase();
  internal static void delete_BrowserViewListenerBase(HandleRef p) => Del(p);
  internal static void delete_BrowserViewListener(HandleRef p) => Del(p);
  internal static IntPtr BrowserViewListenerBase_SWIGUpcast(IntPtr p) => p;
  internal static IntPtr BrowserViewListener_SWIGUpcast(IntPtr p) => p;
  internal static void ViewListenerBase_director_connect(HandleRef p, params Delegate[] d) => S(p, "d", d);
  internal static void BrowserViewListenerBase_director_connect(HandleRef p, params Delegate[] d) => S(p, "d", d);
  internal static void BrowserViewListener_director_connect(HandleRef p, params Delegate[] d) => S(p, "d", d);
  internal static int ViewListenerBase_GetViewListenerType(HandleRef p) => G<int>(p, "type");
  internal static int BrowserViewListener_GetViewListenerType(HandleRef p) => G<int>(p, "type");
  internal static int BrowserViewListener_GetViewListenerTypeSwigExplicitBrowserViewListener(HandleRef p) => G<int>(p, "type");
  internal static void BrowserViewListener_CreateSurface(HandleRef p, bool sharedMemory, uint width, uint height, HandleRef response) { }
  internal static void BrowserViewListener_DestroySurface(HandleRef p, HandleRef surface, bool usesSharedMemory) { if (surface.Handle == IntPtr.Zero) Missing("surface"); }
  internal static IntPtr new_EventListener() => New();
  internal static void delete_EventListener(HandleRef p) => Del(p);
  internal static void EventListener_director_connect(HandleRef p, params Delegate[] d) => S(p, "d", d);
  internal static IntPtr new_ILogHandler() => New();
  internal static void delete_ILogHandler(HandleRef p) => Del(p);
  internal static void ILogHandler_director_connect(HandleRef p, params Delegate[] d) => S(p, "d", d);
  internal static IntPtr new_FileHandler() => New();
  internal static void delete_FileHandler(HandleRef p) => Del(p);

  // Views.
  internal static void delete_View(HandleRef p) => Del(p);
  internal static void delete_BrowserView(HandleRef p) => Del(p);
  internal static IntPtr BrowserView_SWIGUpcast(IntPtr p) => p;
  internal static int View_GetViewType(HandleRef p) => G<int>(p, "type");
  internal static int BrowserView_GetViewType(HandleRef p) => G<int>(p, "type");
  internal static void View_Destroy(HandleRef p) => Destroy(p.Handle);
  internal static void View_Load(HandleRef p, string path) => Load(p.Handle, path, true);
  internal static void View_Reload(HandleRef p, bool ignoreCache) => Load(p.Handle, G<string>(p, "path") ?? G<string>(p, "requested"), false);
  internal static void BrowserView_GoBack(HandleRef p) => Walk(p, "back", "fwd");
  internal static void BrowserView_GoForward(HandleRef p) => Walk(p, "fwd", "back");
  internal static void BrowserView_GetHistory(HandleRef p) {
    string[] back = G<List<string>>(p, "back").ToArray(), fwd = G<List<string>>(p, "fwd").ToArray();
    Array.Reverse(fwd);
    Post(p.Handle, () => {
      IntPtr a = New(new Obj { { "a", back } }), b = New(new Obj { { "a", fwd } });
      try { Call(G<IntPtr>(p, "listener"), 25, a, (uint)back.Length, b, (uint)fwd.Length); } finally { Del(a); Del(b); }
    });
  }
  internal static IntPtr View_GetCurentViewPath(HandleRef p) => W(G<string>(p, "path"));
  internal static IntPtr View_GetLastRequestedPath(HandleRef p) => W(G<string>(p, "requested"));
  internal static IntPtr View_GetLastLoadedPath(HandleRef p) => W(G<string>(p, "loaded"));
  internal static IntPtr View_GetLastFailedPath(HandleRef p) => W(G<string>(p, "failed"));
  internal static void View_InterceptURLRequests(HandleRef p, bool intercept) => S(p, "intercept", intercept);
  internal static uint View_GetId(HandleRef p) => (uint)p.Handle.ToInt64();
  internal static IntPtr View_GetBinder(HandleRef p) { if (G<IntPtr>(p, "binder") == IntPtr.Zero) S(p, "binder", New()); return G<IntPtr>(p, "binder"); }
  internal static void delete_DotNetBinder(HandleRef p) => Del(p);
  internal static int View_GetWidth(HandleRef p) => G<int>(p, "Width");
  internal static int View_GetHeight(HandleRef p) => G<int>(p, "Height");
  internal static void View_Resize(HandleRef p, uint width, uint height) { S(p, "Width", (int)width); S(p, "Height", (int)height); }
  internal static void View_SetFocus(HandleRef p) => S(p, "focus", true);
  internal static void View_KillFocus(HandleRef p) => S(p, "focus", false);
  internal static bool View_IsTransparent(HandleRef p) => G<bool>(p, "IsTransparent");
  internal static bool View_SupportsClickThrough(HandleRef p) => G<bool>(p, "SupportClickThrough");
  internal static bool View_UsesSharedMemory(HandleRef p) => G<bool>(p, "UsesSharedMemory");
  internal static bool View_IsOnDemand(HandleRef p) => G<bool>(p, "IsOnDemand");
  internal static void View_SetClickThroughAlphaThreshold(HandleRef p, float threshold) => S(p, "ClickThroughAlphaThreshold", threshold);
  internal static float View_GetClickThroughAlphaThreshold(HandleRef p) => G<float>(p, "ClickThroughAlphaThreshold");
  internal static void View_SetTargetFramerate(HandleRef p, int target) => S(p, "TargetFrameRate", target);
  internal static int View_GetTargetFramerate(HandleRef p) => G<int>(p, "TargetFrameRate");
  internal static void View_IssueMouseOnUIQuery(HandleRef p, float normX, float normY) => S(p, "query", normX >= 0 && normX <= 1 && normY >= 0 && normY <= 1);
  internal static void View_FetchMouseOnUIQuery(HandleRef p) => S(p, "onView", G<bool>(p, "query"));
  internal static bool View_IsMouseOnView(HandleRef p) => G<bool>(p, "onView");

  // Input reaches no page content, since no script runs and nothing is laid out.
  internal static void View_MouseEvent(HandleRef p, HandleRef data) { if (data.Handle == IntPtr.Zero) Missing("arg0"); }
  internal static void View_KeyEvent(HandleRef p, HandleRef data) { if (data.Handle == IntPtr.Zero) Missing("arg0"); }
  internal static void View_TouchEvent(HandleRef p, HandleRef events, uint count) { }
  internal static void View_MouseActivate(HandleRef p) { }
  internal static void View_ExecuteScript(HandleRef p, string script) { }
  internal static void View_DownloadUrl(HandleRef p, string path) { }
  internal static void View_ReplyToJavaScriptMessage(HandleRef p, bool success, string userInput) { }
  internal static void View_AuthCredentialsResponse(HandleRef p, string username, string password, bool success) { }
  internal static void View_SetScriptError(HandleRef p, int error, string message) { S(p, "scriptError", error); S(p, "scriptErrorMessage", message); }
  internal static void View_IMEActivate(HandleRef p, bool active) => S(p, "ime", active);
  internal static bool View_IMEIsActive(HandleRef p) => G<bool>(p, "ime");
  internal static bool View_IMESetComposition(HandleRef p, string composition, uint cursorPos, uint targetStart, uint targetEnd) => G<bool>(p, "ime");
  internal static bool View_IMEConfirmComposition(HandleRef p, string composition) => G<bool>(p, "ime");
  internal static bool View_IMECancelComposition(HandleRef p) => G<bool>(p, "ime");

  // Frames of on-demand views: requested, then fetched; nothing is drawn.
  internal static int View_RequestFrame__SWIG_0(HandleRef p) {
    if (!G<bool>(p, "IsOnDemand")) return (int)ViewErrorType.VE_InvalidCall;
    if (G<bool>(p, "frame")) return (int)ViewErrorType.VE_FrameAlreadyInFlight;
    S(p, "frame", true);
    return (int)ViewErrorType.VE_Success;
  }
  internal static int View_RequestFrame__SWIG_1(HandleRef p, double timeSinceArbitraryMoment) => View_RequestFrame__SWIG_0(p);
  internal static int View_PeekFrameReady(HandleRef p) => (int)(G<bool>(p, "frame") ? ViewErrorType.VE_Success : ViewErrorType.VE_FrameNotRequeted);
  internal static int View_FetchSurface(HandleRef p) { int r = View_PeekFrameReady(p); S(p, "frame", false); return r; }
  internal static int View_DrawSurface(HandleRef p) => (int)ViewErrorType.VE_Success;
  internal static void View_Redraw(HandleRef p) { }

  // Bindings: managed callbacks by name; TriggerEvent calls each event bound to the name.
  private static IntPtr Bind(HandleRef p, string name, Binding.ManagedCallback callback, int id, bool isEvent) {
    IntPtr b = New(new Obj { { "name", name }, { "cb", callback }, { "id", id }, { "event", isEvent } });
    G<List<IntPtr>>(p, "bindings").Add(b);
    return b;
  }
  private static void Unbind(HandleRef p, IntPtr b) { G<List<IntPtr>>(p, "bindings").Remove(b); Del(b); }
  internal static IntPtr View_BindCallImpl(HandleRef p, string name, Binding.ManagedCallback callback, int id) => Bind(p, name, callback, id, false);
  internal static IntPtr View_RegisterForEventImpl(HandleRef p, string name, Binding.ManagedCallback callback, int id) => Bind(p, name, callback, id, true);
  internal static void View_UnregisterFromEvent(HandleRef p, IntPtr handle) => Unbind(p, handle);
  internal static void View_UnbindCall(HandleRef p, IntPtr handle) => Unbind(p, handle);
  internal static void View_UnbindObject(HandleRef p, IntPtr handle) => Unbind(p, handle);
  internal static void View_TriggerEvent(HandleRef p, string eventName) {
    foreach (IntPtr b in G<List<IntPtr>>(p, "bindings").ToArray()) {
      if (!G<bool>(b, "event") || G<string>(b, "name") != eventName) continue;
      IntPtr args = New(new Obj { { "args", new object[0] } });
      try { G<Binding.ManagedCallback>(b, "cb")(args, G<int>(b, "id")); } finally { Del(args); }
    }
  }
  internal static int CallbackArguments_GetType(HandleRef p, int i) {
    object v = G<object[]>(p, "args")[i];
    return (int)(v == null ? Binding.ValueType.Null : v is bool ? Binding.ValueType.Boolean : v is string ? Binding.ValueType.String : Binding.ValueType.Number);
  }
  internal static bool CallbackArguments_GetBoolean(HandleRef p, int i) => (bool)G<object[]>(p, "args")[i];
  internal static double CallbackArguments_GetNumber(HandleRef p, int i) => System.Convert.ToDouble(G<object[]>(p, "args")[i]);
  internal static string CallbackArguments_GetString(HandleRef p, int i) => (string)G<object[]>(p, "args")[i];

  // Answers and records: stored values.
  internal static void delete_URLResponse(HandleRef p) => Del(p);
  internal static void URLResponse_AllowRequest(HandleRef p) => S(p, "answer", "allow");
  internal static void URLResponse_DenyRequest(HandleRef p) => S(p, "answer", "deny");
  internal static void URLResponse_RedirectRequest(HandleRef p, string newURL) { S(p, "answer", "redirect"); S(p, "url", newURL); }
  internal static void delete_CertificateErrorResponse(HandleRef p) => Del(p);
  internal static void CertificateErrorResponse_ContinueRequest(HandleRef p) => S(p, "answer", "continue");
  internal static void CertificateErrorResponse_CancelRequest(HandleRef p) => S(p, "answer", "cancel");
  internal static void delete_ResourceResponse(HandleRef p) { Marshal.FreeHGlobal(G<IntPtr>(p, "buffer")); Del(p); }
  internal static IntPtr ResourceResponse_GetBuffer(HandleRef p, uint size) { Marshal.FreeHGlobal(G<IntPtr>(p, "buffer")); S(p, "buffer", Marshal.AllocHGlobal((int)size)); return G<IntPtr>(p, "buffer"); }
  internal static void ResourceResponse_SignalSuccess(HandleRef p) => S(p, "answer", "success");
  internal static void ResourceResponse_SignalFailure(HandleRef p) => S(p, "answer", "failure");
  internal static void delete_SurfaceResponse(HandleRef p) => Del(p);
  internal static void delete_MediaStreamRequest(HandleRef p) => Del(p);
  internal static void delete_ViewError(HandleRef p) => Del(p);
  internal static int ViewError_ErrorCode_get(HandleRef p) => G<int>(p, "ErrorCode");
  internal static string ViewError_Error_get(HandleRef p) => G<string>(p, "Error");
  internal static IntPtr new_SystemError() => New();
  internal static void delete_SystemError(HandleRef p) => Del(p);
  internal static int SystemError_ErrorCode_get(HandleRef p) => G<int>(p, "ErrorCode");
  internal static void SystemError_ErrorCode_set(HandleRef p, int v) => S(p, "ErrorCode", v);
  internal static string SystemError_Error_get(HandleRef p) => G<string>(p, "Error");
  internal static void SystemError_Error_set(HandleRef p, string v) => S(p, "Error", v);
  internal static IntPtr new_MouseEventData() => New();
  internal static void delete_MouseEventData(HandleRef p) => Del(p);
  internal static IntPtr new_KeyEventData() => New();
  internal static void delete_KeyEventData(HandleRef p) => Del(p);

  internal static IntPtr new_ViewInfo() => New(new Obj { { "Width", 512 }, { "Height", 512 }, { "TargetFrameRate", 60 } });
  internal static void delete_ViewInfo(HandleRef p) => Del(p);
  internal static int ViewInfo_Width_get(HandleRef p) => G<int>(p, "Width");
  internal static void ViewInfo_Width_set(HandleRef p, int v) => S(p, "Width", v);
  internal static int ViewInfo_Height_get(HandleRef p) => G<int>(p, "Height");
  internal static void ViewInfo_Height_set(HandleRef p, int v) => S(p, "Height", v);
  internal static bool ViewInfo_IsTransparent_get(HandleRef p) => G<bool>(p, "IsTransparent");
  internal static void ViewInfo_IsTransparent_set(HandleRef p, bool v) => S(p, "IsTransparent", v);

  // System settings: stored; the string fields come back as wide strings.
  internal static IntPtr new_SystemSettingsBase() => New(new Obj { { "AllowCookies", true }, { "DebuggerPort", -1 } });
  internal static IntPtr new_SystemSettings__SWIG_0() => new_SystemSettingsBase();
  internal static IntPtr new_SystemSettings__SWIG_1(string hostDirectory, bool enableProxy, bool allowCookies, string cookiesResource, string cachePath, string html5LocalStoragePath, bool forceDisablePluginFullscreen, bool disableWebSecurity, int debuggerPort, bool writeMinidumps, string minidumpFolder) {
    return New(new Obj { { "HostDirectory", hostDirectory }, { "EnableProxy", enableProxy }, { "AllowCookies", allowCookies }, { "CookiesResource", cookiesResource }, { "CachePath", cachePath }, { "HTML5LocalStoragePath", html5LocalStoragePath }, { "ForceDisablePluginFullscreen", forceDisablePluginFullscreen }, { "DisableWebSecurity", disableWebSecurity }, { "DebuggerPort", debuggerPort }, { "WriteMinidumps", writeMinidumps }, { "MinidumpFolder", minidumpFolder } });
  }
  internal static void delete_SystemSettingsBase(HandleRef p) => Del(p);
  internal static void delete_SystemSettings(HandleRef p) => Del(p);
  internal static IntPtr SystemSettings_SWIGUpcast(IntPtr p) => p;
  internal static void SystemSettings_SetHostDirectory(HandleRef p, string v) => S(p, "HostDirectory", v);
  internal static void SystemSettings_SetCookiesResource(HandleRef p, string v) => S(p, "CookiesResource", v);
  internal static void SystemSettings_SetCachePath(HandleRef p, string v) => S(p, "CachePath", v);
  internal static void SystemSettings_SetHTML5LocalStoragePath(HandleRef p, string v) => S(p, "HTML5LocalStoragePath", v);
  internal static void SystemSettings_SetMinidumpFolder(HandleRef p, string v) => S(p, "MinidumpFolder", v);
  internal static void SystemSettingsBase_HostDirectory_set(HandleRef p, string v) => S(p, "HostDirectory", v);
  internal static IntPtr SystemSettingsBase_HostDirectory_get(HandleRef p) => W(G<string>(p, "HostDirectory"));
  internal static void SystemSettingsBase_CookiesResource_set(HandleRef p, string v) => S(p, "CookiesResource", v);
  internal static IntPtr SystemSettingsBase_CookiesResource_get(HandleRef p) => W(G<string>(p, "CookiesResource"));
  internal static void SystemSettingsBase_CachePath_set(HandleRef p, string v) => S(p, "CachePath", v);
  internal static IntPtr SystemSettingsBase_CachePath_get(HandleRef p) => W(G<string>(p, "CachePath"));
  internal static void SystemSettingsBase_HTML5LocalStoragePath_set(HandleRef p, string v) => S(p, "HTML5LocalStoragePath", v);
  internal static IntPtr SystemSettingsBase_HTML5LocalStoragePath_get(HandleRef p) => W(G<string>(p, "HTML5LocalStoragePath"));
  internal static void SystemSettingsBase_MinidumpFolder_set(HandleRef p, string v) => S(p, "MinidumpFolder", v);
  internal static IntPtr SystemSettingsBase_MinidumpFolder_get(HandleRef p) => W(G<string>(p, "MinidumpFolder"));
  internal static void SystemSettingsBase_EnableProxy_set(HandleRef p, bool v) => S(p, "EnableProxy", v);
  internal static bool SystemSettingsBase_EnableProxy_get(HandleRef p) => G<bool>(p, "EnableProxy");
  internal static void SystemSettingsBase_AllowCookies_set(HandleRef p, bool v) => S(p, "AllowCookies", v);
  internal static bool SystemSettingsBase_AllowCookies_get(HandleRef p) => G<bool>(p, "AllowCookies");
  internal static void SystemSettingsBase_ForceDisablePluginFullscreen_set(HandleRef p, bool v) => S(p, "ForceDisablePluginFullscreen", v);
  internal static bool SystemSettingsBase_ForceDisablePluginFullscreen_get(HandleRef p) => G<bool>(p, "ForceDisablePluginFullscreen");
  internal static void SystemSettingsBase_DisableWebSecurity_set(HandleRef p, bool v) => S(p, "DisableWebSecurity", v);
  internal static bool SystemSettingsBase_DisableWebSecurity_get(HandleRef p) => G<bool>(p, "DisableWebSecurity");
  internal static void SystemSettingsBase_DebuggerPort_set(HandleRef p, int v) => S(p, "DebuggerPort", v);
  internal static int SystemSettingsBase_DebuggerPort_get(HandleRef p) => G<int>(p, "DebuggerPort");
  internal static void SystemSettingsBase_WriteMinidumps_set(HandleRef p, bool v) => S(p, "WriteMinidumps", v);
  internal static bool SystemSettingsBase_WriteMinidumps_get(HandleRef p) => G<bool>(p, "WriteMinidumps");

  // Handles, touch points and certificates: stored fields (the engine makes no certificates, since it reaches no network).
  internal static IntPtr new_SolrovioHandle__SWIG_0() => New();
  internal static IntPtr new_SolrovioHandle__SWIG_1(int handle) => New(new Obj { { "HandleValue", handle } });
  internal static IntPtr new_SolrovioHandle__SWIG_2(string sharedMemoryName) => New(new Obj { { "SharedMemoryName", sharedMemoryName } });
  internal static IntPtr new_SolrovioHandle__SWIG_3(int handle, string sharedMemoryName) => New(new Obj { { "HandleValue", handle }, { "SharedMemoryName", sharedMemoryName } });
  internal static void delete_SolrovioHandle(HandleRef p) => Del(p);
  internal static int SolrovioHandle_HandleValue_get(HandleRef p) => G<int>(p, "HandleValue");
  internal static void SolrovioHandle_HandleValue_set(HandleRef p, int v) => S(p, "HandleValue", v);
  internal static string SolrovioHandle_SharedMemoryName_get(HandleRef p) => G<string>(p, "SharedMemoryName");
  internal static void SolrovioHandle_SharedMemoryName_set(HandleRef p, string v) => S(p, "SharedMemoryName", v);
  internal static IntPtr new_TouchEventData() => New();
  internal static void delete_TouchEventData(HandleRef p) => Del(p);
  internal static int TouchEventData_X_get(HandleRef p) => G<int>(p, "X");
  internal static void TouchEventData_X_set(HandleRef p, int v) => S(p, "X", v);
  internal static int TouchEventData_Y_get(HandleRef p) => G<int>(p, "Y");
  internal static void TouchEventData_Y_set(HandleRef p, int v) => S(p, "Y", v);
  internal static uint TouchEventData_Id_get(HandleRef p) => G<uint>(p, "Id");
  internal static void TouchEventData_Id_set(HandleRef p, uint v) => S(p, "Id", v);
  internal static int TouchEventData_Type_get(HandleRef p) => G<int>(p, "Type");
  internal static void TouchEventData_Type_set(HandleRef p, int v) => S(p, "Type", v);
  internal static bool TouchEventData_HasRadiusInformation_get(HandleRef p) => G<bool>(p, "HasRadiusInformation");
  internal static void TouchEventData_HasRadiusInformation_set(HandleRef p, bool v) => S(p, "HasRadiusInformation", v);
  internal static uint TouchEventData_RadiusX_get(HandleRef p) => G<uint>(p, "RadiusX");
  internal static void TouchEventData_RadiusX_set(HandleRef p, uint v) => S(p, "RadiusX", v);
  internal static uint TouchEventData_RadiusY_get(HandleRef p) => G<uint>(p, "RadiusY");
  internal static void TouchEventData_RadiusY_set(HandleRef p, uint v) => S(p, "RadiusY", v);
  internal static uint Certificate_SerialNumberLength_get(HandleRef p) => G<uint>(p, "SerialNumberLength");
  internal static IntPtr Certificate_Subject_get(HandleRef p) => G<IntPtr>(p, "Subject");
  internal static IntPtr Certificate_Issuer_get(HandleRef p) => G<IntPtr>(p, "Issuer");
  internal static uint Certificate_ValidStart_get(HandleRef p) => G<uint>(p, "ValidStart");
  internal static uint Certificate_ValidEnd_get(HandleRef p) => G<uint>(p, "ValidEnd");
  internal static IntPtr Certificate_GetSerialNumber(HandleRef p) => G<IntPtr>(p, "SerialNumber");
  internal static IntPtr Certificate_GetFingerprint(HandleRef p) => G<IntPtr>(p, "Fingerprint");
  internal static IntPtr Certificate_GetFingerprintCA(HandleRef p) => G<IntPtr>(p, "FingerprintCA");
  internal static IntPtr CertificatePrincipal_CommonName_get(HandleRef p) => W(G<string>(p, "CommonName"));
  internal static IntPtr CertificatePrincipal_LocalityName_get(HandleRef p) => W(G<string>(p, "LocalityName"));
  internal static IntPtr CertificatePrincipal_StateOrProvinceName_get(HandleRef p) => W(G<string>(p, "StateOrProvinceName"));
  internal static IntPtr CertificatePrincipal_CountryName_get(HandleRef p) => W(G<string>(p, "CountryName"));
  internal static uint CertificatePrincipal_StreetAddressesCount_get(HandleRef p) => G<uint>(p, "StreetAddressesCount");
  internal static void CertificatePrincipal_StreetAddressesCount_set(HandleRef p, uint v) => S(p, "StreetAddressesCount", v);
  internal static uint CertificatePrincipal_OrganizationNamesCount_get(HandleRef p) => G<uint>(p, "OrganizationNamesCount");
  internal static void CertificatePrincipal_OrganizationNamesCount_set(HandleRef p, uint v) => S(p, "OrganizationNamesCount", v);
  internal static uint CertificatePrincipal_OrganizationUnitNamesCount_get(HandleRef p) => G<uint>(p, "OrganizationUnitNamesCount");
  internal static void CertificatePrincipal_OrganizationUnitNamesCount_set(HandleRef p, uint v) => S(p, "OrganizationUnitNamesCount", v);
  internal static uint CertificatePrincipal_DomainComponentsCount_get(HandleRef p) => G<uint>(p, "DomainComponentsCount");
  internal static void CertificatePrincipal_DomainComponentsCount_set(HandleRef p, uint v) => S(p, "DomainComponentsCount", v);
  internal static IntPtr CertificatePrincipal_GetStreetAddresses(HandleRef p) => G<IntPtr>(p, "StreetAddresses");
  internal static IntPtr CertificatePrincipal_GetOrganizationNames(HandleRef p) => G<IntPtr>(p, "OrganizationNames");
  internal static IntPtr CertificatePrincipal_GetOrganizationUnitNames(HandleRef p) => G<IntPtr>(p, "OrganizationUnitNames");
  internal static IntPtr CertificatePrincipal_GetDomainComponents(HandleRef p) => G<IntPtr>(p, "DomainComponents");
}

}
