/*
 * JavaScript message kinds numbered 0 to 2: alert, confirm, prompt.
 */
namespace LansaNix {
public enum JavaScriptMessageType {
  JSMT_Alert,
  JSMT_Confirm,
  JSMT_Prompt
}

}
