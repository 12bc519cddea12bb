/*
 * Code-behind for the site's master page. ASP.NET binds the protected fields to the controls and
 * content placeholders of matching ID in its markup, and Page_Load adds no logic.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Dordenor
{
    public class SiteMaster : MasterPage
    {
        protected ContentPlaceHolder HeadContent;
        protected ScriptManager MasterPageScriptManager;
        protected LoginView HeadLoginView;
        protected HtmlAnchor HeadHomeLink;
        protected HtmlAnchor HeadAboutLink;
        protected ContentPlaceHolder MainContent;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
