/*
 * Holds an asset's editable custom record: purchase and warranty dates, location and ownership
 * text, device details, printer counters, twenty free-text Custom fields and several nullable Lock
 * flags. The constructor gives a new record its starting values, so a fresh instance is usable
 * before any property is set.
 */
namespace Ralvorix.Service.Domain
{
    using System;

    public class AssetCustom
    {
        /// <summary>
        /// Starts State at 1 and stamps Lastchanged with the clock. It sets every Custom field to
        /// an empty string so none reads null, and sets PreventCleanup and DmidecodeError to false.
        /// The other strings, all nullable dates and the Lock flags stay null.
        /// </summary>
        public AssetCustom()
        {
            State = 1;
            // DateTime.Now is local time, not UTC, so stamps made on machines in different time
            // zones are not directly comparable.
            Lastchanged = DateTime.Now;
            Custom1 = "";
            Custom2 = "";
            Custom3 = "";
            Custom4 = "";
            Custom5 = "";
            Custom6 = "";
            Custom7 = "";
            Custom8 = "";
            Custom9 = "";
            Custom10 = "";
            Custom11 = "";
            Custom12 = "";
            Custom13 = "";
            Custom14 = "";
            Custom15 = "";
            Custom16 = "";
            Custom17 = "";
            Custom18 = "";
            Custom19 = "";
            Custom20 = "";
            // PreventCleanup is a nullable bool, yet it starts as false here, so a new record
            // holds false rather than null.
            PreventCleanup = false;
            DmidecodeError = false;
        }

        public int Id { get; set; }

        public int AssetID { get; set; }

        public int State { get; set; }

        public DateTime? PurchaseDate { get; set; }

        public DateTime? Warrantydate { get; set; }

        public DateTime? LastPatched { get; set; }

        public DateTime? LastFullbackup { get; set; }

        public DateTime? LastFullimage { get; set; }

        public string OrderNumber { get; set; }

        public string Comments { get; set; }

        public string Location { get; set; }

        /// <summary>
        /// Location, Manufacturer, Contact, Model, Serialnumber, the purchase and warranty dates
        /// and SystemSku each have a nullable bool named with Lock. The constructor sets none of
        /// them, so they start null.
        /// </summary>
        public bool? LocationLock { get; set; }

        public string Building { get; set; }

        public string Department { get; set; }

        public string Branchoffice { get; set; }

        public string BarCode { get; set; }

        public string Manufacturer { get; set; }

        public bool? ManufacturerLock { get; set; }

        public string Contact { get; set; }

        public bool? ContactLock { get; set; }

        public string Model { get; set; }

        public bool? ModelLock { get; set; }

        public string HttpTitle { get; set; }

        public string HttpServer { get; set; }

        public string HttpsServer { get; set; }

        public string SnmpOid { get; set; }

        public string SmtPheader { get; set; }

        public string FtPheader { get; set; }

        public DateTime Lastchanged { get; set; }

        public string Serialnumber { get; set; }

        public bool? SerialnumberLock { get; set; }

        public decimal? Printedpages { get; set; }

        public string Printerstatus { get; set; }

        public string Custom1 { get; set; }

        public string Custom2 { get; set; }

        public string Custom3 { get; set; }

        public string Custom4 { get; set; }

        public string Custom5 { get; set; }

        public string Custom6 { get; set; }

        public string Custom7 { get; set; }

        public string Custom8 { get; set; }

        public string Custom9 { get; set; }

        public string Custom10 { get; set; }

        public string Custom11 { get; set; }

        public string Custom12 { get; set; }

        public string Custom13 { get; set; }

        public string Custom14 { get; set; }

        public string Custom15 { get; set; }

        public string Custom16 { get; set; }

        public string Custom17 { get; set; }

        public string Custom18 { get; set; }

        public string Custom19 { get; set; }

        public string Custom20 { get; set; }

        public string DnsName { get; set; }

        public string SshServer { get; set; }

        public bool? PurchaseDateLock { get; set; }

        public bool? WarrantyDateLock { get; set; }

        public string SystemSku { get; set; }

        public bool? PreventCleanup { get; set; }

        public bool? LockSystemSku { get; set; }

        public bool DmidecodeError { get; set; }
    }
}
