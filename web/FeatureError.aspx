<%@ Page Language="C#" EnableViewState="false" %>
<p class="featureerror" data-feature="<%: Request["feature"] %>">This feature is not available under the current licence.</p>
