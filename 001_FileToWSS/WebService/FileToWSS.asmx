<%@ WebService Language="C#" Class="FileToWSS.FileToWSS, FileToWSS" %>
