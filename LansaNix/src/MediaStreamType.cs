/*
 * Media capture stream kinds: audio is 0, video is 1.
 */
namespace LansaNix {
public enum MediaStreamType {
  MST_DEVICE_AUDIO_CAPTURE,
  MST_DEVICE_VIDEO_CAPTURE
}

}
