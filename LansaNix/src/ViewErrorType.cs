/*
 * View error kinds starting at VE_Success as 0; VE_Count is 11, the number of kinds before it.
 */
namespace LansaNix {
public enum ViewErrorType {
  VE_Success,
  VE_FailedCreation,
  VE_FailedRenderingCreation,
  VE_ClickThroughFailed,
  VE_InvalidPath,
  VE_ChildCompositionFailed,
  VE_InvalidCall,
  VE_FrameAlreadyInFlight,
  VE_FrameNotReady,
  VE_FrameNotRequeted,
  VE_AbnormalTermination,
  VE_Count
}

}
