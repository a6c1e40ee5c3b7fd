<%@ WebService Class="Zenvizo.Portal.UI.PreviewService" %>
