<%@ Page Language="C#" Src="exit.aspx.cs" Inherits="tools_exit" %>
