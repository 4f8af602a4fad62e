<%@ Page Language="C#" Src="default.aspx.cs" Inherits="tools_setup_default" %>
<html>
<head><title>安装包</title></head>
<body>
<form id="form1" runat="server">
<div id="divBody" runat="server"></div>
上传安装包: <asp:FileUpload ID="FileUpload1" runat="server" />
<asp:Button ID="Button1" runat="server" Text="上传" OnClick="Button1_Click" />
</form>
</body>
</html>
