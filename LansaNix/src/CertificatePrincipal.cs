/*
 * Wraps a native certificate principal, such as a certificate's subject or issuer, and exposes its
 * name fields as managed strings. Single-valued names are converted anew on every read. Each
 * multi-valued field pairs a native count with a native array of string pointers; GetStrings walks
 * that array, and the result is cached on first read. Count setters write through to the native
 * object but do not reset those caches. For non-owning wrappers, Dispose only drops the handle.
 */
using System;
using System.Runtime.InteropServices;

namespace LansaNix {

public class CertificatePrincipal : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal CertificatePrincipal(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  string[] m_StreetAddressesStorage;

  public string[] StreetAddresses {
    get {
        if (m_StreetAddressesStorage == null) {
            // The count is read before the pointer array and bounds how many entries GetStrings
            // reads, so it must not exceed the native array's length.
            int size = (int)StreetAddressesCount;
            IntPtr strings = GetStreetAddresses();
            m_StreetAddressesStorage = GetStrings(strings, size);
        }
        // Later reads return this cached array even if the native count or entries change
        // afterwards.
        return m_StreetAddressesStorage;
    }
  }

  string[] m_OrganizationNames;

  public string[] OrganizationNames {
    get {
        if (m_OrganizationNames == null) {
            int size = (int)OrganizationNamesCount;
            IntPtr strings = GetOrganizationNames();
            m_OrganizationNames = GetStrings(strings, size);
        }
        return m_OrganizationNames;
    }
  }

  string[] m_OrganizationUnitNamesStorage;

  public string[] OrganizationUnitNames {
    get {
        if (m_OrganizationUnitNamesStorage == null) {
            int size = (int)OrganizationUnitNamesCount;
            IntPtr strings = GetOrganizationUnitNames();
            m_OrganizationUnitNamesStorage = GetStrings(strings, size);
        }
        return m_OrganizationUnitNamesStorage;
    }
  }

  string[] m_DomainComponentsStorage;

  public string[] DomainComponents {
    get {
        if (m_DomainComponentsStorage == null) {
            int size = (int)DomainComponentsCount;
            IntPtr strings = GetDomainComponents();
            m_DomainComponentsStorage = GetStrings(strings, size);
        }
        return m_DomainComponentsStorage;
    }
  }

  public string CommonName {
    get {
      // The native wide-string pointer is converted into a new managed string on each read;
      // nothing is cached.
      string ret = LansaNix_NativePINVOKE.SWIGWStringHelper.CreateWString(LansaNix_NativePINVOKE.CertificatePrincipal_CommonName_get(swigCPtr));
      return ret;
    } 
  }

  public string LocalityName {
    get {
      string ret = LansaNix_NativePINVOKE.SWIGWStringHelper.CreateWString(LansaNix_NativePINVOKE.CertificatePrincipal_LocalityName_get(swigCPtr));
      return ret;
    } 
  }

  public string StateOrProvinceName {
    get {
      string ret = LansaNix_NativePINVOKE.SWIGWStringHelper.CreateWString(LansaNix_NativePINVOKE.CertificatePrincipal_StateOrProvinceName_get(swigCPtr));
      return ret;
    } 
  }

  public string CountryName {
    get {
      string ret = LansaNix_NativePINVOKE.SWIGWStringHelper.CreateWString(LansaNix_NativePINVOKE.CertificatePrincipal_CountryName_get(swigCPtr));
      return ret;
    } 
  }

  uint StreetAddressesCount {
    // Setting a count changes only the native field; an array already cached by the matching
    // property keeps its old length.
    set {
      LansaNix_NativePINVOKE.CertificatePrincipal_StreetAddressesCount_set(swigCPtr, value);
    } 
    get {
      uint ret = LansaNix_NativePINVOKE.CertificatePrincipal_StreetAddressesCount_get(swigCPtr);
      return ret;
    } 
  }

  uint OrganizationNamesCount {
    set {
      LansaNix_NativePINVOKE.CertificatePrincipal_OrganizationNamesCount_set(swigCPtr, value);
    } 
    get {
      uint ret = LansaNix_NativePINVOKE.CertificatePrincipal_OrganizationNamesCount_get(swigCPtr);
      return ret;
    } 
  }

  uint OrganizationUnitNamesCount {
    set {
      LansaNix_NativePINVOKE.CertificatePrincipal_OrganizationUnitNamesCount_set(swigCPtr, value);
    } 
    get {
      uint ret = LansaNix_NativePINVOKE.CertificatePrincipal_OrganizationUnitNamesCount_get(swigCPtr);
      return ret;
    } 
  }

  uint DomainComponentsCount {
    set {
      LansaNix_NativePINVOKE.CertificatePrincipal_DomainComponentsCount_set(swigCPtr, value);
    } 
    get {
      uint ret = LansaNix_NativePINVOKE.CertificatePrincipal_DomainComponentsCount_get(swigCPtr);
      return ret;
    } 
  }

  internal static HandleRef getCPtr(CertificatePrincipal obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          throw new MethodAccessException("C++ destructor does not have public access");
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// Builds a managed string array from a native array holding count wide-string pointers.
  /// </summary>
  string[]  GetStrings(IntPtr strings, int count) {
    string[] names = new string[count];
    // Entries are pointer-sized, so the stride is 4 bytes in a 32-bit process and 8 in a 64-bit
    // one.
    int intPtrOffset = Marshal.SizeOf(typeof(IntPtr));
    for (int i = 0; i < count; i++) {
      // Entry i is read at byte offset i times the stride, so in a 64-bit process the third entry
      // (i = 2) sits at offset 16; a count of 0 returns an empty array without touching the
      // pointer.
      names[i] = LansaNix_NativePINVOKE.SWIGWStringHelper.CreateWString(Marshal.ReadIntPtr(strings, i * intPtrOffset));
    }
    return names;
  }

  /// <summary>
  /// Returns the raw native pointer to the array of wide-string pointers; StreetAddresses pairs it
  /// with StreetAddressesCount.
  /// </summary>
  public IntPtr GetStreetAddresses() {
    IntPtr ret = LansaNix_NativePINVOKE.CertificatePrincipal_GetStreetAddresses(swigCPtr);
    return ret;
  }

  public IntPtr GetOrganizationNames() {
    IntPtr ret = LansaNix_NativePINVOKE.CertificatePrincipal_GetOrganizationNames(swigCPtr);
    return ret;
  }

  public IntPtr GetOrganizationUnitNames() {
    IntPtr ret = LansaNix_NativePINVOKE.CertificatePrincipal_GetOrganizationUnitNames(swigCPtr);
    return ret;
  }

  public IntPtr GetDomainComponents() {
    IntPtr ret = LansaNix_NativePINVOKE.CertificatePrincipal_GetDomainComponents(swigCPtr);
    return ret;
  }

}

}
