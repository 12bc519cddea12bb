/*
 * Drives the account-creation wizard. On load, it adopts the query's ReturnUrl as the wizard's
 * continue destination when that is a local path. Once a user is created, it signs them in and
 * redirects there.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;

namespace Dordenor.Account
{
    public class Register : Page
    {
        protected CreateUserWizard RegisterUser;
        protected CreateUserWizardStep RegisterUserWizardStep;

        protected void Page_Load(object sender, EventArgs e)
        {
            string returnUrl = Request.QueryString["ReturnUrl"];

            //Continue only to a page of this site
            if (returnUrl != null && returnUrl.StartsWith("/") && !returnUrl.StartsWith("//") && !returnUrl.StartsWith("/\\"))
            {
                // Rejecting "//" and "/\" keeps out protocol-relative forms, which browsers
                // resolve to another host.
                RegisterUser.ContinueDestinationPageUrl = returnUrl;
            }
        }

        protected void RegisterUser_CreatedUser(object sender, EventArgs e)
        {
            // A non-persistent cookie lasts only for the browser session.
            FormsAuthentication.SetAuthCookie(RegisterUser.UserName, createPersistentCookie: false);

            string continueUrl = RegisterUser.ContinueDestinationPageUrl;
            if (String.IsNullOrEmpty(continueUrl))
            {
                // With no accepted ReturnUrl, the new user lands on the application root.
                continueUrl = "~/";
            }
            Response.Redirect(continueUrl);
        }
    }
}
