<%@ Page Language="C#" Src="download.aspx.cs" Inherits="manage_download" %>
