<%@ Page Language="C#" Src="apply.aspx.cs" Inherits="manage_apply" %>
<html>
<head><title>启用模块</title></head>
<body>
<form id="form1" runat="server">
<table>
<tr><th align="right">模块</th><td><span id="divShell" runat="server"></span></td></tr>
<asp:Literal ID="Literal1" runat="server" />
<tr><th align="right">Access</th><td><asp:CheckBox ID="copy" runat="server" Text="复制数据库到站点" /> <asp:CheckBox ID="over" runat="server" Text="覆盖已有文件" /></td></tr>
</table>
<asp:HiddenField ID="response_config" runat="server" />
<asp:Button ID="Button1" runat="server" Text="启用" OnClick="Button1_Click" />
</form>
</body>
</html>
