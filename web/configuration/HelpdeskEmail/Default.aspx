<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.HelpdeskEmailPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Help desk e-mail</title></head>
<body>
  <form id="lists" runat="server">
    <h2>E-mail accounts</h2><asp:GridView ID="tblemailaccounts" runat="server" />
    <h3>Status</h3><asp:GridView ID="tblaccountstatus" runat="server" />
    <h2>E-mail settings</h2><asp:GridView ID="tblemailsetup" runat="server" />
    <h3>Filters</h3><asp:GridView ID="tblemailfilters" runat="server" />
    <h2>Outgoing e-mail templates</h2><div id="tbltemplates_wrapper"><asp:GridView ID="tbltemplates" runat="server" /></div>
    <h2>Ticket dispatching</h2><div id="tbldispatching_wrapper"><asp:GridView ID="tbldispatching" runat="server" /></div>
    <h2>Automatic ticket closing</h2><asp:GridView ID="tblautomaticclose" runat="server" />
  </form>

  <h2>E-mail account</h2>
  <form method="post" action="HelpdeskEmailActions.aspx">
    <input type="hidden" name="action" value="addemailaccount" /><input type="hidden" name="__EVENTTARGET" value="" />
    Display name <input name="displayname" /> address <input name="address" /><br />
    Incoming: <input type="checkbox" name="noincomingmail" /> none; protocol <input name="protocol" value="1" />
    server <input name="mailserver" value="127.0.0.1" /> port <input name="serverport" value="143" /> SSL <input name="ssl" value="0" />
    <input type="checkbox" name="authentication" checked="checked" /> user <input name="username" /> password <input type="password" name="password" />
    inbox folders <input name="inboxfolders" value="INBOX" /> archive <input name="archivefolder" value="Archive" /> ignored <input name="ignoredfolder" value="Ignored" /><br />
    Outgoing: <input type="checkbox" name="nooutgoingmail" /> none; protocol <input name="protocol2" value="1" />
    SMTP server <input name="SMTPserver" value="127.0.0.1" /> port <input name="SMTPport" value="25" /> SSL <input name="ssl2" value="0" />
    <input type="checkbox" name="authentication2" /> user <input name="username2" /> password <input type="password" name="password2" /><br />
    Alias <input name="aliasemailname0" /> <input name="aliasemail0" /><input type="hidden" name="aliasteller" value="0" />
    <button>Add</button>
  </form>
  <form method="post" action="HelpdeskEmailActions.aspx">
    <input type="hidden" name="action" value="testemailaccount" /><input type="hidden" name="encoded" value="0" />
    Test: server <input name="mailserver" value="127.0.0.1" /> port <input name="serverport" value="143" /> SSL <input name="ssl" value="0" />
    user <input name="username" /> password <input type="password" name="password" />
    inbox folders <input name="inboxfolders" value="INBOX" /> archive <input name="archivefolder" value="Archive" /> ignored <input name="trashfolder" value="Ignored" />
    SMTP server <input name="SMTPserver" value="127.0.0.1" /> port <input name="SMTPport" value="25" />
    <button>Test</button>
  </form>
  <form method="post" action="HelpdeskEmailActions.aspx">
    <input type="hidden" name="action" value="editemailaccount" /><input type="hidden" name="__EVENTTARGET" value="" />
    Change account <input name="id" />: display name <input name="displayname2" /> address <input name="address2" /><br />
    Incoming: <input type="checkbox" name="noincomingmail" /> none; protocol <input name="protocol3" value="1" />
    server <input name="mailserver2" value="127.0.0.1" /> port <input name="serverport2" value="143" /> SSL <input name="ssl3" value="0" />
    <input type="checkbox" name="authentication3" checked="checked" /> user <input name="username3" /> password (***** keeps it) <input type="password" name="password3" value="*****" />
    inbox folders <input name="inboxfolders2" value="INBOX" /> archive <input name="archivefolder2" value="Archive" /> ignored <input name="ignoredfolder2" value="Ignored" /><br />
    Outgoing: <input type="checkbox" name="nooutgoingmail" /> none; protocol <input name="protocol4" value="1" />
    SMTP server <input name="SMTPserver2" value="127.0.0.1" /> port <input name="SMTPport2" value="25" /> SSL <input name="ssl4" value="0" />
    <input type="checkbox" name="authentication4" /> user <input name="username4" /> password <input type="password" name="password4" value="*****" /><br />
    Alias <input name="aliasemailname0" /> <input name="aliasemail0" /><input type="hidden" name="aliasteller" value="0" />
    <button>Change</button>
  </form>
  <form method="post" action="HelpdeskEmailActions.aspx">
    <input type="hidden" name="action" value="deleteemailaccount" />
    Delete account <input name="accountid" /><button>Delete</button>
  </form>

  <h2>E-mail settings and filters</h2>
  <form method="post" action="HelpdeskEmailActions.aspx" data-json="value field">
    <input type="hidden" name="action" value="editsetting" />
    Setting <input name="field" /> (<select name="type"><option value="1">text or choice</option><option value="2">checkbox: on or off</option></select>)
    value <input name="value" /><button>Change</button>
  </form>
  <form method="post" action="HelpdeskEmailActions.aspx">
    <input type="hidden" name="action" value="addfilter" />
    New filter of <select name="type"><option value="1">ignored subjects</option><option value="2">ignored attachments</option><option value="3">ignored content</option><option value="4">ignored senders</option></select><button>Add</button>
  </form>
  <form method="post" action="HelpdeskEmailActions.aspx" data-json="filter">
    <input type="hidden" name="action" value="editfilter" />
    Filter <input name="id" /> text <input name="filter" /><button>Change</button>
  </form>
  <form method="post" action="HelpdeskEmailActions.aspx">
    <input type="hidden" name="action" value="deletefilter" />
    Delete filter <input name="id" /><button>Delete</button>
  </form>

  <h2>E-mail template</h2>
  <form method="post" action="HelpdeskEmailActions.aspx">
    <input type="hidden" name="action" value="addtemplate" /><input type="hidden" name="__EVENTTARGET" value="" />
    Name <input name="name" /> sent on (1 new ticket, 2 new note) <input name="autoreplyoptions" value="1" />
    ticket types <input name="showntypes" value="1" /> states <input name="shownstates" value="2" /> priorities <input name="shownpriorities" value="1,2,3" />
    <input type="checkbox" name="addnotehistory" /> note history <input type="checkbox" name="enabled" checked="checked" /> enabled
    <textarea name="templatetext"></textarea><button>Add</button>
  </form>
  <form method="post" action="HelpdeskEmailActions.aspx" data-chksm="name">
    <input type="hidden" name="action" value="changetemplatetext" /><input type="hidden" name="__EVENTTARGET" value="" />
    Template <input name="id" /> name <input name="name" /> sent on <input name="autoreplyoptions" value="1" />
    ticket types <input name="showntypes" value="1" /> states <input name="shownstates" value="2" /> priorities <input name="shownpriorities" value="1,2,3" />
    <input type="checkbox" name="addnotehistory" /> note history <input type="checkbox" name="enabled" checked="checked" /> enabled
    <textarea name="templatetext"></textarea><input type="hidden" name="chksm" /><button>Change</button>
  </form>
  <form method="post" action="HelpdeskEmailActions.aspx">
    <input type="hidden" name="action" value="deltemplate" />
    Delete template <input name="templateid" /> named <input name="name" /><button>Delete</button>
  </form>

  <h2>Dispatching rule</h2>
  <form method="post" action="HelpdeskEmailActions.aspx" data-chksm="name conditiontext1">
    <input type="hidden" name="action" value="addrule" /><input type="hidden" name="__EVENTTARGET" value="" />
    Name <input name="name" /> description <input name="description" /> <input type="checkbox" name="stopdispatching" /> stop processing
    <input type="hidden" name="nrofconditions" value="1" /><input type="hidden" name="nrofactions" value="1" /><br />
    When <input name="conditiontype1" value="1" /> <input name="conditioncondition1" value="1" /> <input name="conditiontext1" /><br />
    Then <input name="actiontype1" value="1" /> <input name="actionaction1" value="1" />
    <input type="hidden" name="chksm" /><button>Add</button>
  </form>
  <form method="post" action="HelpdeskEmailActions.aspx" data-chksm="name conditiontext1">
    <input type="hidden" name="action" value="editrule" /><input type="hidden" name="__EVENTTARGET" value="" />
    Change rule <input name="id" />: name <input name="name" /> description <input name="description" /> <input type="checkbox" name="stopdispatching" /> stop processing
    <input type="hidden" name="nrofconditions" value="1" /><input type="hidden" name="nrofactions" value="1" /><br />
    When <input name="conditiontype1" value="1" /> <input name="conditioncondition1" value="1" /> <input name="conditiontext1" /><br />
    Then <input name="actiontype1" value="1" /> <input name="actionaction1" value="1" />
    <input type="hidden" name="chksm" /><button>Change</button>
  </form>
  <form method="post" action="HelpdeskEmailActions.aspx">
    <input type="hidden" name="action" value="deleterule" />
    Delete rule <input name="ruleid" /><button>Delete</button>
  </form>

  <h2>Automatic closing rule</h2>
  <form method="post" action="HelpdeskEmailActions.aspx">
    <input type="hidden" name="action" value="addautomaticclose" /><input type="hidden" name="__EVENTTARGET" value="" />
    Name <input name="autoclosename" /> ticket types <input name="showntypes" value="1" /> states <input name="shownstates" value="2" /><br />
    Reminder after <input name="time1a" value="3" /> <select name="time1b"><option value="0">hours</option><option value="1" selected="selected">days</option></select>
    <input type="checkbox" name="mail1" /> mail <input name="message1" /><br />
    Second reminder after <input name="time2a" value="2" /> <select name="time2b"><option value="0">hours</option><option value="1" selected="selected">days</option></select>
    <input type="checkbox" name="mail2" /> mail <input name="message2" /><br />
    Closed after <input name="time3a" value="2" /> <select name="time3b"><option value="0">hours</option><option value="1" selected="selected">days</option></select>
    <button>Add</button>
  </form>
  <form method="post" action="HelpdeskEmailActions.aspx">
    <input type="hidden" name="action" value="autoclosechange" />
    Change the times of closing rule <input name="id" />:
    reminder after <input name="time1" value="3" /> <select name="day1"><option value="0">hours</option><option value="1" selected="selected">days</option></select>
    <select name="mail1"><option value="0">no mail</option><option value="1">mail</option></select>,
    second reminder after <input name="time2" value="2" /> <select name="day2"><option value="0">hours</option><option value="1" selected="selected">days</option></select>
    <select name="mail2"><option value="0">no mail</option><option value="1">mail</option></select>,
    closed after <input name="time3" value="2" /> <select name="day3"><option value="0">hours</option><option value="1" selected="selected">days</option></select>
    <button>Change</button>
  </form>
  <form method="post" action="HelpdeskEmailActions.aspx">
    <input type="hidden" name="action" value="deleteautomaticclose" />
    Delete closing rule <input name="autocloseid" /><button>Delete</button>
  </form>
  <script type="text/javascript" src="../../js/chksm.js"></script>
  <script type="text/javascript">
    // editsetting and editfilter read their value as JSON keyed by the setting's name (the footer URL-encoded instead).
    var forms = document.querySelectorAll('form[data-json]');
    for (var i = 0; i < forms.length; i++) {
      forms[i].addEventListener('submit', function () {
        var names = this.getAttribute('data-json').split(' '), input = this.elements[names[0]], json = {};
        var key = names[1] ? this.elements[names[1]].value : names[0];
        json[key] = input.value;
        input.value = key == 'footer' ? encodeURIComponent(input.value) : JSON.stringify(json);
      });
    }
  </script>
</body>
</html>
