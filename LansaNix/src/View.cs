/*
 * Wraps a native view and exposes its input, sizing, frame, navigation, script and IME operations.
 * Most members call a P/Invoke function on the stored pointer and convert the result, casting ints
 * to enums and turning returned wide-string pointers into managed strings. Binding calls and event
 * registration go through the Binder, which is created in the constructor. The Binder calls back
 * into the internal *Impl and Unbind/Unregister methods here, which take raw native handles.
 * Instances are created only internally, and Dispose frees the native view only when this wrapper
 * owns it.
 */
namespace LansaNix {
  using System;
  using System.Runtime.InteropServices;

  public class View : IDisposable {
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;
    /// <summary>
    /// Built once per view and never replaced or disposed here; the public bind and register
    /// methods depend on it being non-null.
    /// </summary>
    internal Binding.Binder Binder;

    internal View(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
      // The Binder gets this view before the constructor returns, so it may call back into the
      // internal native methods below.
      Binder = new Binding.Binder(this);
    }

    internal static HandleRef getCPtr(View obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~View() {
      Dispose();
    }

    public virtual void Dispose() {
      lock(this) {
        // Only the native view is released; the Binder and any callbacks it holds are left
        // untouched.
        if(swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            LansaNix_NativePINVOKE.delete_View(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
        GC.SuppressFinalize(this);
      }
    }

    /// <summary>
    /// Delegates to the Binder, which returns a handle that can later be passed to UnbindCall.
    /// </summary>
    public BoundEventHandle BindCall(string name, Delegate handler)
    {
        return Binder.BindCall(name, handler);
    }

    public BoundEventHandle RegisterForEvent(string name, Delegate handler)
    {
        return Binder.RegisterForEvent(name, handler);
    }

    /// <summary>
    /// Passing a null handle throws NullReferenceException when its Handle property is read.
    /// </summary>
    public void UnregisterFromEvent(BoundEventHandle handle)
    {
        Binder.UnregisterFromEvent(handle.Handle);
    }

    public void UnbindCall(BoundEventHandle handle)
    {
        Binder.UnbindCall(handle.Handle);
    }

    /// <summary>
    /// Unlike the two methods above, this takes the target object itself and leaves it to the
    /// Binder to find what to release.
    /// </summary>
    public void UnbindObject(object target)
    {
        Binder.UnbindObject(target);
    }

    public virtual ViewType GetViewType() {
      ViewType ret = (ViewType)LansaNix_NativePINVOKE.View_GetViewType(swigCPtr);
      return ret;
    }

    public virtual void Destroy() {
      LansaNix_NativePINVOKE.View_Destroy(swigCPtr);
    }

    public virtual void SetFocus() {
      LansaNix_NativePINVOKE.View_SetFocus(swigCPtr);
    }

    public virtual void KillFocus() {
      LansaNix_NativePINVOKE.View_KillFocus(swigCPtr);
    }

    /// <summary>
    /// A null argument becomes a zero pointer; any exception the native side recorded is rethrown
    /// afterwards.
    /// </summary>
    public virtual void MouseEvent(MouseEventData arg0) {
      LansaNix_NativePINVOKE.View_MouseEvent(swigCPtr, MouseEventData.getCPtr(arg0));
      if (LansaNix_NativePINVOKE.SWIGPendingException.Pending) throw LansaNix_NativePINVOKE.SWIGPendingException.Retrieve();
    }

    public virtual void KeyEvent(KeyEventData arg0) {
      LansaNix_NativePINVOKE.View_KeyEvent(swigCPtr, KeyEventData.getCPtr(arg0));
      if (LansaNix_NativePINVOKE.SWIGPendingException.Pending) throw LansaNix_NativePINVOKE.SWIGPendingException.Retrieve();
    }

    /// <summary>
    /// Passes the wrapper's native pointer together with count; the managed side does not compare
    /// count against anything.
    /// </summary>
    public virtual void TouchEvent(TouchEventData events, uint count) {
      LansaNix_NativePINVOKE.View_TouchEvent(swigCPtr, TouchEventData.getCPtr(events), count);
    }

    public virtual void MouseActivate() {
      LansaNix_NativePINVOKE.View_MouseActivate(swigCPtr);
    }

    public virtual int GetWidth() {
      int ret = LansaNix_NativePINVOKE.View_GetWidth(swigCPtr);
      return ret;
    }

    public virtual int GetHeight() {
      int ret = LansaNix_NativePINVOKE.View_GetHeight(swigCPtr);
      return ret;
    }

    public virtual void Resize(uint width, uint height) {
      LansaNix_NativePINVOKE.View_Resize(swigCPtr, width, height);
    }

    public virtual void IssueMouseOnUIQuery(float normX, float normY) {
      LansaNix_NativePINVOKE.View_IssueMouseOnUIQuery(swigCPtr, normX, normY);
    }

    public virtual void FetchMouseOnUIQuery() {
      LansaNix_NativePINVOKE.View_FetchMouseOnUIQuery(swigCPtr);
    }

    public virtual bool IsMouseOnView() {
      bool ret = LansaNix_NativePINVOKE.View_IsMouseOnView(swigCPtr);
      return ret;
    }

    public virtual void SetClickThroughAlphaThreshold(float threshold) {
      LansaNix_NativePINVOKE.View_SetClickThroughAlphaThreshold(swigCPtr, threshold);
    }

    public virtual float GetClickThroughAlphaThreshold() {
      float ret = LansaNix_NativePINVOKE.View_GetClickThroughAlphaThreshold(swigCPtr);
      return ret;
    }

    public virtual void SetTargetFramerate(int target) {
      LansaNix_NativePINVOKE.View_SetTargetFramerate(swigCPtr, target);
    }

    public virtual int GetTargetFramerate() {
      int ret = LansaNix_NativePINVOKE.View_GetTargetFramerate(swigCPtr);
      return ret;
    }

    public virtual bool IsOnDemand() {
      bool ret = LansaNix_NativePINVOKE.View_IsOnDemand(swigCPtr);
      return ret;
    }

    /// <summary>
    /// Both overloads return the native status as a ViewErrorType; the second also forwards a
    /// caller-supplied time value.
    /// </summary>
    public virtual ViewErrorType RequestFrame() {
      ViewErrorType ret = (ViewErrorType)LansaNix_NativePINVOKE.View_RequestFrame__SWIG_0(swigCPtr);
      return ret;
    }

    public virtual ViewErrorType RequestFrame(double timeSinceArbitraryMoment) {
      ViewErrorType ret = (ViewErrorType)LansaNix_NativePINVOKE.View_RequestFrame__SWIG_1(swigCPtr, timeSinceArbitraryMoment);
      return ret;
    }

    public virtual ViewErrorType PeekFrameReady() {
      ViewErrorType ret = (ViewErrorType)LansaNix_NativePINVOKE.View_PeekFrameReady(swigCPtr);
      return ret;
    }

    public virtual ViewErrorType FetchSurface() {
      ViewErrorType ret = (ViewErrorType)LansaNix_NativePINVOKE.View_FetchSurface(swigCPtr);
      return ret;
    }

    public virtual ViewErrorType DrawSurface() {
      ViewErrorType ret = (ViewErrorType)LansaNix_NativePINVOKE.View_DrawSurface(swigCPtr);
      return ret;
    }

    public virtual bool UsesSharedMemory() {
      bool ret = LansaNix_NativePINVOKE.View_UsesSharedMemory(swigCPtr);
      return ret;
    }

    public virtual bool IsTransparent() {
      bool ret = LansaNix_NativePINVOKE.View_IsTransparent(swigCPtr);
      return ret;
    }

    public virtual bool SupportsClickThrough() {
      bool ret = LansaNix_NativePINVOKE.View_SupportsClickThrough(swigCPtr);
      return ret;
    }

    public virtual void Redraw() {
      LansaNix_NativePINVOKE.View_Redraw(swigCPtr);
    }

    public virtual void DownloadUrl(string path) {
      LansaNix_NativePINVOKE.View_DownloadUrl(swigCPtr, path);
    }

    public virtual void Load(string path) {
      LansaNix_NativePINVOKE.View_Load(swigCPtr, path);
    }

    public virtual void Reload(bool ignoreCache) {
      LansaNix_NativePINVOKE.View_Reload(swigCPtr, ignoreCache);
    }

    /// <summary>
    /// The native call returns a wide-string pointer, which is converted to a managed string; the
    /// three path getters below work the same way.
    /// </summary>
    public virtual string GetCurentViewPath() {
      IntPtr tempPtr = LansaNix_NativePINVOKE.View_GetCurentViewPath(swigCPtr);
      string ret = LansaNix_NativePINVOKE.SWIGWStringHelper.CreateWString(tempPtr);
      return ret;
    }

    public virtual string GetLastRequestedPath() {
      IntPtr tempPtr = LansaNix_NativePINVOKE.View_GetLastRequestedPath(swigCPtr);
      string ret = LansaNix_NativePINVOKE.SWIGWStringHelper.CreateWString(tempPtr);
      return ret;
    }

    public virtual string GetLastLoadedPath() {
      IntPtr tempPtr = LansaNix_NativePINVOKE.View_GetLastLoadedPath(swigCPtr);
      string ret = LansaNix_NativePINVOKE.SWIGWStringHelper.CreateWString(tempPtr);
      return ret;
    }

    public virtual string GetLastFailedPath() {
      IntPtr tempPtr = LansaNix_NativePINVOKE.View_GetLastFailedPath(swigCPtr);
      string ret = LansaNix_NativePINVOKE.SWIGWStringHelper.CreateWString(tempPtr);
      return ret;
    }

    /// <summary>
    /// Takes the raw native handle; reached from the public UnregisterFromEvent through the Binder.
    /// </summary>
    internal void UnregisterFromEvent(IntPtr handle) {
      LansaNix_NativePINVOKE.View_UnregisterFromEvent(swigCPtr, handle);
    }

    internal void UnbindCall(IntPtr handle) {
      LansaNix_NativePINVOKE.View_UnbindCall(swigCPtr, handle);
    }

    internal void UnbindObject(IntPtr arg0) {
      LansaNix_NativePINVOKE.View_UnbindObject(swigCPtr, arg0);
    }

    public virtual uint GetId() {
      uint ret = LansaNix_NativePINVOKE.View_GetId(swigCPtr);
      return ret;
    }

    public virtual void ExecuteScript(string script) {
      LansaNix_NativePINVOKE.View_ExecuteScript(swigCPtr, script);
    }

    public virtual void TriggerEvent(string eventName) {
      LansaNix_NativePINVOKE.View_TriggerEvent(swigCPtr, eventName);
    }

    public virtual void ReplyToJavaScriptMessage(bool success, string userInput) {
      LansaNix_NativePINVOKE.View_ReplyToJavaScriptMessage(swigCPtr, success, userInput);
    }

    public virtual void AuthCredentialsResponse(string username, string password, bool success) {
      LansaNix_NativePINVOKE.View_AuthCredentialsResponse(swigCPtr, username, password, success);
    }

    /// <summary>
    /// The error enum is sent as its int value alongside the message.
    /// </summary>
    public virtual void SetScriptError(ScriptCallErrorType error, string message) {
      LansaNix_NativePINVOKE.View_SetScriptError(swigCPtr, (int)error, message);
    }

    public virtual void InterceptURLRequests(bool intercept) {
      LansaNix_NativePINVOKE.View_InterceptURLRequests(swigCPtr, intercept);
    }

    public virtual void IMEActivate(bool active) {
      LansaNix_NativePINVOKE.View_IMEActivate(swigCPtr, active);
    }

    public virtual bool IMEIsActive() {
      bool ret = LansaNix_NativePINVOKE.View_IMEIsActive(swigCPtr);
      return ret;
    }

    /// <summary>
    /// Passes the composition text and three unsigned positions through unchanged; the bool result
    /// comes from the native side.
    /// </summary>
    public virtual bool IMESetComposition(string composition, uint cursorPos, uint targetStart, uint targetEnd) {
      bool ret = LansaNix_NativePINVOKE.View_IMESetComposition(swigCPtr, composition, cursorPos, targetStart, targetEnd);
      return ret;
    }

    public virtual bool IMEConfirmComposition(string composition) {
      bool ret = LansaNix_NativePINVOKE.View_IMEConfirmComposition(swigCPtr, composition);
      return ret;
    }

    public virtual bool IMECancelComposition() {
      bool ret = LansaNix_NativePINVOKE.View_IMECancelComposition(swigCPtr);
      return ret;
    }

    /// <summary>
    /// Returns null when the native binder pointer is zero; otherwise it returns a new non-owning
    /// wrapper, so disposing that wrapper never deletes the native binder.
    /// </summary>
    internal DotNetBinder GetBinder() {
      IntPtr cPtr = LansaNix_NativePINVOKE.View_GetBinder(swigCPtr);
      DotNetBinder ret = (cPtr == IntPtr.Zero) ? null : new DotNetBinder(cPtr, false);
      return ret;
    }

    /// <summary>
    /// Hands the managed callback and its integer id to native code and returns the native handle
    /// that later identifies this binding for unbinding.
    /// </summary>
    internal IntPtr BindCallImpl(String name, Binding.ManagedCallback callback, int id) {
      return LansaNix_NativePINVOKE.View_BindCallImpl(swigCPtr, name, callback, id);
    }

    /// <summary>
    /// Same as BindCallImpl, but it registers for a named event, and the returned handle is later
    /// given to UnregisterFromEvent.
    /// </summary>
    internal IntPtr RegisterForEventImpl(String name, Binding.ManagedCallback callback, int id) {
      return LansaNix_NativePINVOKE.View_RegisterForEventImpl(swigCPtr, name, callback, id);
    }
  }
}
