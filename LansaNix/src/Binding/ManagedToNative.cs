/*
 * Declares a callback shape that takes a raw pointer and a double identifier.
 */
namespace LansaNix.Binding
{
  using System;

  internal delegate void ManagedCallback(IntPtr data, double id);
}
