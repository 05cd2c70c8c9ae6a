/*
 * Integer codes name the kinds of bound values; the numbering jumps from 7 to 10, skipping 8 and
 * 9.
 */
using System;

namespace LansaNix.Binding
{
  public enum ValueType : int
  {
    Null = 0,
    Boolean = 1,
    Integer = 2,
    UInteger = 3,
    Number = 4,
    String = 5,
    Array = 6,
    Object = 7,
    SByte = 10,
    Byte = 11,
  }
}
