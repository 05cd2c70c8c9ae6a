/*
 * Wraps a native browser-view listener object so that managed subclasses can receive its
 * callbacks. The public constructor creates the native object. SwigDirectorConnect then builds one
 * delegate per callback and hands all 26 to the native side in a fixed order. Each private
 * SwigDirector method turns raw native arguments (pointers, integer codes, array-and-length pairs)
 * into managed wrappers, enums and string arrays before calling the overridable handler. The
 * native pointer in swigCPtr is shared by construction, director connection and Dispose, and
 * Dispose frees the native object only when this instance owns it.
 */
namespace LansaNix {

using System;
using System.Runtime.InteropServices;

public class BrowserViewListenerBase : ViewListenerBase {
  /// <summary>
  /// The base class receives the pointer converted by BrowserViewListenerBase_SWIGUpcast, while
  /// this class keeps the unconverted cPtr in swigCPtr. Later calls such as delete and
  /// director_connect use this class's own pointer. cMemoryOwn decides whether Dispose may delete
  /// the native object.
  /// </summary>
  internal BrowserViewListenerBase(IntPtr cPtr, bool cMemoryOwn) : base(LansaNix_NativePINVOKE.BrowserViewListenerBase_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Passes true for ownership, so a listener built here deletes its native object in Dispose. The
  /// chained constructor has already set swigCPtr, which SwigDirectorConnect needs before it passes
  /// the pointer to native code; registration with UnmanagedReference happens only after the
  /// callbacks are connected.
  /// </summary>
  public BrowserViewListenerBase() : this(LansaNix_NativePINVOKE.new_BrowserViewListenerBase(), true) {
    SwigDirectorConnect();
    UnmanagedReference.Register(swigCPtr);
  }

  /// <summary>
  /// A null listener maps to a zero handle, so callers can pass "no listener" to native code
  /// without a null check.
  /// </summary>
  internal static HandleRef getCPtr(BrowserViewListenerBase obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The finalizer runs the same Dispose path, so an undisposed listener still releases its native
  /// object during garbage collection.
  /// </summary>
  ~BrowserViewListenerBase() {
    Dispose();
  }

  /// <summary>
  /// Unregistering happens outside the lock and runs on every call, including repeated ones.
  /// </summary>
  public override void Dispose() {
    UnmanagedReference.Unregister(swigCPtr);
    lock(this) {
      // A zero handle marks an already disposed listener, so a second Dispose skips deletion and
      // does not free the native object twice.
      if (swigCPtr.Handle != IntPtr.Zero) {
        // Clearing swigCMemOwn before the delete call keeps a later Dispose from deleting again;
        // non-owning wrappers only drop their handle.
        if (swigCMemOwn) {
          swigCMemOwn = false;
          LansaNix_NativePINVOKE.delete_BrowserViewListenerBase(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      // Once disposed, the finalizer is no longer needed, and base.Dispose still runs on every
      // call so the base class can release its own state.
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  /// <summary>
  /// The default does nothing, so history results are ignored unless a subclass overrides this
  /// handler.
  /// </summary>
  public virtual void OnHistoryObtained(string[] previous, string[] next) {
  }

  /// <summary>
  /// The delegates are stored in fields rather than locals so they stay reachable for the garbage
  /// collector for as long as this object lives, while native code holds them as callbacks. Their
  /// order in the director_connect call must match the native side's parameter order, 0 through 25.
  /// </summary>
  private void SwigDirectorConnect() {
    swigDelegate0 = new SwigDelegateBrowserViewListenerBase_0(SwigDirectorRelease);
    // GetViewListenerType, CreateSurface and DestroySurface are hooked only when a subclass
    // declares them. Otherwise delegates 1, 18 and 19 stay null when passed to director_connect.
    if (SwigDerivedClassHasMethod("GetViewListenerType", swigMethodTypes1))
      swigDelegate1 = new SwigDelegateBrowserViewListenerBase_1(SwigDirectorGetViewListenerType);
    swigDelegate2 = new SwigDelegateBrowserViewListenerBase_2(SwigDirectorOnViewCreated);
    swigDelegate3 = new SwigDelegateBrowserViewListenerBase_3(SwigDirectorOnDraw);
    swigDelegate4 = new SwigDelegateBrowserViewListenerBase_4(SwigDirectorOnFinishLoad);
    swigDelegate5 = new SwigDelegateBrowserViewListenerBase_5(SwigDirectorOnFailLoad);
    swigDelegate6 = new SwigDelegateBrowserViewListenerBase_6(SwigDirectorOnURLRequest);
    swigDelegate7 = new SwigDelegateBrowserViewListenerBase_7(SwigDirectorOnReadyForBindings);
    swigDelegate8 = new SwigDelegateBrowserViewListenerBase_8(SwigDirectorOnBindingsReleased);
    swigDelegate9 = new SwigDelegateBrowserViewListenerBase_9(SwigDirectorOnStartLoading);
    swigDelegate10 = new SwigDelegateBrowserViewListenerBase_10(SwigDirectorOnStopLoading);
    swigDelegate11 = new SwigDelegateBrowserViewListenerBase_11(SwigDirectorOnNavigateTo);
    swigDelegate12 = new SwigDelegateBrowserViewListenerBase_12(SwigDirectorOnError);
    swigDelegate13 = new SwigDelegateBrowserViewListenerBase_13(SwigDirectorOnScriptMessage);
    swigDelegate14 = new SwigDelegateBrowserViewListenerBase_14(SwigDirectorOnCursorChanged);
    swigDelegate15 = new SwigDelegateBrowserViewListenerBase_15(SwigDirectorOnCallback);
    swigDelegate16 = new SwigDelegateBrowserViewListenerBase_16(SwigDirectorOnJavaScriptMessage);
    swigDelegate17 = new SwigDelegateBrowserViewListenerBase_17(SwigDirectorOnGetAuthCredentials);
    if (SwigDerivedClassHasMethod("CreateSurface", swigMethodTypes18))
      swigDelegate18 = new SwigDelegateBrowserViewListenerBase_18(SwigDirectorCreateSurface);
    if (SwigDerivedClassHasMethod("DestroySurface", swigMethodTypes19))
      swigDelegate19 = new SwigDelegateBrowserViewListenerBase_19(SwigDirectorDestroySurface);
    swigDelegate20 = new SwigDelegateBrowserViewListenerBase_20(SwigDirectorOnCertificateError);
    swigDelegate21 = new SwigDelegateBrowserViewListenerBase_21(SwigDirectorOnRequestMediaStream);
    swigDelegate22 = new SwigDelegateBrowserViewListenerBase_22(SwigDirectorOnTextInputTypeChanged);
    swigDelegate23 = new SwigDelegateBrowserViewListenerBase_23(SwigDirectorOnCaretRectChanged);
    swigDelegate24 = new SwigDelegateBrowserViewListenerBase_24(SwigDirectorOnIMEShouldCancelComposition);
    swigDelegate25 = new SwigDelegateBrowserViewListenerBase_25(SwigDirectorOnHistoryObtained);
    LansaNix_NativePINVOKE.BrowserViewListenerBase_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4, swigDelegate5, swigDelegate6, swigDelegate7, swigDelegate8, swigDelegate9, swigDelegate10, swigDelegate11, swigDelegate12, swigDelegate13, swigDelegate14, swigDelegate15, swigDelegate16, swigDelegate17, swigDelegate18, swigDelegate19, swigDelegate20, swigDelegate21, swigDelegate22, swigDelegate23, swigDelegate24, swigDelegate25);
  }

  /// <summary>
  /// Finds the instance method with the exact parameter types, public or not, and reports whether
  /// its declaring type is a subclass of this class. A method declared only in this class or in an
  /// ancestor yields false.
  /// </summary>
  private bool SwigDerivedClassHasMethod(string methodName, Type[] methodTypes) {
    System.Reflection.MethodInfo methodInfo = this.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, methodTypes, null);
    bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(BrowserViewListenerBase));
    return hasDerivedMethod;
  }

  private void SwigDirectorRelease() {
    Release();
  }

  private int SwigDirectorGetViewListenerType() {
    return (int)GetViewListenerType();
  }

  private void SwigDirectorOnViewCreated(IntPtr view) {
    // A zero pointer reaches the override as null; otherwise it is wrapped with the ownership flag
    // false.
    OnViewCreated((view == IntPtr.Zero) ? null : new BrowserView(view, false));
  }

  private void SwigDirectorOnDraw(IntPtr handle, bool usesSharedMemory, int width, int height) {
    // Unlike the pointer arguments of other callbacks, the handle is wrapped even when it is zero,
    // so the override always receives a non-null SolrovioHandle.
    OnDraw(new SolrovioHandle(handle, false), usesSharedMemory, width, height);
  }

  private void SwigDirectorOnFinishLoad(int frameId, string validatedPath, bool isMainFrame) {
    OnFinishLoad(frameId, validatedPath, isMainFrame);
  }

  private void SwigDirectorOnFailLoad(int frameId, string validatedPath, bool isMainFrame, string error) {
    OnFailLoad(frameId, validatedPath, isMainFrame, error);
  }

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
  /// Unlike the view and response pointers, the error pointer is wrapped without a zero check, so
  /// the override always receives a ViewError object.
  /// </summary>
  private void SwigDirectorOnError(IntPtr error) {
    OnError(new ViewError(error, false));
  }

  private void SwigDirectorOnScriptMessage(int level, string message, string sourceId, int line) {
    // The native level arrives as an int and is cast to the enum. A value with no named member
    // still passes through as an unnamed enum value, because the cast does not check it.
    OnScriptMessage((ViewListenerBase.MessageLevel)level, message, sourceId, line);
  }

  private void SwigDirectorOnCursorChanged(int cursor) {
    OnCursorChanged((CursorTypes)cursor);
  }

  private void SwigDirectorOnCallback(string eventName, IntPtr arguments) {
    // The raw arguments pointer is handed to CallbackArguments as is, without a zero check or an
    // ownership flag.
    OnCallback(eventName, new LansaNix.Binding.CallbackArguments(arguments));
  }

  private void SwigDirectorOnJavaScriptMessage(string message, string defaultPrompt, string frameUrl, int messageType) {
    OnJavaScriptMessage(message, defaultPrompt, frameUrl, messageType);
  }

  private void SwigDirectorOnGetAuthCredentials(bool isProxy, string host, uint port, string realm, string scheme) {
    OnGetAuthCredentials(isProxy, host, port, realm, scheme);
  }

  private void SwigDirectorCreateSurface(bool sharedMemory, uint width, uint height, IntPtr response) {
    // Native width and height are unsigned here, unlike the signed values OnDraw receives; a zero
    // response pointer reaches the override as null.
    CreateSurface(sharedMemory, width, height, (response == IntPtr.Zero) ? null : new SurfaceResponse(response, false));
  }

  private void SwigDirectorDestroySurface(IntPtr surface, bool usesSharedMemory) {
    // As in OnDraw, the surface handle is wrapped even when it is zero.
    DestroySurface(new SolrovioHandle(surface, false), usesSharedMemory);
  }

  private void SwigDirectorOnCertificateError(string url, int status, IntPtr certificate, IntPtr response) {
    // The certificate and response pointers are checked separately, so either one can reach the
    // override as null while the other is wrapped.
    OnCertificateError(url, (CertificateStatus)status, (certificate == IntPtr.Zero) ? null : new Certificate(certificate, false), (response == IntPtr.Zero) ? null : new CertificateErrorResponse(response, false));
  }

  private void SwigDirectorOnRequestMediaStream(IntPtr request) {
    OnRequestMediaStream((request == IntPtr.Zero) ? null : new MediaStreamRequest(request, false));
  }

  private void SwigDirectorOnTextInputTypeChanged(int type, bool canComposeInline) {
    // The type code is cast to TextInputControlType in the same unchecked way as the other enum
    // arguments.
    OnTextInputTypeChanged((TextInputControlType)type, canComposeInline);
  }

  private void SwigDirectorOnCaretRectChanged(uint x, uint y, uint width, uint height) {
    OnCaretRectChanged(x, y, width, height);
  }

  private void SwigDirectorOnIMEShouldCancelComposition() {
    OnIMEShouldCancelComposition();
  }

  private void SwigDirectorOnHistoryObtained(IntPtr previous, uint previousLength, IntPtr next, uint nextLength) {
    // Each history list arrives as a pointer plus an element count. Both are passed to the
    // conversion helper with the count cast to int, so a call with previousLength 2 and nextLength
    // 0 hands the helper the counts 2 and 0.
    OnHistoryObtained(LansaNix_NativePINVOKE.SolrovioWCharArrayToStringArrayHelper.Convert(previous, (int) previousLength), LansaNix_NativePINVOKE.SolrovioWCharArrayToStringArrayHelper.Convert(next, (int) nextLength));
  }

  /// <summary>
  /// Each array lists, in order, the parameter types of the override that matches the delegate with
  /// the same number. SwigDerivedClassHasMethod reads arrays 1, 18 and 19 here, and they must match
  /// those override signatures exactly or the lookup fails.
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

  /// <summary>
  /// These signatures give the native view of each callback: wrapped objects arrive as IntPtr,
  /// enums as int, and string arrays as pointer-and-length pairs. The matching SwigDirector methods
  /// convert them before calling the handler.
  /// </summary>
  internal delegate void SwigDelegateBrowserViewListenerBase_0();
  internal delegate int SwigDelegateBrowserViewListenerBase_1();
  internal delegate void SwigDelegateBrowserViewListenerBase_10();
  internal delegate void SwigDelegateBrowserViewListenerBase_11(string path);
  internal delegate void SwigDelegateBrowserViewListenerBase_12(IntPtr error);
  internal delegate void SwigDelegateBrowserViewListenerBase_13(int level, string message, string sourceId, int line);
  internal delegate void SwigDelegateBrowserViewListenerBase_14(int cursor);
  internal delegate void SwigDelegateBrowserViewListenerBase_15(string eventName, IntPtr arguments);
  internal delegate void SwigDelegateBrowserViewListenerBase_16(string message, string defaultPrompt, string frameUrl, int messageType);
  internal delegate void SwigDelegateBrowserViewListenerBase_17(bool isProxy, string host, uint port, string realm, string scheme);
  internal delegate void SwigDelegateBrowserViewListenerBase_18(bool sharedMemory, uint width, uint height, IntPtr response);
  internal delegate void SwigDelegateBrowserViewListenerBase_19(IntPtr surface, bool usesSharedMemory);
  internal delegate void SwigDelegateBrowserViewListenerBase_2(IntPtr view);
  internal delegate void SwigDelegateBrowserViewListenerBase_20(string url, int status, IntPtr certificate, IntPtr response);
  internal delegate void SwigDelegateBrowserViewListenerBase_21(IntPtr request);
  internal delegate void SwigDelegateBrowserViewListenerBase_22(int type, bool canComposeInline);
  internal delegate void SwigDelegateBrowserViewListenerBase_23(uint x, uint y, uint width, uint height);
  internal delegate void SwigDelegateBrowserViewListenerBase_24();
  internal delegate void SwigDelegateBrowserViewListenerBase_25(IntPtr previous, uint previousLength, IntPtr next, uint nextLength);
  internal delegate void SwigDelegateBrowserViewListenerBase_3(IntPtr handle, bool usesSharedMemory, int width, int height);
  internal delegate void SwigDelegateBrowserViewListenerBase_4(int frameId, string validatedPath, bool isMainFrame);
  internal delegate void SwigDelegateBrowserViewListenerBase_5(int frameId, string validatedPath, bool isMainFrame, string error);
  internal delegate void SwigDelegateBrowserViewListenerBase_6(string url, IntPtr response);
  internal delegate void SwigDelegateBrowserViewListenerBase_7(int frameId, string path, bool isMainFrame);
  internal delegate void SwigDelegateBrowserViewListenerBase_8(int frameId, string path, bool isMainFrame);
  internal delegate void SwigDelegateBrowserViewListenerBase_9();

  /// <summary>
  /// Holds the native pointer of this listener type. Dispose sets it to zero, and that zero value
  /// is what marks the listener as disposed.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// One field per delegate passed to director_connect keeps each callback alive. Fields 1, 18 and
  /// 19 stay null unless a subclass declares the matching method.
  /// </summary>
  private SwigDelegateBrowserViewListenerBase_0 swigDelegate0;
  private SwigDelegateBrowserViewListenerBase_1 swigDelegate1;
  private SwigDelegateBrowserViewListenerBase_2 swigDelegate2;
  private SwigDelegateBrowserViewListenerBase_3 swigDelegate3;
  private SwigDelegateBrowserViewListenerBase_4 swigDelegate4;
  private SwigDelegateBrowserViewListenerBase_5 swigDelegate5;
  private SwigDelegateBrowserViewListenerBase_6 swigDelegate6;
  private SwigDelegateBrowserViewListenerBase_7 swigDelegate7;
  private SwigDelegateBrowserViewListenerBase_8 swigDelegate8;
  private SwigDelegateBrowserViewListenerBase_9 swigDelegate9;
  private SwigDelegateBrowserViewListenerBase_10 swigDelegate10;
  private SwigDelegateBrowserViewListenerBase_11 swigDelegate11;
  private SwigDelegateBrowserViewListenerBase_12 swigDelegate12;
  private SwigDelegateBrowserViewListenerBase_13 swigDelegate13;
  private SwigDelegateBrowserViewListenerBase_14 swigDelegate14;
  private SwigDelegateBrowserViewListenerBase_15 swigDelegate15;
  private SwigDelegateBrowserViewListenerBase_16 swigDelegate16;
  private SwigDelegateBrowserViewListenerBase_17 swigDelegate17;
  private SwigDelegateBrowserViewListenerBase_18 swigDelegate18;
  private SwigDelegateBrowserViewListenerBase_19 swigDelegate19;
  private SwigDelegateBrowserViewListenerBase_20 swigDelegate20;
  private SwigDelegateBrowserViewListenerBase_21 swigDelegate21;
  private SwigDelegateBrowserViewListenerBase_22 swigDelegate22;
  private SwigDelegateBrowserViewListenerBase_23 swigDelegate23;
  private SwigDelegateBrowserViewListenerBase_24 swigDelegate24;
  private SwigDelegateBrowserViewListenerBase_25 swigDelegate25;
}

}
