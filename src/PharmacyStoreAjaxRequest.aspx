<%@ Page Language="C#" AutoEventWireup="true" Inherits="PharmacyStore_PharmacyStoreAjaxRequest" %>
