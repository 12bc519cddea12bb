<%@ Application Language="C#" Inherits="Dordenor.Global" %>
