<%@ Page Language="C#" Src="getfile.aspx.cs" Inherits="tools_getfile" %>
<html>
<head><title>接收模块</title></head>
<body>
<div id="divBody" runat="server"></div>
</body>
</html>
