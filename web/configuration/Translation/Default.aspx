<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.TranslationPage" EnableViewState="false" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Languages</title></head>
<body>
  <form id="lists" runat="server"><asp:GridView ID="languages" runat="server" /></form>
  <h2>Enable or disable</h2>
  <form method="get" action="TranslationActions.aspx">
    <input type="hidden" name="action" value="enableLanguage" />Language code <input name="selectedLanguageCode" />
    enabled (true or false) <input name="languageEnabled" value="true" /> <button>Save</button>
  </form>
  <h2>Default language</h2>
  <p><a href="TranslationActions.aspx?action=getDefaultLanguage">Default language</a></p>
  <form method="get" action="TranslationActions.aspx">
    <input type="hidden" name="action" value="updateDefaultLanguage" />Language code <input name="selectedLanguageCode" /> <button>Make default</button>
  </form>
  <h2>Translations</h2>
  <form method="get" action="TranslationActions.aspx">
    <input type="hidden" name="action" value="getTranslation" />Language code <input name="selectedLanguageCode" /> <button>Show</button>
  </form>
  <form method="post" action="TranslationActions.aspx">
    <input type="hidden" name="action" value="tblTranslations" />Language code <input name="selectedLanguageCode" />
    text <input name="key" /> translation <input name="value" /> <input type="hidden" name="originalvalue" /> <button>Save</button>
  </form>
</body>
</html>
