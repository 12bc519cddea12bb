/*
 * Code-behind whose ChangeUserPassword field is bound by ASP.NET to the ChangePassword control
 * with that ID; Page_Load adds nothing.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Dordenor.Account
{
    public class ChangePassword : Page
    {
        protected System.Web.UI.WebControls.ChangePassword ChangeUserPassword;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
