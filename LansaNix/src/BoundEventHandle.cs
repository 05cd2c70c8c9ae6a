/*
 * Value type carrying one native pointer, readable only inside this assembly.
 */
namespace LansaNix {
using System;

public struct BoundEventHandle {
  internal IntPtr Handle;
}

}
