// Stand-in for AjaxControlToolkit's ModalPopupExtender, which no registry here serves: the
// properties that the page's markup sets, and Show(), which shows the popup panel in the browser.
using System.Web.UI;

namespace AjaxControlToolkit
{
    public class ModalPopupExtender : Control
    {
        public string TargetControlID { get; set; }
        public string PopupControlID { get; set; }

        public void Show()
        {
            string popupId = NamingContainer.FindControl(PopupControlID).ClientID;
            Page.ClientScript.RegisterStartupScript(GetType(), ClientID,
                "document.getElementById('" + popupId + "').style.display = 'block';", true);
        }
    }
}
