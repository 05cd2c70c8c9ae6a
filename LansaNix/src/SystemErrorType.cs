/*
 * System error outcomes; SE_Success is 0 and SE_Count is 4, the number of members before it.
 */
namespace LansaNix {
public enum SystemErrorType {
  SE_Success,
  SE_InternalError,
  SE_InvalidKey,
  SE_MissingComponent,
  SE_Count
}

}
