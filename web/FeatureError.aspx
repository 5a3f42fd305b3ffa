<%@ Page Language="C#" %>
<div class="featureerror">This feature is not included in your licence (feature <%= HttpUtility.HtmlEncode(Request["feature"]) %>).</div>
