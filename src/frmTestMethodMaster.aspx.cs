/*
 * Runs a page for managing test methods: it lists them in a sortable, paged grid, adds a new one,
 * edits one in a popup, and deletes the checked rows. Every database step goes through the shared
 * dbobj.dbManager. Each call runs the same stored procedure with six parameters in the same order
 * and a different @flag value, then reads @ResultId and the two string outputs by index.
 * Successful add, edit and delete calls write an audit record and rebind the grid. The sort
 * direction and the id of the method open for editing are carried between postbacks in ViewState.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
public partial class MasterForms_frmTestMethodMaster : System.Web.UI.Page
{
    private string stroperation = "";
    private int newTestMethodId;
    #region Member Fields
    /// <summary>
    /// One AccessDB serves the page instance. Each method reopens its dbManager and recreates the
    /// parameter list before its call, so the Parameters read afterwards belong to the last call
    /// made.
    /// </summary>
    AccessDB dbobj = new AccessDB();
    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        // If any session key is missing, the user is sent to the login page before the grid or any
        // handler runs.
        if (Session.Count == 0 || Session["UserId"] == null || Session["UserRole"] == null)
        {
            Response.Redirect("~/frmLogin.aspx");
        }
        // On first load only, sortOrder starts empty so its first read yields "desc", the grid is
        // bound unsorted, and no method is open for editing.
        if (!this.Page.IsPostBack)
        { 
            this.ViewState["sortOrder"] = "";
            BindTestMethodList("", "");
            this.ViewState["TestMethodID"] = "";
        }        
    }
    /// <summary>
    /// Reading this property flips the stored direction and returns the new value. "desc" becomes
    /// "asc", and anything else, including the initial "", becomes "desc". Every read therefore
    /// counts as a toggle, even in calls that pass an empty sort expression.
    /// </summary>
    public string sortOrder
    {
        get
        {
            if (this.ViewState["sortOrder"].ToString() == "desc")
            {
                this.ViewState["sortOrder"] = "asc";
            }
            else
            {
                this.ViewState["sortOrder"] = "desc";
            }
            return this.ViewState["sortOrder"].ToString();
        }
        set { this.ViewState["sortOrder"] = value; }
    }
    private void BindTestMethodList(string sortExp, string sortDir)
    {
        // The grid is cleared first, so when the query returns no table or no rows it shows
        // nothing and only lblMsg is visible.
        gdvTestMethodList.DataSource = null;
        gdvTestMethodList.DataBind();
        // Paging rebinds with the sort expression the grid was last bound with.
        this.ViewState["sortExp"] = sortExp;
        dbobj.dbManager.Open();
        // Parameters are added by position, and later code reads Parameters[3], [4] and [5], so
        // every call must keep this order. The two string outputs are sized at 150 and seeded with
        // a placeholder value.
        dbobj.dbManager.CreateParameters(6);
        dbobj.dbManager.AddParameters(0, "@flag", 2, "Input", 0);
        dbobj.dbManager.AddParameters(1, "@TestMethodID", "0", "Input", 0);
        dbobj.dbManager.AddParameters(2, "@TestMethodNm", "", "Input", 0);
        dbobj.dbManager.AddParameters(3, "@ResultId", 0, "Output", 0);
        dbobj.dbManager.AddParameters(4, "@OutParaID", "inoutparam", "Output", 150);
        dbobj.dbManager.AddParameters(5, "@OutParaTable", "inoutparam", "Output", 150);
        DataSet ds = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbTestMethodMasterMaster");
        if (ds.Tables.Count != 0)
        {
            if (ds.Tables[0].Rows.Count != 0)
            {
                DataView view = ds.Tables[0].DefaultView;
                // The DataView sorts in memory: sortExp "TestMethodNm" with sortDir "asc" gives
                // "TestMethodNm asc". With an empty expression, the procedure's row order is kept
                // and sortDir is ignored.
                if (sortExp != string.Empty)
                {
                    view.Sort = string.Format("{0} {1}", sortExp, sortDir);
                }
                gdvTestMethodList.DataSource = view;
                gdvTestMethodList.DataBind();               
                lblMsg.Visible = false;
            }
            else
            {
                lblMsg.Visible = true;
            }
        }
        else
        {
            lblMsg.Visible = true ;
        }
    }
    private void fnSaveTestMethod()
    {
        dbobj.dbManager.Open();
        dbobj.dbManager.CreateParameters(6);
        dbobj.dbManager.AddParameters(0, "@flag", 1, "Input", 0);
        dbobj.dbManager.AddParameters(1, "@TestMethodID", "0", "Input", 0);
        dbobj.dbManager.AddParameters(2, "@TestMethodNm", txtTestMethodNm.Text, "Input", 0);
        dbobj.dbManager.AddParameters(3, "@ResultId", 0, "Output", 0);
        dbobj.dbManager.AddParameters(4, "@OutParaID", "inoutparam", "Output", 150);
        dbobj.dbManager.AddParameters(5, "@OutParaTable", "inoutparam", "Output", 150);
        dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbTestMethodMasterMaster");
        string script = string.Empty;
        string strAlertMsg = string.Empty;
        if (Convert.ToUInt32(dbobj.dbManager.Parameters[3].Value) == 1)
        {
            // Blank outputs leave the fields as they were, so the audit call receives 0 or ""
            // instead of failing on conversion.
            if (dbobj.dbManager.Parameters[4].Value.ToString().Trim() != "")
            {
                newTestMethodId = Convert.ToInt32(dbobj.dbManager.Parameters[4].Value.ToString().Trim());
            }

            if (dbobj.dbManager.Parameters[5].Value.ToString().Trim() != "")
            {
                stroperation = dbobj.dbManager.Parameters[5].Value.ToString().Trim();
            }
            
            
            clsFunction obj = new clsFunction();
            DateTime dt = DateTime.Now;
            // The audit date takes the 24-hour "HH", so 2:05 PM is written as "03/07/25 14:05".
            string strInsertiondate = dt.ToString("MM/dd/yy HH:mm");
            obj.Insert_AuditData(Convert.ToInt32(Session["UserId"]), strInsertiondate, Convert.ToInt32(clsFunction.eActionCategory.Test_Method_Master), newTestMethodId, stroperation, Convert.ToInt32(clsFunction.eActionComment.User_Add), "Received");


            // The empty sort expression brings the grid back unsorted, but this read of sortOrder
            // still toggles the stored direction.
            BindTestMethodList("", sortOrder);
            strAlertMsg = "New Record Saved Successfully. ";
            script = "<script language=\"javascript\">alert('" + strAlertMsg + "'); </script>";
            // The last argument is false because the script string already includes its own script
            // tags.
            ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "SpecMessage", script, false);
            return;
        }
        if (Convert.ToUInt32(dbobj.dbManager.Parameters[3].Value) == 2)
        {
            BindTestMethodList("", sortOrder);
            strAlertMsg = "Record Already Exists. ";
            script = "<script language=\"javascript\">alert('" + strAlertMsg + "'); </script>";
            ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "SpecMessage", script, false);
        }
    }
    /// <summary>
    /// Loads one method's name into the popup's text box. If no row comes back, the box keeps the
    /// text it already had.
    /// </summary>
    private void GetTestMethodDetails(int TestMethodID)
    {
        dbobj.dbManager.Open();
        dbobj.dbManager.CreateParameters(6);
        dbobj.dbManager.AddParameters(0, "@flag", 3, "Input", 0);
        dbobj.dbManager.AddParameters(1, "@TestMethodID", TestMethodID, "Input", 0);
        dbobj.dbManager.AddParameters(2, "@TestMethodNm", "", "Input", 0);
        dbobj.dbManager.AddParameters(3, "@ResultId", 0, "Output", 0);
        dbobj.dbManager.AddParameters(4, "@OutParaID", "inoutparam", "Output", 150);
        dbobj.dbManager.AddParameters(5, "@OutParaTable", "inoutparam", "Output", 150);
        DataSet ds = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbTestMethodMasterMaster");
        if (ds.Tables.Count != 0)
        {
            if (ds.Tables[0].Rows.Count != 0)
            {
                txtUpdateTestMethodNm.Text  = Convert.ToString(ds.Tables[0].Rows[0]["TestMethodNm"]).Trim();
            }
        }
    }
    /// <summary>
    /// Saves the edited name under the id that the View command stored in ViewState, so a row must
    /// have been opened first. Result handling matches fnSaveTestMethod but uses the edit audit
    /// category.
    /// </summary>
    private void fnUpdateTestMethod()
    {
        dbobj.dbManager.Open();
        dbobj.dbManager.CreateParameters(6);
        dbobj.dbManager.AddParameters(0, "@flag", 5, "Input", 0);
        dbobj.dbManager.AddParameters(1, "@TestMethodID", Convert.ToInt32(this.ViewState["TestMethodID"]), "Input", 0);
        dbobj.dbManager.AddParameters(2, "@TestMethodNm", txtUpdateTestMethodNm.Text, "Input", 0);
        dbobj.dbManager.AddParameters(3, "@ResultId", 0, "Output", 0);
        dbobj.dbManager.AddParameters(4, "@OutParaID", "inoutparam", "Output", 150);
        dbobj.dbManager.AddParameters(5, "@OutParaTable", "inoutparam", "Output", 150);
        dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbTestMethodMasterMaster");
        string script = string.Empty;
        string strAlertMsg = string.Empty;
        if (Convert.ToUInt32(dbobj.dbManager.Parameters[3].Value) == 1)
        {
            if (dbobj.dbManager.Parameters[4].Value.ToString().Trim() != "")
            {
                newTestMethodId = Convert.ToInt32(dbobj.dbManager.Parameters[4].Value.ToString().Trim());
            }

            if (dbobj.dbManager.Parameters[5].Value.ToString().Trim() != "")
            {
                stroperation = dbobj.dbManager.Parameters[5].Value.ToString().Trim();
            }

            clsFunction obj = new clsFunction();
            DateTime dt = DateTime.Now;
            string strInsertiondate = dt.ToString("MM/dd/yy HH:mm");
            obj.Insert_AuditData(Convert.ToInt32(Session["UserId"]), strInsertiondate, Convert.ToInt32(clsFunction.eActionCategory.Test_Method_Master_Edit), newTestMethodId, stroperation, Convert.ToInt32(clsFunction.eActionComment.User_Edit), "Received");
        
            BindTestMethodList("", sortOrder);
            // The stored id is cleared only after a successful update, so a later update needs a
            // new View command. On the "already exists" path the id is kept, so the user can
            // retry.
            this.ViewState["TestMethodID"] = "";
            strAlertMsg = "Record Updated Successfully. ";
            script = "<script language=\"javascript\">alert('" + strAlertMsg + "'); </script>";
            ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "TestMethodMessage", script, false);
            return;
        }
        if (Convert.ToUInt32(dbobj.dbManager.Parameters[3].Value) == 2)
        {
            BindTestMethodList("", sortOrder);
            strAlertMsg = "Record Already Exists. ";
            script = "<script language=\"javascript\">alert('" + strAlertMsg + "'); </script>";
            ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "TestMethodMessage", script, false);
        }
    }
    protected void gdvTestMethodList_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // The new page index must be set before rebinding, because the rebind uses it to choose
        // which rows to show.
        gdvTestMethodList.PageIndex = e.NewPageIndex;
        // The stored direction is read as it is, since the sortOrder getter would flip it.
        BindTestMethodList(Convert.ToString(this.ViewState["sortExp"]), this.ViewState["sortOrder"].ToString());
    }
    protected void gdvTestMethodList_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        // CommandArgument holds the row's id. Storing it as a string in ViewState lets
        // fnUpdateTestMethod find it on the later Update postback from the popup.
        if (e.CommandName.Trim() == "View")
        {
            int TestMethodID = Convert.ToInt32(e.CommandArgument);
            this.ViewState["TestMethodID"] = Convert.ToString(TestMethodID);
            GetTestMethodDetails(TestMethodID);
            mdlPopupUpdateTestMethod.Show();
        }
    }
    protected void gdvTestMethodList_Sorting(object sender, GridViewSortEventArgs e)
    {
        // Each header click reads sortOrder once, so repeated clicks alternate desc, asc, desc
        // whichever column is clicked.
        BindTestMethodList(e.SortExpression, sortOrder);
    }
    protected void gdvTestMethodList_RowCreated(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // Only data rows in the normal or alternate state get the click handler. Rows in other
            // states, such as edit or selected, are skipped.
            if (e.Row.RowState == DataControlRowState.Normal || e.Row.RowState == DataControlRowState.Alternate)
            {
                CheckBox chkBx = (CheckBox)e.Row.Cells[1].FindControl("Chk");
                CheckBox chkBxHeader = (CheckBox)gdvTestMethodList.HeaderRow.FindControl("ChkAll");
                // Each row checkbox calls ChildClick with the header checkbox's client id, so the
                // client script can keep the select-all box in step.
                chkBx.Attributes["onclick"] = string.Format("javascript:ChildClick(this,'{0}');", chkBxHeader.ClientID);
            }
        }
    }
    protected void btnSaveTestMethod_Click(object sender, EventArgs e)
    {
        fnSaveTestMethod();
    }
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        fnUpdateTestMethod();
    }
    protected void btnDeleteSpec_Click(object sender, EventArgs e)
    {
        CheckBox chk;
        int TestMethodId = 0;
        string strInUseNames = "";
        string StrMsg = string.Empty; string StrConfMsg = string.Empty;
        foreach (GridViewRow r  in gdvTestMethodList.Rows)
        {
            chk = ((CheckBox)(r.FindControl("Chk")));
            if (chk.Checked == true)
            { 
                  // The id comes from the grid's data keys for this row index, not from a cell.
                  TestMethodId = Convert.ToInt32(gdvTestMethodList.DataKeys[r.RowIndex].Value.ToString());
                  try
                  {
                      dbobj.dbManager.Open();
                      dbobj.dbManager.CreateParameters(6);
                      dbobj.dbManager.AddParameters(0, "@flag", 4, "Input", 0);
                      dbobj.dbManager.AddParameters(1, "@TestMethodID", TestMethodId, "Input", 0);
                      dbobj.dbManager.AddParameters(2, "@TestMethodNm", "", "Input", 0);
                      dbobj.dbManager.AddParameters(3, "@ResultId", 0, "Output", 0);
                      dbobj.dbManager.AddParameters(4, "@OutParaID", "inoutparam", "Output", 150);
                      dbobj.dbManager.AddParameters(5, "@OutParaTable", "inoutparam", "Output", 150);
                      dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbTestMethodMasterMaster");
                      // Here "0" is the success value, unlike save and update, which test for 1.
                      if (dbobj.dbManager.Parameters[3].Value.ToString().Trim() == "0")
                      {
                          if (dbobj.dbManager.Parameters[4].Value.ToString().Trim() != "")
                          {
                              newTestMethodId = Convert.ToInt32(dbobj.dbManager.Parameters[4].Value.ToString().Trim());
                          }

                          if (dbobj.dbManager.Parameters[5].Value.ToString().Trim() != "")
                          {
                              stroperation = dbobj.dbManager.Parameters[5].Value.ToString().Trim();
                          }

       
                          clsFunction obj = new clsFunction();
                          DateTime dt = DateTime.Now;
                          string strInsertiondate = dt.ToString("MM/dd/yy HH:mm");
                          obj.Insert_AuditData(Convert.ToInt32(Session["UserId"]), strInsertiondate, Convert.ToInt32(clsFunction.eActionCategory.Test_Method_Master_Delete), newTestMethodId, stroperation, Convert.ToInt32(clsFunction.eActionComment.User_Delete), "Received");
        
                      }
                      else
                      {
                                if (strInUseNames == "")
                                    strInUseNames = ((LinkButton)r.FindControl("lnkName")).Text;
                                else
                                    strInUseNames = strInUseNames + "," + ((LinkButton)r.FindControl("lnkName")).Text;
                      }
                  }
                  catch (Exception)
                  {
                      // Any exception is rethrown unchanged, so rows after the failing one are not
                      // processed and no alert is registered.
                      throw;
                  }
        }
        }
        if (strInUseNames == "")
            StrMsg = "Record Deleted Successfully. ";
        else
            StrMsg = "Cannot Delete " + strInUseNames + " Because It is in used";
            
        // The message is encoded because it can contain method names taken from the grid, and a
        // quote in a name would otherwise break the alert string.
        StrConfMsg = "<script language=\"javascript\">alert('" + HttpUtility.JavaScriptStringEncode(StrMsg) + "'); </script>";
        ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "UserMessage", StrConfMsg, false);
        // Rebinding after the loop shows only the rows that remain.
        BindTestMethodList("", sortOrder);
    }
    protected void btnUpdateCancel_Click(object sender, EventArgs e)
    {
        // Cancel only rebinds the grid. The stored TestMethodID stays in ViewState.
        BindTestMethodList("", sortOrder);
    }

    }
