<%@ Page Language="C#" Src="default.aspx.cs" Inherits="manage_default" %>
<html>
<head><title>模块</title></head>
<body>
<div id="divBody" runat="server"></div>
<a href="pack.aspx">打包模块</a>
</body>
</html>
