<%@ Page Language="C#" Src="System.aspx.cs" Inherits="tools_system" %>
<html>
<head><title>系统信息</title></head>
<body>
<form id="form1" runat="server">
<div id="divBody" runat="server"></div>
</form>
</body>
</html>
