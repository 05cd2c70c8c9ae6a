/*
 * Each binding gets an integer id and a native handle. Add stores the delegate under a new id, has
 * the view register it and records the handle it returns. The unbind methods clear both maps
 * through Forget and then tell the view. OnCall finds the delegate by the id native passes back
 * and invokes it with converted arguments.
 */
namespace LansaNix.Binding
{
  using System;
  using System.Collections.Generic;
  using System.Reflection;
  using System.Runtime.ExceptionServices;

  /// <summary>
  /// A view's managed bindings. Native gets one callback, kept alive in a field here, plus an id
  /// per binding; on a call it reads the arguments, converts them to the bound delegate's
  /// parameter types and invokes that delegate.
  /// </summary>
  internal class Binder
  {
    private readonly View view;
    private readonly ManagedCallback callback;
    private readonly Dictionary<int, Delegate> handlers = new Dictionary<int, Delegate>();
    /// <summary>
    /// Native handle to id. With handlers this stays one-to-one, so forgetting a handle also frees
    /// its delegate.
    /// </summary>
    private readonly Dictionary<IntPtr, int> ids = new Dictionary<IntPtr, int>();
    private int lastId;

    internal Binder(View view)
    {
      this.view = view;
      // One delegate instance serves every binding; native tells bindings apart by the id it
      // passes along.
      callback = OnCall;
    }

    internal BoundEventHandle BindCall(string name, Delegate handler)
    {
      return Add(handler, id => view.BindCallImpl(name, callback, id));
    }

    internal BoundEventHandle RegisterForEvent(string name, Delegate handler)
    {
      return Add(handler, id => view.RegisterForEventImpl(name, callback, id));
    }

    internal void UnregisterFromEvent(IntPtr handle)
    {
      Forget(handle);
      view.UnregisterFromEvent(handle);
    }

    internal void UnbindCall(IntPtr handle)
    {
      Forget(handle);
      view.UnbindCall(handle);
    }

    /// <summary>
    /// Drops every binding whose delegate targets this object.
    /// </summary>
    internal void UnbindObject(object target)
    {
      // Iterates over a copy, because Forget removes from ids and changing a Dictionary during
      // foreach throws.
      foreach (KeyValuePair<IntPtr, int> entry in new List<KeyValuePair<IntPtr, int>>(ids))
      {
        if (handlers[entry.Value].Target != target)
          continue;
        Forget(entry.Key);
        view.UnbindObject(entry.Key);
      }
    }

    private BoundEventHandle Add(Delegate handler, Func<int, IntPtr> bind)
    {
      // Pre-increment makes the first id 1.
      int id = ++lastId;
      handlers[id] = handler;
      IntPtr handle = bind(id);
      ids[handle] = id;
      return new BoundEventHandle { Handle = handle };
    }

    private void Forget(IntPtr handle)
    {
      int id;
      if (ids.TryGetValue(handle, out id))
        handlers.Remove(id);
      ids.Remove(handle);
    }

    private void OnCall(IntPtr data, double id)
    {
      Delegate handler;
      if (!handlers.TryGetValue((int)id, out handler))
        return;
      CallbackArguments arguments = new CallbackArguments(data);
      ParameterInfo[] parameters = handler.Method.GetParameters();
      object[] values = new object[parameters.Length];
      // Numbers arrive as double. Convert.ChangeType to int rounds to the nearest even number, so
      // 2.5 becomes 2 and 2.7 becomes 3.
      for (int i = 0; i < values.Length; i++)
        values[i] = Convert.ChangeType(arguments[i], parameters[i].ParameterType);
      try
      {
        handler.DynamicInvoke(values);
      }
      catch (TargetInvocationException e)
      {
        // Rethrows the handler's own exception with its original stack trace, not the reflection
        // wrapper.
        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
      }
    }
  }
}
