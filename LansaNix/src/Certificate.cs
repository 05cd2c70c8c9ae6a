/*
 * Wraps a native certificate object behind a HandleRef and exposes its fields as managed values.
 * The byte fields are fetched as raw native pointers by the public Get methods and copied once
 * into cached managed arrays. Subject and issuer come back as non-owning CertificatePrincipal
 * wrappers. Dispose only drops the handle, and no finalizer is declared, so this class never frees
 * the native object.
 */
using System;
using System.Runtime.InteropServices;

namespace LansaNix {

public class Certificate : IDisposable {
  private HandleRef swigCPtr;
  /// <summary>
  /// When true the wrapper counts as owner of the native object, which changes what Dispose does.
  /// </summary>
  protected bool swigCMemOwn;

  internal Certificate(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    // The HandleRef keeps this wrapper reachable while its pointer is in use by a native call.
    swigCPtr = new HandleRef(this, cPtr);
  }

  byte[] m_SerialNumberStorage;

  public byte[] SerialNumber {
    get {
        if (m_SerialNumberStorage == null) {
            // The copy length comes from the native side; a length of 0 yields an empty array and
            // nothing is copied.
            int size = (int)SerialNumberLength;
            m_SerialNumberStorage = new byte[size];
            IntPtr serialNumber = GetSerialNumber();
            Marshal.Copy(serialNumber, m_SerialNumberStorage, 0, size);
        }
        // The same array instance is returned on every later read, so a caller who edits it
        // changes what later reads see.
        return m_SerialNumberStorage;
    }
  }

  byte[] m_FingerprintStorage;

  public byte[] Fingerprint {
    get {
        if (m_FingerprintStorage == null) {
            // Exactly 20 bytes are copied from the native pointer, so the native buffer must hold
            // at least that many.
            m_FingerprintStorage = new byte[20];
            IntPtr fingerprint = GetFingerprint();
            Marshal.Copy(fingerprint, m_FingerprintStorage, 0, 20);
        }
        return m_FingerprintStorage;
    }
  }

  byte[] m_FingerprintCAStorage;

  public byte[] FingerprintCA {
    get {
        if (m_FingerprintCAStorage == null) {
            m_FingerprintCAStorage = new byte[20];
            IntPtr fingerprintCA = GetFingerprintCA();
            Marshal.Copy(fingerprintCA, m_FingerprintCAStorage, 0, 20);
        }
        return m_FingerprintCAStorage;
    }
  }

  uint SerialNumberLength {
    get {
      uint ret = LansaNix_NativePINVOKE.Certificate_SerialNumberLength_get(swigCPtr);
      return ret;
    } 
  }

  public CertificatePrincipal Subject {
    get {
      IntPtr cPtr = LansaNix_NativePINVOKE.Certificate_Subject_get(swigCPtr);
      // A fresh non-owning wrapper is built on each read, and a null native pointer yields null.
      CertificatePrincipal ret = (cPtr == IntPtr.Zero) ? null : new CertificatePrincipal(cPtr, false);
      return ret;
    } 
  }

  public CertificatePrincipal Issuer {
    get {
      IntPtr cPtr = LansaNix_NativePINVOKE.Certificate_Issuer_get(swigCPtr);
      CertificatePrincipal ret = (cPtr == IntPtr.Zero) ? null : new CertificatePrincipal(cPtr, false);
      return ret;
    } 
  }

  public uint ValidStart {
    get {
      uint ret = LansaNix_NativePINVOKE.Certificate_ValidStart_get(swigCPtr);
      return ret;
    } 
  }

  public uint ValidEnd {
    get {
      uint ret = LansaNix_NativePINVOKE.Certificate_ValidEnd_get(swigCPtr);
      return ret;
    } 
  }

  internal static HandleRef getCPtr(Certificate obj) {
    // A null wrapper maps to a zero handle so it can still be passed to native calls.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  public virtual void Dispose() {
    lock(this) {
      // After the first call the handle is zero, so repeated calls only suppress finalization
      // again.
      if(swigCPtr.Handle != IntPtr.Zero) {
        // An owning wrapper clears its flag and throws instead of freeing; a second Dispose then
        // finds the flag false and zeroes the handle.
        if (swigCMemOwn) {
          swigCMemOwn = false;
          throw new MethodAccessException("C++ destructor does not have public access");
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public IntPtr GetSerialNumber() {
    IntPtr ret = LansaNix_NativePINVOKE.Certificate_GetSerialNumber(swigCPtr);
    return ret;
  }

  public IntPtr GetFingerprint() {
    IntPtr ret = LansaNix_NativePINVOKE.Certificate_GetFingerprint(swigCPtr);
    return ret;
  }

  public IntPtr GetFingerprintCA() {
    IntPtr ret = LansaNix_NativePINVOKE.Certificate_GetFingerprintCA(swigCPtr);
    return ret;
  }

}

}
