<%@ Page Language="C#" Inherits="Zenvizo.Portal.UI.MediaPage" %>
