/*
 * Script call outcomes, with SCE_Success as 0 and the errors after it.
 */
namespace LansaNix {
public enum ScriptCallErrorType {
  SCE_Success,
  SCE_ArgumentType,
  SCE_NoSuchMethod,
  SCE_NoResult
}

}
