/*
 * Kinds of certificate problem; ViewListenerBase casts the native int by position, so 0 is
 * CS_CommonNameInvalid and 9 is CS_WeakKey.
 */
namespace LansaNix {
public enum CertificateStatus {
  CS_CommonNameInvalid,
  CS_DateInvalid,
  CS_AuthorityInvalid,
  CS_NoRevocationMechanism,
  CS_UnableToCheckRevocation,
  CS_Revoked,
  CS_Invalid,
  CS_WeakSignatureAlgorithm,
  CS_NonUniqueName,
  CS_WeakKey
}

}
