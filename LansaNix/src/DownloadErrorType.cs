/*
 * Download outcomes; DET_Count equals 2, the number of members before it.
 */
namespace LansaNix {
public enum DownloadErrorType {
  DET_Success,
  DET_DownloadOperationFailed,
  DET_Count
}

}
