/*
 * Collects text captured from HTTP, HTTPS, SIP, UPnP, DNS-SD and SSDP probes, plus a TTL value.
 * Every field starts as string.Empty, so a fresh instance can be joined or logged without null
 * checks for probes that produced nothing.
 */
namespace Ralvorix.Service.Utilities.BaseClasses;

public class ExtraDebugInfo
{
	public string CustHTTPBODY = string.Empty;

	public string CustHTTPHEADERS = string.Empty;

	public string CustHTTPRESPONSEURI = string.Empty;

	public string CustHTTPSBODY = string.Empty;

	public string CustHTTPSCertificateIssuers = string.Empty;

	public string CustHTTPSCertificateSubject = string.Empty;

	public string CustHTTPSHEADERS = string.Empty;

	public string CustHTTPSRESPONSEURI = string.Empty;

	public string CustHTTPSWWWAuthenticate = string.Empty;

	public string CustHTTPWWWAuthenticate = string.Empty;

	public string CustSIPResponse = string.Empty;

	public string CustTTL = string.Empty;

	public string CustUPNPOutput = string.Empty;

	public string CustUPNPXml = string.Empty;

	public string CustDNSSDOutput = string.Empty;

	public string CustSSDPOutput = string.Empty;

	public string CustSSDPXML = string.Empty;

	public string CustSSDPDevices = string.Empty;
}
