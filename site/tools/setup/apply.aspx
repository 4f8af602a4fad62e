<%@ Page Language="C#" Src="apply.aspx.cs" Inherits="tools_setup_apply" %>
<html>
<head><title>安装模块</title></head>
<body>
<form id="form1" runat="server">
<div id="divErr" runat="server" style="color:red"></div>
安装包: <span id="divSetup" runat="server"></span><br />
模块名称: <input type="text" id="shell" runat="server" />
<asp:HiddenField ID="response_setup" runat="server" />
<asp:Button ID="Button1" runat="server" Text="安装" OnClick="Button1_Click" />
</form>
</body>
</html>
