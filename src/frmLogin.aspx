<%-- Sign-in stand-in: the real application signs users in elsewhere. This page takes a user id
     (a number) and a role as typed, puts them in the session and opens the Test Method page. --%>
<%@ Page Language="C#" %>
<script runat="server">
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        Session["UserId"] = Convert.ToInt32(txtUserId.Text);
        Session["UserRole"] = txtUserRole.Text;
        Response.Redirect("~/frmTestMethodMaster.aspx");
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Sign in</title></head>
<body>
    <form id="form1" runat="server">
        User id: <asp:TextBox ID="txtUserId" runat="server" Text="1" />
        Role: <asp:TextBox ID="txtUserRole" runat="server" Text="Admin" />
        <asp:Button ID="btnLogin" runat="server" Text="Sign in" OnClick="btnLogin_Click" />
    </form>
</body>
</html>
