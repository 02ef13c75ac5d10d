<%@ Control Language="C#" AutoEventWireup="true" Inherits="UserControl_Footer" %>
<div class="footer">Caltalio</div>
