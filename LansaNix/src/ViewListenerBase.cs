/*
 * Lets native code call managed listener methods. The public constructor creates a native listener
 * and hands it delegates, and each native callback lands in a private SwigDirector method. That
 * method turns raw pointers and ints into wrappers or enums, then invokes a virtual method.
 * Subclasses receive events by overriding those virtual methods, most of whose base bodies are
 * empty. GetViewListenerType, CreateSurface and DestroySurface are wired only when a subclass
 * overrides them, which is detected by reflection; every other callback is always wired.
 */
namespace LansaNix {
using System;
using System.Runtime.InteropServices;

public class ViewListenerBase : IDisposable {
  /// <summary>
  /// The HandleRef also keeps this wrapper from being collected during any native call that
  /// receives it.
  /// </summary>
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;
  /// <summary>
  /// The native side sends this as a plain int that is cast by position, so 0 is ML_TIP and 3 is
  /// ML_ERROR.
  /// </summary>
  public enum MessageLevel : int {
    ML_TIP,
    ML_INFO,
    ML_WARNING,
    ML_ERROR
  }

  
  /// <summary>
  /// Only records the pointer and the ownership flag; unlike the public constructor, it connects no
  /// delegates and registers nothing.
  /// </summary>
  internal ViewListenerBase(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// The native listener must exist before SwigDirectorConnect runs, because that method passes
  /// swigCPtr to native code. While this base constructor runs, GetType() already returns the
  /// subclass type. That is what lets the override checks in SwigDirectorConnect see a subclass's
  /// methods before the subclass's own constructor body has run.
  /// </summary>
  public ViewListenerBase() : this(LansaNix_NativePINVOKE.new_ViewListenerBase(), true) {
    SwigDirectorConnect();
    UnmanagedReference.Register(swigCPtr);
  }

  /// <summary>
  /// A null wrapper becomes a zero pointer, so native calls get null instead of a managed
  /// exception.
  /// </summary>
  internal static HandleRef getCPtr(ViewListenerBase obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ViewListenerBase() {
    Dispose();
  }

  /// <summary>
  /// Empty here, so the finalizer's call frees nothing in this class. Unlike the other wrappers,
  /// there is no native delete and no SuppressFinalize; any disposal behavior comes from a subclass
  /// override.
  /// </summary>
  public virtual void Dispose() {
  }
  /// <summary>
  /// Reached from native code through swigDelegate0, which is always connected, so an override runs
  /// on every native release callback.
  /// </summary>
  public virtual void Release() {
  }

  /// <summary>
  /// The base version asks the native listener for its type and casts the int to ViewType. When a
  /// subclass overrides this method, the override is also handed to native code as swigDelegate1,
  /// so native callers then get the override's value as an int.
  /// </summary>
  public virtual ViewType GetViewListenerType() {
    ViewType ret = (ViewType)LansaNix_NativePINVOKE.ViewListenerBase_GetViewListenerType(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Each hook below is invoked by the matching SwigDirector method, so overriding it is enough to
  /// receive that event. CreateSurface and DestroySurface are the exception: they reach native code
  /// only when overridden.
  /// </summary>
  public virtual void OnViewCreated(View view) {
  }
  public virtual void OnDraw(SolrovioHandle handle, bool usesSharedMemory, int width, int height) {
  }
  public virtual void OnFinishLoad(int frameId, string validatedPath, bool isMainFrame) {
  }
  public virtual void OnFailLoad(int frameId, string validatedPath, bool isMainFrame, string error) {
  }
  public virtual void OnURLRequest(string url, URLResponse response) {
  }
  public virtual void OnReadyForBindings(int frameId, string path, bool isMainFrame) {
  }
  public virtual void OnBindingsReleased(int frameId, string path, bool isMainFrame) {
  }
  public virtual void OnStartLoading() {
  }
  public virtual void OnStopLoading() {
  }
  public virtual void OnNavigateTo(string path) {
  }
  public virtual void OnError( ViewError error ) {
  }
  public virtual void OnScriptMessage(MessageLevel level, string message, string sourceId, int line) {
  }
  public virtual void OnCursorChanged(CursorTypes cursor ) {
  }
  public virtual void OnCallback(String eventName, LansaNix.Binding.CallbackArguments arguments) {
  }
  public virtual void OnJavaScriptMessage(String message, String defaultPrompt, String frameUrl, int messageType) {
  }
  public virtual void OnGetAuthCredentials( bool isProxy, string host, uint port, string realm, string scheme ) {
  }
  public virtual void CreateSurface( bool sharedMemory, uint width, uint height, SurfaceResponse response ) {
  }
  public virtual void DestroySurface( SolrovioHandle surface, bool usesSharedMemory ) {
  }
  public virtual void OnCertificateError(System.String url, LansaNix.CertificateStatus status, LansaNix.Certificate certificate, CertificateErrorResponse response) {
  }
  public virtual void OnRequestMediaStream(LansaNix.MediaStreamRequest request) {
  }
  public virtual void OnTextInputTypeChanged(LansaNix.TextInputControlType type, bool canComposeInline) {
  }
  public virtual void OnCaretRectChanged(uint x, uint y, uint width, uint height) {
  }
  public virtual void OnIMEShouldCancelComposition() {
  }

  /// <summary>
  /// Builds one delegate per callback, in the fixed slot order of the native connect call, and
  /// stores each in a field. The fields matter because native code keeps only function pointers,
  /// and a delegate collected by the garbage collector could no longer be called back.
  /// </summary>
  private void SwigDirectorConnect() {
    swigDelegate0 = new SwigDelegateViewListenerBase_0(SwigDirectorRelease);
    // Without an override, swigDelegate1 stays null and null is passed in that slot; CreateSurface
    // and DestroySurface below follow the same rule.
    if (SwigDerivedClassHasMethod("GetViewListenerType", swigMethodTypes1))
      swigDelegate1 = new SwigDelegateViewListenerBase_1(SwigDirectorGetViewListenerType);
    swigDelegate2 = new SwigDelegateViewListenerBase_2(SwigDirectorOnViewCreated);
    swigDelegate3 = new SwigDelegateViewListenerBase_3(SwigDirectorOnDraw);
    swigDelegate4 = new SwigDelegateViewListenerBase_4(SwigDirectorOnFinishLoad);
    swigDelegate5 = new SwigDelegateViewListenerBase_5(SwigDirectorOnFailLoad);
    swigDelegate6 = new SwigDelegateViewListenerBase_6(SwigDirectorOnURLRequest);
    swigDelegate7 = new SwigDelegateViewListenerBase_7(SwigDirectorOnReadyForBindings);
    swigDelegate8 = new SwigDelegateViewListenerBase_8(SwigDirectorOnBindingsReleased);
    swigDelegate9 = new SwigDelegateViewListenerBase_9(SwigDirectorOnStartLoading);
    swigDelegate10 = new SwigDelegateViewListenerBase_10(SwigDirectorOnStopLoading);
    swigDelegate11 = new SwigDelegateViewListenerBase_11(SwigDirectorOnNavigateTo);
    swigDelegate12 = new SwigDelegateViewListenerBase_12(SwigDirectorOnError);
    swigDelegate13 = new SwigDelegateViewListenerBase_13(SwigDirectorOnScriptMessage);
    swigDelegate14 = new SwigDelegateViewListenerBase_14(SwigDirectorOnCursorChanged);
    swigDelegate15 = new SwigDelegateViewListenerBase_15(SwigDirectorOnCallback);
    swigDelegate16 = new SwigDelegateViewListenerBase_16(SwigDirectorOnJavaScriptMessage);
    swigDelegate17 = new SwigDelegateViewListenerBase_17(SwigDirectorOnGetAuthCredentials);
    if (SwigDerivedClassHasMethod("CreateSurface", swigMethodTypes18))
      swigDelegate18 = new SwigDelegateViewListenerBase_18(SwigDirectorCreateSurface);
    if (SwigDerivedClassHasMethod("DestroySurface", swigMethodTypes19))
      swigDelegate19 = new SwigDelegateViewListenerBase_19(SwigDirectorDestroySurface);
    swigDelegate20 = new SwigDelegateViewListenerBase_20(SwigDirectorOnCertificateError);
    swigDelegate21 = new SwigDelegateViewListenerBase_21(SwigDirectorOnRequestMediaStream);
    swigDelegate22 = new SwigDelegateViewListenerBase_22(SwigDirectorOnTextInputTypeChanged);
    swigDelegate23 = new SwigDelegateViewListenerBase_23(SwigDirectorOnCaretRectChanged);
    swigDelegate24 = new SwigDelegateViewListenerBase_24(SwigDirectorOnIMEShouldCancelComposition);
    // All 25 delegates are passed positionally in slots 0 to 24. Adding or moving a callback means
    // changing this call, the delegate types and the P/Invoke declaration together.
    LansaNix_NativePINVOKE.ViewListenerBase_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4, swigDelegate5, swigDelegate6, swigDelegate7, swigDelegate8, swigDelegate9, swigDelegate10, swigDelegate11, swigDelegate12, swigDelegate13, swigDelegate14, swigDelegate15, swigDelegate16, swigDelegate17, swigDelegate18, swigDelegate19, swigDelegate20, swigDelegate21, swigDelegate22, swigDelegate23, swigDelegate24);
  }

  /// <summary>
  /// Finds the most derived declaration of methodName with exactly methodTypes on the runtime type
  /// and reports whether it lies in a subclass. For example, if a subclass overrides CreateSurface,
  /// GetMethod returns that override, whose DeclaringType is the subclass, so the result is true.
  /// Without an override the declaring type is ViewListenerBase itself, and IsSubclassOf returns
  /// false for a type compared with itself.
  /// </summary>
  private bool SwigDerivedClassHasMethod(string methodName, Type[] methodTypes) {
    var methodInfo = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, methodTypes, null);
    bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(ViewListenerBase));
    return hasDerivedMethod;
  }

  private void SwigDirectorRelease() {
    Release();
  }

  private int SwigDirectorGetViewListenerType() {
    return (int)GetViewListenerType();
  }

  /// <summary>
  /// A zero pointer becomes null. Otherwise the View wrapper is built with its ownership argument
  /// false, as are the other two-argument wrappers in these callbacks.
  /// </summary>
  private void SwigDirectorOnViewCreated(IntPtr view) {
    OnViewCreated((view == IntPtr.Zero) ? null : new View(view, false));
  }

  /// <summary>
  /// The pointer is always wrapped, even when it is zero, in a SolrovioHandle that does not own it.
  /// An override may therefore dispose it, since that Dispose only forgets the pointer and never
  /// deletes the native handle.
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
  /// response is null for a zero pointer, so overrides must check it before use.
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
  /// There is no zero-pointer check here, so OnError always receives a non-null ViewError.
  /// </summary>
  private void SwigDirectorOnError(IntPtr error) {
    OnError(new ViewError(error, false));
  }

  /// <summary>
  /// The int is cast without a range check, so a value outside 0 to 3 yields a MessageLevel with no
  /// named member instead of an error. The cursor, certificate status and text input casts below
  /// behave the same way.
  /// </summary>
  private void SwigDirectorOnScriptMessage(int level, string message, string sourceId, int line) {
    OnScriptMessage((MessageLevel)level, message, sourceId, line);
  }

  private void SwigDirectorOnCursorChanged(int cursor ) {
    OnCursorChanged((CursorTypes) cursor);
  }

  /// <summary>
  /// CallbackArguments is built from the pointer alone, with no null check and no ownership
  /// argument.
  /// </summary>
  private void SwigDirectorOnCallback(String eventName, IntPtr arguments) {
    OnCallback(eventName, new LansaNix.Binding.CallbackArguments(arguments));
  }

  private void SwigDirectorOnJavaScriptMessage(String message, String defaultPrompt, String frameUrl, int messageType) {
    OnJavaScriptMessage(message, defaultPrompt, frameUrl, messageType);
  }

  private void SwigDirectorOnGetAuthCredentials(bool isProxy, string host, uint port, string realm, string scheme) {
    OnGetAuthCredentials(isProxy, host, port, realm, scheme );
  }

  /// <summary>
  /// Reached only when CreateSurface is overridden; a zero response pointer becomes null.
  /// </summary>
  private void SwigDirectorCreateSurface(bool sharedMemory, uint width, uint height, IntPtr response) {
    CreateSurface(sharedMemory, width, height, (response == IntPtr.Zero) ? null : new SurfaceResponse(response, false));
  }

  /// <summary>
  /// Wrapped without ownership, as in OnDraw, so disposing the handle inside DestroySurface does
  /// not delete the native object.
  /// </summary>
  private void SwigDirectorDestroySurface(IntPtr surface, bool usesSharedMemory) {
    DestroySurface(new SolrovioHandle(surface, false), usesSharedMemory);
  }

  /// <summary>
  /// certificate and response each become null independently when their pointers are zero. status
  /// is cast by position, so 9 arrives as CS_WeakKey.
  /// </summary>
  private void SwigDirectorOnCertificateError(System.String url, int status, IntPtr certificate, IntPtr response) {
    OnCertificateError(url, (LansaNix.CertificateStatus)status, (certificate == IntPtr.Zero) ? null : new Certificate(certificate, false), (response == IntPtr.Zero) ? null : new CertificateErrorResponse(response, false));
  }

  private void SwigDirectorOnRequestMediaStream(IntPtr request) {
    OnRequestMediaStream((request == IntPtr.Zero) ? null : new MediaStreamRequest(request, false));
  }

  private void SwigDirectorOnTextInputTypeChanged(int type, bool canComposeInline) {
    OnTextInputTypeChanged((LansaNix.TextInputControlType)type, canComposeInline);
  }

  private void SwigDirectorOnCaretRectChanged(uint x, uint y, uint width, uint height) {
    OnCaretRectChanged(x, y, width, height);
  }

  private void SwigDirectorOnIMEShouldCancelComposition() {
    OnIMEShouldCancelComposition();
  }

  /// <summary>
  /// Each parameter list mirrors the native callback signature for its slot. IntPtr parameters
  /// carry native object pointers that get wrapped, and int parameters carry enum values before the
  /// cast.
  /// </summary>
  internal delegate void SwigDelegateViewListenerBase_0();
  internal delegate int SwigDelegateViewListenerBase_1();
  internal delegate void SwigDelegateViewListenerBase_2(IntPtr view);
  internal delegate void SwigDelegateViewListenerBase_3(IntPtr handle, bool usesSharedMemory, int width, int height);
  internal delegate void SwigDelegateViewListenerBase_4(int frameId, string validatedPath, bool isMainFrame);
  internal delegate void SwigDelegateViewListenerBase_5(int frameId, string validatedPath, bool isMainFrame, string error);
  internal delegate void SwigDelegateViewListenerBase_6(string url, IntPtr response);
  internal delegate void SwigDelegateViewListenerBase_7(int frameId, string path, bool isMainFrame);
  internal delegate void SwigDelegateViewListenerBase_8(int frameId, string path, bool isMainFrame);
  internal delegate void SwigDelegateViewListenerBase_9();
  internal delegate void SwigDelegateViewListenerBase_10();
  internal delegate void SwigDelegateViewListenerBase_11(string path);
  internal delegate void SwigDelegateViewListenerBase_12(IntPtr error);
  internal delegate void SwigDelegateViewListenerBase_13(int level, string message, string sourceId, int line);
  internal delegate void SwigDelegateViewListenerBase_14(int cursor);
  internal delegate void SwigDelegateViewListenerBase_15(string eventName, IntPtr arguments);
  internal delegate void SwigDelegateViewListenerBase_16(string message, string defaultPrompt, string frameUrl, int messageType);
  internal delegate void SwigDelegateViewListenerBase_17(bool isProxy, string host, uint port, string realm, string scheme);
  internal delegate void SwigDelegateViewListenerBase_18(bool sharedMemory, uint width, uint height, IntPtr response);
  internal delegate void SwigDelegateViewListenerBase_19(IntPtr surface, bool usesSharedMemory);
  internal delegate void SwigDelegateViewListenerBase_20(string url, int status, IntPtr certificate, IntPtr response);
  internal delegate void SwigDelegateViewListenerBase_21(IntPtr request);
  internal delegate void SwigDelegateViewListenerBase_22(int type, bool canComposeInline);
  internal delegate void SwigDelegateViewListenerBase_23(uint x, uint y, uint width, uint height);
  internal delegate void SwigDelegateViewListenerBase_24();

  private SwigDelegateViewListenerBase_0 swigDelegate0;
  private SwigDelegateViewListenerBase_1 swigDelegate1;
  private SwigDelegateViewListenerBase_2 swigDelegate2;
  private SwigDelegateViewListenerBase_3 swigDelegate3;
  private SwigDelegateViewListenerBase_4 swigDelegate4;
  private SwigDelegateViewListenerBase_5 swigDelegate5;
  private SwigDelegateViewListenerBase_6 swigDelegate6;
  private SwigDelegateViewListenerBase_7 swigDelegate7;
  private SwigDelegateViewListenerBase_8 swigDelegate8;
  private SwigDelegateViewListenerBase_9 swigDelegate9;
  private SwigDelegateViewListenerBase_10 swigDelegate10;
  private SwigDelegateViewListenerBase_11 swigDelegate11;
  private SwigDelegateViewListenerBase_12 swigDelegate12;
  private SwigDelegateViewListenerBase_13 swigDelegate13;
  private SwigDelegateViewListenerBase_14 swigDelegate14;
  private SwigDelegateViewListenerBase_15 swigDelegate15;
  private SwigDelegateViewListenerBase_16 swigDelegate16;
  private SwigDelegateViewListenerBase_17 swigDelegate17;
  private SwigDelegateViewListenerBase_18 swigDelegate18;
  private SwigDelegateViewListenerBase_19 swigDelegate19;
  private SwigDelegateViewListenerBase_20 swigDelegate20;
  private SwigDelegateViewListenerBase_21 swigDelegate21;
  private SwigDelegateViewListenerBase_22 swigDelegate22;
  private SwigDelegateViewListenerBase_23 swigDelegate23;
  private SwigDelegateViewListenerBase_24 swigDelegate24;

  /// <summary>
  /// Exact parameter types for each callback, indexed like the delegate slots.
  /// SwigDerivedClassHasMethod needs an exact match, so a list must change whenever its method's
  /// parameters do.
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
  private static Type[] swigMethodTypes13 = new Type[] { typeof(MessageLevel), typeof(string), typeof(string), typeof(int) };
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
}

}
