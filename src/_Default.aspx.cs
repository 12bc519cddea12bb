/*
 * Code-behind for the default page; its Page_Load handler is empty, so the page adds no
 * server-side behavior of its own.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using IBM.Data.DB2.iSeries;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace Dordenor
{
    public class _Default : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
