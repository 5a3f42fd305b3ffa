/*
 * Holds a certificate's issuer, subject, serial number and thumbprint as an immutable value whose
 * equality and hash cover all four fields. Serial number and thumbprint are upper-cased on entry,
 * so hex strings that differ only in letter case compare equal.
 */
using System;
using System.Security.Cryptography.X509Certificates;

internal sealed class CertificateIdentity : IEquatable<CertificateIdentity>
{
  private readonly string issuer;
  private readonly string subject;
  private readonly string serialNumber;
  private readonly string thumbprint;

  public CertificateIdentity(X509Certificate certificate)
  {
    this.issuer = certificate.Issuer;
    this.subject = certificate.Subject;
    this.serialNumber = certificate.GetSerialNumberString()?.ToUpperInvariant();
    // Only an X509Certificate2 has a thumbprint, so a plain X509Certificate leaves it null and
    // will not equal an identity holding a thumbprint.
    this.thumbprint = ((certificate as X509Certificate2)?.Thumbprint)?.ToUpperInvariant();
  }

  public CertificateIdentity(string issuer, string subject, string serialNumber, string thumbprint)
  {
    this.issuer = issuer;
    this.subject = subject;
    this.serialNumber = serialNumber?.ToUpperInvariant();
    this.thumbprint = thumbprint?.ToUpperInvariant();
  }

  public string Issuer()
  {
    return this.issuer;
  }

  public string Subject()
  {
    return this.subject;
  }

  public string SerialNumber()
  {
    return this.serialNumber;
  }

  public string Thumbprint()
  {
    return this.thumbprint;
  }

  public bool Equals(CertificateIdentity other)
  {
    if (other == null)
      return false;
    // No operator overload is shown, so this is a reference-identity shortcut.
    if (this == other)
      return true;
    return string.Equals(this.Issuer(), other.Issuer()) && string.Equals(this.Subject(), other.Subject()) && (string.Equals(this.SerialNumber(), other.SerialNumber()) && string.Equals(this.Thumbprint(), other.Thumbprint()));
  }

  public override bool Equals(object obj)
  {
    if (obj == null)
      return false;
    if (this == obj)
      return true;
    // Requires an exact runtime type match before casting.
    if (obj.GetType() != this.GetType())
      return false;
    return this.Equals((CertificateIdentity) obj);
  }

  public override int GetHashCode()
  {
    // Each null field contributes 0, and each partial result is multiplied by 397 before the next
    // hash is XORed in.
    return (((this.Issuer() != null ? this.Issuer().GetHashCode() : 0) * 397 ^ (this.Subject() != null ? this.Subject().GetHashCode() : 0)) * 397 ^ (this.SerialNumber() != null ? this.SerialNumber().GetHashCode() : 0)) * 397 ^ (this.Thumbprint() != null ? this.Thumbprint().GetHashCode() : 0);
  }

  public override string ToString()
  {
    // Joins subject and issuer, each after its own resource-string label.
    return ResourceStrings.aqg(-1182295604) + this.Subject() + ResourceStrings.aqg(-1182295748) + this.Issuer();
  }
}
