<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frmTestMethodMaster.aspx.cs" Inherits="MasterForms_frmTestMethodMaster" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Test Method Master</title>
    <style>
        .popup { position: fixed; top: 30%; left: 30%; padding: 1em; background: #fff; border: 1px solid #888; }
    </style>
    <script type="text/javascript">
        function RowBoxes() {
            return document.getElementById('<%= gdvTestMethodList.ClientID %>').querySelectorAll('input[type=checkbox]');
        }
        function SelectAll(header) {
            var rows = RowBoxes();
            for (var i = 0; i < rows.length; i++) rows[i].checked = header.checked;
        }
        function ChildClick(child, headerId) {
            var rows = RowBoxes(), all = true;
            for (var i = 0; i < rows.length; i++) if (rows[i].id != headerId && !rows[i].checked) all = false;
            document.getElementById(headerId).checked = all;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h2>Test Method Master</h2>
        Test Method Name:
        <asp:TextBox ID="txtTestMethodNm" runat="server" MaxLength="150" />
        <asp:Button ID="btnSaveTestMethod" runat="server" Text="Save" OnClick="btnSaveTestMethod_Click" />
        <br /><br />
        <asp:GridView ID="gdvTestMethodList" runat="server" AutoGenerateColumns="False" DataKeyNames="TestMethodID"
            AllowPaging="True" AllowSorting="True" OnPageIndexChanging="gdvTestMethodList_PageIndexChanging"
            OnRowCommand="gdvTestMethodList_RowCommand" OnSorting="gdvTestMethodList_Sorting"
            OnRowCreated="gdvTestMethodList_RowCreated">
            <Columns>
                <asp:TemplateField HeaderText="Test Method" SortExpression="TestMethodNm">
                    <ItemTemplate>
                        <asp:LinkButton ID="lnkName" runat="server" CommandName="View"
                            CommandArgument='<%# Eval("TestMethodID") %>' Text='<%# Eval("TestMethodNm") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <HeaderTemplate><asp:CheckBox ID="ChkAll" runat="server" onclick="SelectAll(this);" /></HeaderTemplate>
                    <ItemTemplate><asp:CheckBox ID="Chk" runat="server" /></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Label ID="lblMsg" runat="server" Text="No records found." Visible="False" />
        <br />
        <asp:Button ID="btnDeleteSpec" runat="server" Text="Delete" OnClick="btnDeleteSpec_Click" />
        <asp:Button ID="btnPopupTarget" runat="server" Style="display: none" />
        <asp:Panel ID="pnlUpdateTestMethod" runat="server" CssClass="popup" Style="display: none">
            Test Method Name:
            <asp:TextBox ID="txtUpdateTestMethodNm" runat="server" MaxLength="150" />
            <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
            <asp:Button ID="btnUpdateCancel" runat="server" Text="Cancel" OnClick="btnUpdateCancel_Click" />
        </asp:Panel>
        <cc1:ModalPopupExtender ID="mdlPopupUpdateTestMethod" runat="server" TargetControlID="btnPopupTarget"
            PopupControlID="pnlUpdateTestMethod" />
    </form>
</body>
</html>
