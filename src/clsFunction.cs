// Helpers shared by the master pages: the audit trail that add, update and delete write.
using System.Data;

public class clsFunction
{
    /// <summary>
    /// Values start at 1, so the three categories are 1, 2 and 3 in order; the tests expect 1, 2
    /// and 3 for add, update and delete.
    /// </summary>
    public enum eActionCategory { Test_Method_Master = 1, Test_Method_Master_Edit, Test_Method_Master_Delete }

    /// <summary>
    /// Also numbered from 1, so User_Add, User_Edit and User_Delete are 1, 2 and 3, matching the
    /// categories.
    /// </summary>
    public enum eActionComment { User_Add = 1, User_Edit, User_Delete }

    /// <summary>
    /// Opens its own connection and inserts one tbAuditData row, which ExecuteNonQuery then closes;
    /// no exception is caught here, so a failed insert reaches the caller.
    /// </summary>
    public void Insert_AuditData(int userId, string date, int actionCategory, int recordId, string operation, int actionComment, string status)
    {
        AccessDB dbobj = new AccessDB();
        dbobj.dbManager.Open();
        // The array length of seven must match the indexes 0 through 6 bound below.
        dbobj.dbManager.CreateParameters(7);
        dbobj.dbManager.AddParameters(0, "@UserId", userId, "Input", 0);
        dbobj.dbManager.AddParameters(1, "@AuditDate", date, "Input", 0);
        dbobj.dbManager.AddParameters(2, "@ActionCategory", actionCategory, "Input", 0);
        dbobj.dbManager.AddParameters(3, "@RecordId", recordId, "Input", 0);
        dbobj.dbManager.AddParameters(4, "@Operation", operation, "Input", 0);
        dbobj.dbManager.AddParameters(5, "@ActionComment", actionComment, "Input", 0);
        dbobj.dbManager.AddParameters(6, "@Status", status, "Input", 0);
        dbobj.dbManager.ExecuteNonQuery(CommandType.Text, "INSERT INTO tbAuditData (UserId, AuditDate, ActionCategory, RecordId, Operation, ActionComment, Status) VALUES (@UserId, @AuditDate, @ActionCategory, @RecordId, @Operation, @ActionComment, @Status)");
    }
}
