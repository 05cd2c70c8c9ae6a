namespace LansaNix.Binding
{
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// The arguments of one script call or event, read from native while the callback runs; the
  /// wrapper never owns them. Numbers arrive as double, and arrays and objects are not read.
  /// </summary>
  public class CallbackArguments
  {
    private HandleRef swigCPtr;

    internal CallbackArguments(IntPtr cPtr)
    {
      swigCPtr = new HandleRef(this, cPtr);
    }

    public object this[int index]
    {
      get
      {
        switch ((ValueType)LansaNix_NativePINVOKE.CallbackArguments_GetType(swigCPtr, index))
        {
          case ValueType.Null: return null;
          case ValueType.Boolean: return LansaNix_NativePINVOKE.CallbackArguments_GetBoolean(swigCPtr, index);
          case ValueType.String: return LansaNix_NativePINVOKE.CallbackArguments_GetString(swigCPtr, index);
          default: return LansaNix_NativePINVOKE.CallbackArguments_GetNumber(swigCPtr, index);
        }
      }
    }
  }
}
