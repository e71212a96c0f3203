// The controls of frmTestMethodMaster.aspx that its code-behind uses.
public partial class MasterForms_frmTestMethodMaster
{
    protected global::System.Web.UI.WebControls.TextBox txtTestMethodNm;
    protected global::System.Web.UI.WebControls.GridView gdvTestMethodList;
    protected global::System.Web.UI.WebControls.Label lblMsg;
    protected global::System.Web.UI.WebControls.TextBox txtUpdateTestMethodNm;
    protected global::AjaxControlToolkit.ModalPopupExtender mdlPopupUpdateTestMethod;
}
