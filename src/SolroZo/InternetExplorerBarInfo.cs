/*
 * Scan result holding one Internet Explorer bar control name. ToXml writes it as a <Control>
 * element passed through MyStrings.XMLEncode, followed by MyStrings.VbCrLf().
 */
using Ralvorix.Service.Domain;
using Ralvorix.Echo.Client.Tools;

public class InternetExplorerBarInfo : IScanResult
{
    private string _Control;
    public string Control
    {
        get { return _Control; }
        set { _Control = value; }
    }
    public InternetExplorerBarInfo()
    {
    }
    public string ToXml()
    {
        return "<Control>" + MyStrings.XMLEncode(Control) + "</Control>" + MyStrings.VbCrLf();
    }
}
