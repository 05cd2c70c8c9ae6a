/*
 * Turns native browser-view notifications into managed events. SwigDirectorConnect hands native
 * code one delegate per callback slot; native code calls the matching private SwigDirector*
 * method, which wraps raw pointers and integers into managed types and calls the virtual On*
 * method, which by default raises the event of the same name. Subclasses can override those
 * virtuals instead of subscribing. For GetViewListenerType, CreateSurface and DestroySurface a
 * callback is wired only when a subclass declares its own override, which is found by reflection
 * using the swigMethodTypes signatures. The public constructor creates and owns the native object,
 * so Dispose must run, directly or from the finalizer, to unregister and delete it.
 */
using System;
using System.Runtime.InteropServices;

namespace LansaNix {

public class BrowserViewListener : BrowserViewListenerBase {
  /// <summary>
  /// Native pointer typed as this class; the base class receives the upcast pointer separately.
  /// Holding this wrapper in the HandleRef keeps it from being collected while a native call that
  /// uses the pointer is running.
  /// </summary>
  private HandleRef swigCPtr;

  /// <summary>
  /// Wraps an existing native pointer without connecting any callbacks; cMemoryOwn decides whether
  /// Dispose may delete the native listener.
  /// </summary>
  internal BrowserViewListener(IntPtr cPtr, bool cMemoryOwn) : base(LansaNix_NativePINVOKE.BrowserViewListener_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Creates a new native listener owned by this wrapper, then connects the callbacks so native
  /// events reach this object. The pointer is registered with UnmanagedReference only after that,
  /// and Dispose unregisters it first.
  /// </summary>
  public BrowserViewListener() : this(LansaNix_NativePINVOKE.new_BrowserViewListener(), true) {
    SwigDirectorConnect();
    LansaNix.UnmanagedReference.Register(swigCPtr);
  }

  /// <summary>
  /// A null listener becomes a zero handle, so native code receives a null pointer.
  /// </summary>
  internal static HandleRef getCPtr(BrowserViewListener obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Covers wrappers that were never disposed explicitly; Dispose suppresses finalization, so the
  /// finalizer does not run it a second time.
  /// </summary>
  ~BrowserViewListener() {
    Dispose();
  }

  public override void Dispose() {
    // Unregistering happens before the lock and while swigCPtr still holds the pointer, since the
    // block below replaces it with a zero handle.
    LansaNix.UnmanagedReference.Unregister(swigCPtr);
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        // Clearing the flag and then zeroing the pointer makes a repeated Dispose call skip the
        // native delete.
        if (swigCMemOwn) {
          swigCMemOwn = false;
          LansaNix_NativePINVOKE.delete_BrowserViewListener(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  public override ViewType GetViewListenerType() {
    // The reflection check runs on every call. When a subclass declares its own
    // GetViewListenerType, the explicitly named native entry point is used; otherwise the ordinary
    // one is. The native integer is then cast to ViewType.
    ViewType ret = (SwigDerivedClassHasMethod("GetViewListenerType", swigMethodTypes1) ? (ViewType)LansaNix_NativePINVOKE.BrowserViewListener_GetViewListenerTypeSwigExplicitBrowserViewListener(swigCPtr) : (ViewType)LansaNix_NativePINVOKE.BrowserViewListener_GetViewListenerType(swigCPtr));
    return ret;
  }

  public delegate void LansaNix_Release();
  public event LansaNix_Release ReleaseEvent;

  /// <summary>
  /// Release and each On* method below raise their event only when it has at least one subscriber;
  /// with none they return without effect. A subclass that overrides one of them replaces the event
  /// raise unless it calls the base method.
  /// </summary>
  public override void Release() {
    if (ReleaseEvent != null) ReleaseEvent();
  }

  public delegate void LansaNix_OnViewCreated(View view);
  public event LansaNix_OnViewCreated ViewCreated;

  public override void OnViewCreated(View view) {
    if (ViewCreated != null) ViewCreated(view);
  }

  public delegate void LansaNix_OnDraw(SolrovioHandle handle, bool usesSharedMemory, int width, int height);
  public event LansaNix_OnDraw Draw;

  public override void OnDraw(SolrovioHandle handle, bool usesSharedMemory, int width, int height) {
    if (Draw != null) Draw(handle, usesSharedMemory, width, height);
  }

  public delegate void LansaNix_OnFinishLoad(int frameId, string validatedPath, bool isMainFrame);
  public event LansaNix_OnFinishLoad FinishLoad;

  public override void OnFinishLoad(int frameId, string validatedPath, bool isMainFrame) {
    if (FinishLoad != null) FinishLoad(frameId, validatedPath, isMainFrame);
  }

  public delegate void LansaNix_OnFailLoad(int frameId, string validatedPath, bool isMainFrame, string error);
  public event LansaNix_OnFailLoad FailLoad;

  public override void OnFailLoad(int frameId, string validatedPath, bool isMainFrame, string error) {
    if (FailLoad != null) FailLoad(frameId, validatedPath, isMainFrame, error);
  }

  public delegate void LansaNix_OnURLRequest(string url, URLResponse response);
  public event LansaNix_OnURLRequest URLRequest;

  public override void OnURLRequest(string url, URLResponse response) {
    if (URLRequest != null) URLRequest(url, response);
  }

  public delegate void LansaNix_OnReadyForBindings(int frameId, string path, bool isMainFrame);
  public event LansaNix_OnReadyForBindings ReadyForBindings;

  public override void OnReadyForBindings(int frameId, string path, bool isMainFrame) {
    if (ReadyForBindings != null) ReadyForBindings(frameId, path, isMainFrame);
  }

  public delegate void LansaNix_OnBindingsReleased(int frameId, string path, bool isMainFrame);
  public event LansaNix_OnBindingsReleased BindingsReleased;

  public override void OnBindingsReleased(int frameId, string path, bool isMainFrame) {
    if (BindingsReleased != null) BindingsReleased(frameId, path, isMainFrame);
  }

  public delegate void LansaNix_OnStartLoading();
  public event LansaNix_OnStartLoading StartLoading;

  public override void OnStartLoading() {
    if (StartLoading != null) StartLoading();
  }

  public delegate void LansaNix_OnStopLoading();
  public event LansaNix_OnStopLoading StopLoading;

  public override void OnStopLoading() {
    if (StopLoading != null) StopLoading();
  }

  public delegate void LansaNix_OnNavigateTo(string path);
  public event LansaNix_OnNavigateTo NavigateTo;

  public override void OnNavigateTo(string path) {
    if (NavigateTo != null) NavigateTo(path);
  }

  public delegate void LansaNix_OnError(ViewError error);
  public event LansaNix_OnError Error;

  public override void OnError(ViewError error) {
    if (Error != null) Error(error);
  }

  public delegate void LansaNix_OnScriptMessage(ViewListenerBase.MessageLevel level, string message, string sourceId, int line);
  public event LansaNix_OnScriptMessage ScriptMessage;

  public override void OnScriptMessage(ViewListenerBase.MessageLevel level, string message, string sourceId, int line) {
    if (ScriptMessage != null) ScriptMessage(level, message, sourceId, line);
  }

  public delegate void LansaNix_OnCursorChanged(CursorTypes cursor);
  public event LansaNix_OnCursorChanged CursorChanged;

  public override void OnCursorChanged(CursorTypes cursor) {
    if (CursorChanged != null) CursorChanged(cursor);
  }

  public delegate void LansaNix_OnCallback(string eventName, LansaNix.Binding.CallbackArguments arguments);
  public event LansaNix_OnCallback Callback;

  public override void OnCallback(string eventName, LansaNix.Binding.CallbackArguments arguments) {
    if (Callback != null) Callback(eventName, arguments);
  }

  public delegate void LansaNix_OnJavaScriptMessage(string message, string defaultPrompt, string frameUrl, int messageType);
  public event LansaNix_OnJavaScriptMessage JavaScriptMessage;

  public override void OnJavaScriptMessage(string message, string defaultPrompt, string frameUrl, int messageType) {
    if (JavaScriptMessage != null) JavaScriptMessage(message, defaultPrompt, frameUrl, messageType);
  }

  public delegate void LansaNix_OnGetAuthCredentials(bool isProxy, string host, uint port, string realm, string scheme);
  public event LansaNix_OnGetAuthCredentials GetAuthCredentials;

  public override void OnGetAuthCredentials(bool isProxy, string host, uint port, string realm, string scheme) {
    if (GetAuthCredentials != null) GetAuthCredentials(isProxy, host, port, realm, scheme);
  }

  /// <summary>
  /// Unlike the notifications, this raises no event: it forwards to the native implementation,
  /// passing a zero pointer when response is null. Native code calls back into it only when a
  /// subclass overrides it.
  /// </summary>
  public override void CreateSurface(bool sharedMemory, uint width, uint height, SurfaceResponse response) {
    LansaNix_NativePINVOKE.BrowserViewListener_CreateSurface(swigCPtr, sharedMemory, width, height, SurfaceResponse.getCPtr(response));
  }

  /// <summary>
  /// After the native call, an exception recorded by the native layer is rethrown here as a managed
  /// exception, so it surfaces in the caller instead of being lost.
  /// </summary>
  public override void DestroySurface(SolrovioHandle surface, bool usesSharedMemory) {
    LansaNix_NativePINVOKE.BrowserViewListener_DestroySurface(swigCPtr, SolrovioHandle.getCPtr(surface), usesSharedMemory);
    if (LansaNix_NativePINVOKE.SWIGPendingException.Pending) throw LansaNix_NativePINVOKE.SWIGPendingException.Retrieve();
  }

  public delegate void LansaNix_OnCertificateError(string url, CertificateStatus status, Certificate certificate, CertificateErrorResponse response);
  public event LansaNix_OnCertificateError CertificateError;

  public override void OnCertificateError(string url, CertificateStatus status, Certificate certificate, CertificateErrorResponse response) {
    if (CertificateError != null) CertificateError(url, status, certificate, response);
  }

  public delegate void LansaNix_OnRequestMediaStream(MediaStreamRequest request);
  public event LansaNix_OnRequestMediaStream RequestMediaStream;

  public override void OnRequestMediaStream(MediaStreamRequest request) {
    if (RequestMediaStream != null) RequestMediaStream(request);
  }

  public delegate void LansaNix_OnTextInputTypeChanged(TextInputControlType type, bool canComposeInline);
  public event LansaNix_OnTextInputTypeChanged TextInputTypeChanged;

  public override void OnTextInputTypeChanged(TextInputControlType type, bool canComposeInline) {
    if (TextInputTypeChanged != null) TextInputTypeChanged(type, canComposeInline);
  }

  public delegate void LansaNix_OnCaretRectChanged(uint x, uint y, uint width, uint height);
  public event LansaNix_OnCaretRectChanged CaretRectChanged;

  public override void OnCaretRectChanged(uint x, uint y, uint width, uint height) {
    if (CaretRectChanged != null) CaretRectChanged(x, y, width, height);
  }

  public delegate void LansaNix_OnIMEShouldCancelComposition();
  public event LansaNix_OnIMEShouldCancelComposition IMEShouldCancelComposition;

  public override void OnIMEShouldCancelComposition() {
    if (IMEShouldCancelComposition != null) IMEShouldCancelComposition();
  }

  public delegate void LansaNix_OnHistoryObtained(string[] previous, string[] next);
  public event LansaNix_OnHistoryObtained HistoryObtained;

  public override void OnHistoryObtained(string[] previous, string[] next) {
    if (HistoryObtained != null) HistoryObtained(previous, next);
  }

  /// <summary>
  /// Builds one delegate for each callback slot, numbered 0 to 25, and passes all of them to native
  /// code in a single call in that order. Slots 1, 18 and 19 stay null unless a subclass overrides
  /// GetViewListenerType, CreateSurface or DestroySurface, and are then passed as null. All other
  /// slots are always set, because their virtuals raise events even when not overridden.
  /// </summary>
  private void SwigDirectorConnect() {
    swigDelegate0 = new SwigDelegateBrowserViewListener_0(SwigDirectorRelease);
    if (SwigDerivedClassHasMethod("GetViewListenerType", swigMethodTypes1))
      swigDelegate1 = new SwigDelegateBrowserViewListener_1(SwigDirectorGetViewListenerType);
    swigDelegate2 = new SwigDelegateBrowserViewListener_2(SwigDirectorOnViewCreated);
    swigDelegate3 = new SwigDelegateBrowserViewListener_3(SwigDirectorOnDraw);
    swigDelegate4 = new SwigDelegateBrowserViewListener_4(SwigDirectorOnFinishLoad);
    swigDelegate5 = new SwigDelegateBrowserViewListener_5(SwigDirectorOnFailLoad);
    swigDelegate6 = new SwigDelegateBrowserViewListener_6(SwigDirectorOnURLRequest);
    swigDelegate7 = new SwigDelegateBrowserViewListener_7(SwigDirectorOnReadyForBindings);
    swigDelegate8 = new SwigDelegateBrowserViewListener_8(SwigDirectorOnBindingsReleased);
    swigDelegate9 = new SwigDelegateBrowserViewListener_9(SwigDirectorOnStartLoading);
    swigDelegate10 = new SwigDelegateBrowserViewListener_10(SwigDirectorOnStopLoading);
    swigDelegate11 = new SwigDelegateBrowserViewListener_11(SwigDirectorOnNavigateTo);
    swigDelegate12 = new SwigDelegateBrowserViewListener_12(SwigDirectorOnError);
    swigDelegate13 = new SwigDelegateBrowserViewListener_13(SwigDirectorOnScriptMessage);
    swigDelegate14 = new SwigDelegateBrowserViewListener_14(SwigDirectorOnCursorChanged);
    swigDelegate15 = new SwigDelegateBrowserViewListener_15(SwigDirectorOnCallback);
    swigDelegate16 = new SwigDelegateBrowserViewListener_16(SwigDirectorOnJavaScriptMessage);
    swigDelegate17 = new SwigDelegateBrowserViewListener_17(SwigDirectorOnGetAuthCredentials);
    if (SwigDerivedClassHasMethod("CreateSurface", swigMethodTypes18))
      swigDelegate18 = new SwigDelegateBrowserViewListener_18(SwigDirectorCreateSurface);
    if (SwigDerivedClassHasMethod("DestroySurface", swigMethodTypes19))
      swigDelegate19 = new SwigDelegateBrowserViewListener_19(SwigDirectorDestroySurface);
    swigDelegate20 = new SwigDelegateBrowserViewListener_20(SwigDirectorOnCertificateError);
    swigDelegate21 = new SwigDelegateBrowserViewListener_21(SwigDirectorOnRequestMediaStream);
    swigDelegate22 = new SwigDelegateBrowserViewListener_22(SwigDirectorOnTextInputTypeChanged);
    swigDelegate23 = new SwigDelegateBrowserViewListener_23(SwigDirectorOnCaretRectChanged);
    swigDelegate24 = new SwigDelegateBrowserViewListener_24(SwigDirectorOnIMEShouldCancelComposition);
    swigDelegate25 = new SwigDelegateBrowserViewListener_25(SwigDirectorOnHistoryObtained);
    LansaNix_NativePINVOKE.BrowserViewListener_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4, swigDelegate5, swigDelegate6, swigDelegate7, swigDelegate8, swigDelegate9, swigDelegate10, swigDelegate11, swigDelegate12, swigDelegate13, swigDelegate14, swigDelegate15, swigDelegate16, swigDelegate17, swigDelegate18, swigDelegate19, swigDelegate20, swigDelegate21, swigDelegate22, swigDelegate23, swigDelegate24, swigDelegate25);
  }

  /// <summary>
  /// Searches the runtime type for an instance method with this name and exactly these parameter
  /// types, public or not, and reports whether the class that declares it derives from
  /// BrowserViewListener. Example: on a plain BrowserViewListener the lookup finds
  /// BrowserViewListener's own CreateSurface, and IsSubclassOf on the same type is false, so the
  /// result is false; on a subclass that overrides CreateSurface, the declaring type is that
  /// subclass and the result is true.
  /// </summary>
  private bool SwigDerivedClassHasMethod(string methodName, Type[] methodTypes) {
    System.Reflection.MethodInfo methodInfo = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, methodTypes, null);
    bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(BrowserViewListener));
    return hasDerivedMethod;
  }

  /// <summary>
  /// Each SwigDirector* method is the target of the native callback in the matching slot. It
  /// dispatches through the virtual method, so both subclass overrides and event subscribers are
  /// reached.
  /// </summary>
  private void SwigDirectorRelease() {
    Release();
  }

  private int SwigDirectorGetViewListenerType() {
    return (int)GetViewListenerType();
  }

  /// <summary>
  /// A zero pointer becomes null. Any other pointer becomes a BrowserView created with cMemoryOwn
  /// false, so the wrapper is not made owner of the native view it wraps.
  /// </summary>
  private void SwigDirectorOnViewCreated(IntPtr view) {
    OnViewCreated((view == IntPtr.Zero) ? null : new BrowserView(view, false));
  }

  /// <summary>
  /// The handle is wrapped without a zero check, unlike the view pointer above, so handlers always
  /// receive a SolrovioHandle object, created with cMemoryOwn false.
  /// </summary>
  private void SwigDirectorOnDraw(IntPtr handle, bool usesSharedMemory, int width, int height) {
    OnDraw(new SolrovioHandle(handle, false), usesSharedMemory, width, height);
  }

  private void SwigDirectorOnFinishLoad(int frameId, string validatedPath, bool isMainFrame) {
    OnFinishLoad(frameId, validatedPath, isMainFrame);
  }

  private void SwigDirectorOnFailLoad(int frameId, string validatedPath, bool isMainFrame, string error) {
    OnFailLoad(frameId, validatedPath, isMainFrame, error);
  }

  /// <summary>
  /// A zero response pointer reaches handlers as null. Otherwise the URLResponse is created with
  /// cMemoryOwn false, wrapping the native object.
  /// </summary>
  private void SwigDirectorOnURLRequest(string url, IntPtr response) {
    OnURLRequest(url, (response == IntPtr.Zero) ? null : new URLResponse(response, false));
  }

  private void SwigDirectorOnReadyForBindings(int frameId, string path, bool isMainFrame) {
    OnReadyForBindings(frameId, path, isMainFrame);
  }

  private void SwigDirectorOnBindingsReleased(int frameId, string path, bool isMainFrame) {
    OnBindingsReleased(frameId, path, isMainFrame);
  }

  private void SwigDirectorOnStartLoading() {
    OnStartLoading();
  }

  private void SwigDirectorOnStopLoading() {
    OnStopLoading();
  }

  private void SwigDirectorOnNavigateTo(string path) {
    OnNavigateTo(path);
  }

  /// <summary>
  /// As with the draw handle, the error pointer is wrapped without a zero check, so OnError always
  /// receives a ViewError object.
  /// </summary>
  private void SwigDirectorOnError(IntPtr error) {
    OnError(new ViewError(error, false));
  }

  /// <summary>
  /// The native integer is cast straight to the enum. A value with no named member still passes
  /// through as that number, so handlers that switch on the level need a default case.
  /// </summary>
  private void SwigDirectorOnScriptMessage(int level, string message, string sourceId, int line) {
    OnScriptMessage((ViewListenerBase.MessageLevel)level, message, sourceId, line);
  }

  /// <summary>
  /// Same direct cast as above: cursor values outside CursorTypes reach handlers unchanged.
  /// </summary>
  private void SwigDirectorOnCursorChanged(int cursor) {
    OnCursorChanged((CursorTypes)cursor);
  }

  /// <summary>
  /// CallbackArguments is built from the raw pointer alone, with no ownership flag and no zero
  /// check, so handlers always get an object.
  /// </summary>
  private void SwigDirectorOnCallback(string eventName, IntPtr arguments) {
    OnCallback(eventName, new LansaNix.Binding.CallbackArguments(arguments));
  }

  private void SwigDirectorOnJavaScriptMessage(string message, string defaultPrompt, string frameUrl, int messageType) {
    OnJavaScriptMessage(message, defaultPrompt, frameUrl, messageType);
  }

  private void SwigDirectorOnGetAuthCredentials(bool isProxy, string host, uint port, string realm, string scheme) {
    OnGetAuthCredentials(isProxy, host, port, realm, scheme);
  }

  /// <summary>
  /// A zero response pointer becomes null before the virtual call, so an overriding CreateSurface
  /// must accept a null response.
  /// </summary>
  private void SwigDirectorCreateSurface(bool sharedMemory, uint width, uint height, IntPtr response) {
    CreateSurface(sharedMemory, width, height, (response == IntPtr.Zero) ? null : new SurfaceResponse(response, false));
  }

  /// <summary>
  /// The surface pointer is always wrapped, even when zero, with cMemoryOwn false. An overriding
  /// DestroySurface therefore never sees a null SolrovioHandle.
  /// </summary>
  private void SwigDirectorDestroySurface(IntPtr surface, bool usesSharedMemory) {
    DestroySurface(new SolrovioHandle(surface, false), usesSharedMemory);
  }

  /// <summary>
  /// The status integer is cast to CertificateStatus. Certificate and response are checked for zero
  /// independently, so either can reach handlers as null while the other is present.
  /// </summary>
  private void SwigDirectorOnCertificateError(string url, int status, IntPtr certificate, IntPtr response) {
    OnCertificateError(url, (CertificateStatus)status, (certificate == IntPtr.Zero) ? null : new Certificate(certificate, false), (response == IntPtr.Zero) ? null : new CertificateErrorResponse(response, false));
  }

  /// <summary>
  /// A zero request pointer becomes null, so handlers must check the request before using it.
  /// </summary>
  private void SwigDirectorOnRequestMediaStream(IntPtr request) {
    OnRequestMediaStream((request == IntPtr.Zero) ? null : new MediaStreamRequest(request, false));
  }

  /// <summary>
  /// The type integer is cast directly to TextInputControlType, with no range check.
  /// </summary>
  private void SwigDirectorOnTextInputTypeChanged(int type, bool canComposeInline) {
    OnTextInputTypeChanged((TextInputControlType)type, canComposeInline);
  }

  private void SwigDirectorOnCaretRectChanged(uint x, uint y, uint width, uint height) {
    OnCaretRectChanged(x, y, width, height);
  }

  private void SwigDirectorOnIMEShouldCancelComposition() {
    OnIMEShouldCancelComposition();
  }

  /// <summary>
  /// Each native string array arrives as a pointer plus an element count. Each count is cast to int
  /// and used for its own array, so the previous and next lists are converted independently and may
  /// differ in length.
  /// </summary>
  private void SwigDirectorOnHistoryObtained(IntPtr previous, uint previousLength, IntPtr next, uint nextLength) {
    OnHistoryObtained(LansaNix_NativePINVOKE.SolrovioWCharArrayToStringArrayHelper.Convert(previous, (int)previousLength), LansaNix_NativePINVOKE.SolrovioWCharArrayToStringArrayHelper.Convert(next, (int)nextLength));
  }

  /// <summary>
  /// Delegate signatures mirror the native callback slots: pointers arrive as IntPtr, enums as int,
  /// and the history arrays as pointer and uint count pairs. The number in each name is its slot,
  /// which matches the argument order of BrowserViewListener_director_connect.
  /// </summary>
  internal delegate void SwigDelegateBrowserViewListener_0();
  internal delegate int SwigDelegateBrowserViewListener_1();
  internal delegate void SwigDelegateBrowserViewListener_2(IntPtr view);
  internal delegate void SwigDelegateBrowserViewListener_3(IntPtr handle, bool usesSharedMemory, int width, int height);
  internal delegate void SwigDelegateBrowserViewListener_4(int frameId, string validatedPath, bool isMainFrame);
  internal delegate void SwigDelegateBrowserViewListener_5(int frameId, string validatedPath, bool isMainFrame, string error);
  internal delegate void SwigDelegateBrowserViewListener_6(string url, IntPtr response);
  internal delegate void SwigDelegateBrowserViewListener_7(int frameId, string path, bool isMainFrame);
  internal delegate void SwigDelegateBrowserViewListener_8(int frameId, string path, bool isMainFrame);
  internal delegate void SwigDelegateBrowserViewListener_9();
  internal delegate void SwigDelegateBrowserViewListener_10();
  internal delegate void SwigDelegateBrowserViewListener_11(string path);
  internal delegate void SwigDelegateBrowserViewListener_12(IntPtr error);
  internal delegate void SwigDelegateBrowserViewListener_13(int level, string message, string sourceId, int line);
  internal delegate void SwigDelegateBrowserViewListener_14(int cursor);
  internal delegate void SwigDelegateBrowserViewListener_15(string eventName, IntPtr arguments);
  internal delegate void SwigDelegateBrowserViewListener_16(string message, string defaultPrompt, string frameUrl, int messageType);
  internal delegate void SwigDelegateBrowserViewListener_17(bool isProxy, string host, uint port, string realm, string scheme);
  internal delegate void SwigDelegateBrowserViewListener_18(bool sharedMemory, uint width, uint height, IntPtr response);
  internal delegate void SwigDelegateBrowserViewListener_19(IntPtr surface, bool usesSharedMemory);
  internal delegate void SwigDelegateBrowserViewListener_20(string url, int status, IntPtr certificate, IntPtr response);
  internal delegate void SwigDelegateBrowserViewListener_21(IntPtr request);
  internal delegate void SwigDelegateBrowserViewListener_22(int type, bool canComposeInline);
  internal delegate void SwigDelegateBrowserViewListener_23(uint x, uint y, uint width, uint height);
  internal delegate void SwigDelegateBrowserViewListener_24();
  internal delegate void SwigDelegateBrowserViewListener_25(IntPtr previous, uint previousLength, IntPtr next, uint nextLength);

  /// <summary>
  /// Native code holds function pointers to these delegates, which the garbage collector does not
  /// track. Storing the delegates in fields keeps them reachable as long as this object lives, so
  /// they are not collected while native code can still call them.
  /// </summary>
  SwigDelegateBrowserViewListener_0 swigDelegate0;
  SwigDelegateBrowserViewListener_1 swigDelegate1;
  SwigDelegateBrowserViewListener_2 swigDelegate2;
  SwigDelegateBrowserViewListener_3 swigDelegate3;
  SwigDelegateBrowserViewListener_4 swigDelegate4;
  SwigDelegateBrowserViewListener_5 swigDelegate5;
  SwigDelegateBrowserViewListener_6 swigDelegate6;
  SwigDelegateBrowserViewListener_7 swigDelegate7;
  SwigDelegateBrowserViewListener_8 swigDelegate8;
  SwigDelegateBrowserViewListener_9 swigDelegate9;
  SwigDelegateBrowserViewListener_10 swigDelegate10;
  SwigDelegateBrowserViewListener_11 swigDelegate11;
  SwigDelegateBrowserViewListener_12 swigDelegate12;
  SwigDelegateBrowserViewListener_13 swigDelegate13;
  SwigDelegateBrowserViewListener_14 swigDelegate14;
  SwigDelegateBrowserViewListener_15 swigDelegate15;
  SwigDelegateBrowserViewListener_16 swigDelegate16;
  SwigDelegateBrowserViewListener_17 swigDelegate17;
  SwigDelegateBrowserViewListener_18 swigDelegate18;
  SwigDelegateBrowserViewListener_19 swigDelegate19;
  SwigDelegateBrowserViewListener_20 swigDelegate20;
  SwigDelegateBrowserViewListener_21 swigDelegate21;
  SwigDelegateBrowserViewListener_22 swigDelegate22;
  SwigDelegateBrowserViewListener_23 swigDelegate23;
  SwigDelegateBrowserViewListener_24 swigDelegate24;
  SwigDelegateBrowserViewListener_25 swigDelegate25;

  /// <summary>
  /// Parameter type lists, numbered by callback slot, used by SwigDerivedClassHasMethod to find one
  /// exact overload by reflection. In this class only slots 1, 18 and 19 are looked up. Each list
  /// must match the parameter types of that slot's managed virtual method, in order, or the lookup
  /// will not find it.
  /// </summary>
  private static Type[] swigMethodTypes0 = new Type[] {  };
  private static Type[] swigMethodTypes1 = new Type[] {  };
  private static Type[] swigMethodTypes2 = new Type[] { typeof(View) };
  private static Type[] swigMethodTypes3 = new Type[] { typeof(SolrovioHandle), typeof(bool), typeof(int), typeof(int) };
  private static Type[] swigMethodTypes4 = new Type[] { typeof(int), typeof(string), typeof(bool) };
  private static Type[] swigMethodTypes5 = new Type[] { typeof(int), typeof(string), typeof(bool), typeof(string) };
  private static Type[] swigMethodTypes6 = new Type[] { typeof(string), typeof(URLResponse) };
  private static Type[] swigMethodTypes7 = new Type[] { typeof(int), typeof(string), typeof(bool) };
  private static Type[] swigMethodTypes8 = new Type[] { typeof(int), typeof(string), typeof(bool) };
  private static Type[] swigMethodTypes9 = new Type[] {  };
  private static Type[] swigMethodTypes10 = new Type[] {  };
  private static Type[] swigMethodTypes11 = new Type[] { typeof(string) };
  private static Type[] swigMethodTypes12 = new Type[] { typeof(ViewError) };
  private static Type[] swigMethodTypes13 = new Type[] { typeof(ViewListenerBase.MessageLevel), typeof(string), typeof(string), typeof(int) };
  private static Type[] swigMethodTypes14 = new Type[] { typeof(CursorTypes) };
  private static Type[] swigMethodTypes15 = new Type[] { typeof(string), typeof(LansaNix.Binding.CallbackArguments) };
  private static Type[] swigMethodTypes16 = new Type[] { typeof(string), typeof(string), typeof(string), typeof(int) };
  private static Type[] swigMethodTypes17 = new Type[] { typeof(bool), typeof(string), typeof(uint), typeof(string), typeof(string) };
  private static Type[] swigMethodTypes18 = new Type[] { typeof(bool), typeof(uint), typeof(uint), typeof(SurfaceResponse) };
  private static Type[] swigMethodTypes19 = new Type[] { typeof(SolrovioHandle), typeof(bool) };
  private static Type[] swigMethodTypes20 = new Type[] { typeof(string), typeof(CertificateStatus), typeof(Certificate), typeof(CertificateErrorResponse) };
  private static Type[] swigMethodTypes21 = new Type[] { typeof(MediaStreamRequest) };
  private static Type[] swigMethodTypes22 = new Type[] { typeof(TextInputControlType), typeof(bool) };
  private static Type[] swigMethodTypes23 = new Type[] { typeof(uint), typeof(uint), typeof(uint), typeof(uint) };
  private static Type[] swigMethodTypes24 = new Type[] {  };
  private static Type[] swigMethodTypes25 = new Type[] { typeof(string[]), typeof(string[]) };
}

}
