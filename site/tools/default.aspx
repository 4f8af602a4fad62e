<%@ Page Language="C#" Src="default.aspx.cs" Inherits="tools_default" %>
<html>
<head><title>管理</title></head>
<body>
<form id="form1" runat="server">
<div id="divLogin" runat="server">
<div id="divErr" runat="server" style="color:red"></div>
管理密码: <asp:TextBox ID="password" runat="server" TextMode="Password" />
<asp:Button ID="Button1" runat="server" Text="登录" OnClick="Button1_Click" />
</div>
<div id="divBody" runat="server">
<a href="System.aspx">系统信息</a><br />
<a href="setup/default.aspx">安装包</a><br />
<a href="shell/default.aspx">模块</a><br />
<a href="shell/pack.aspx">打包模块</a><br />
<a href="exit.aspx">退出</a>
</div>
</form>
</body>
</html>
