<%@ Page Language="C#" Src="xmls.aspx.cs" Inherits="XmlsPage" %>
