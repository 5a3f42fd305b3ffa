<%@ Page Language="C#" %>
<%-- The first-run wizard's finish (its "Review & Finish" link opens it in a dialog on firstrun.aspx): Finish posts the wizard's form. --%>
<p>The first-run wizard stores the settings you have chosen. No licence key has been entered: the web console keeps to the licence rules of a console without one.</p>
<input type="button" id="finishwizard" value="Finish" onclick="$('#frmwizard').submit();" />
