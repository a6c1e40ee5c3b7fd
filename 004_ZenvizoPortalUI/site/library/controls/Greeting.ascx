<%@ Control Language="C#" ClassName="Greeting" %>
<script runat="server">
    public string Visitor { get; set; }
</script>
<p class="greeting">Hello, <%= HttpUtility.HtmlEncode(Visitor) %>!</p>
