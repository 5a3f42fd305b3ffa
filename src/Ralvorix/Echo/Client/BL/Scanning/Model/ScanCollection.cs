/*
 * A list of ScanRecord key/value pairs that serializes itself as one XML element per record, in
 * list order, with each record's key as the element name.
 */
using System.Collections.Generic;
using System.Security.Principal;
using System.Text;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Service.Domain;

namespace Ralvorix.Echo.Client.BL.Scanning.Model
{
   public class ScanCollection:List<ScanRecord>, IScanResult
    {
       public string ToXml()
       {
           StringBuilder sb = new StringBuilder();
           foreach (ScanRecord sr in this)
           {
               sb.AppendLine("<" +sr.Key + ">" + MyStrings.XMLEncode(sr.Value) + "</" + sr.Key + ">");
           }
           return sb.ToString();
       }
    }
}
