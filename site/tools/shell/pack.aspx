<%@ Page Language="C#" Src="pack.aspx.cs" Inherits="tools_shell_pack" %>
<html>
<head><title>打包模块</title></head>
<body>
<form id="form1" runat="server">
<div id="divErr" runat="server" style="color:red"></div>
模块: <span id="divShell" runat="server"></span><br />
文件名称: <input type="text" id="filename" runat="server" />.zip
<asp:HiddenField ID="response_shell" runat="server" />
<asp:Button ID="Button1" runat="server" Text="打包" OnClick="Button1_Click" />
</form>
</body>
</html>
