using System;

namespace LansaNix.Binding
{
  /// <summary>
  /// Stored information about a user defined type.
  /// </summary>
  internal struct UserDefinedType
  {
    /// <summary>
    /// Pairs a type name with the Type it stands for.
    /// </summary>
    internal string TypeName;
    internal Type Type;
  }

  /// <summary>
  /// Stored information about a user defined reader.
  /// </summary>
  internal struct UserDefinedTypeReader
  {
    /// <summary>
    /// Reader is stored as an untyped Delegate, with RealType kept beside it.
    /// </summary>
    internal Delegate Reader;
    internal Type RealType;
  }
}
