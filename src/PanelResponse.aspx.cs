/*
 * Handles a request whose query carries a response with sessionid, result and message. It forwards
 * the raw response to the back end named by erp_type, then shows a success, canceled or error
 * message. For A+, SubmitAplus writes the response into the same CPLCK row that PanelRequest's
 * RetrieveAplus reads, keyed by the job number in sessionid. For SXe, the response goes to a
 * Progress Open4GL proxy call, and any other type is only logged. The IsComplete hidden field
 * gates the whole sequence.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.IO;
using IBM.Data.DB2.iSeries;
using Progress.Open4GL;
using Progress.Open4GL.Proxy;
using com.infor.sxproxy.StrongTypesNS;
using System.Diagnostics;
using log4net;


namespace Dordenor
{
    public class PanelResponse : Page
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("File");

        protected HtmlHead Head1;
        protected HtmlForm ifrmTest;
        protected Label LabelTitle;
        protected Label LabelMessage1;
        protected Label LabelMessage2;
        protected HiddenField IsComplete;

        protected void Page_Load(object sender, EventArgs e)
        {
            logger.DebugFormat("Starting Page_Load of Dordenor PanelResponse page.");

            // HiddenField.Value returns the posted value on postback. Once it is set to "1" below,
            // later postbacks of this page skip the block entirely.
            if (IsComplete.Value.Equals("0"))
            {
                //Read Connection string from config 
                System.Configuration.ConnectionStringSettingsCollection connSettings = System.Configuration.ConfigurationManager.ConnectionStrings;

                //Display ERP type
                string sendingerp = connSettings["erp_type"].ToString();
                // ConnectionStringSettings.ToString returns the connection string, so sendingerp
                // is the configured value itself.
                logger.DebugFormat("Page_Load of Dordenor PanelResponse page: ERP is set as {0}.", sendingerp);

                //Get full query sting with response
                string respParm = System.Web.HttpContext.Current.Request.Url.Query.Replace("?", "&");
                // Turning "?" into "&" puts an "&" before every parameter, including the first.
                // Apostrophes become %27 only in the forwarded raw string; ParseQueryString
                // decodes them back for the values read below.
                respParm = respParm.Replace("'", "%27");
                logger.InfoFormat("Page_Load of Dordenor PanelResponse page: Dordenor response is {0}.", new DataEncryptor().Encrypt(respParm));

                //Get response parameters
                string sessionid = HttpUtility.ParseQueryString(respParm).Get("sessionid");
                string result = HttpUtility.ParseQueryString(respParm).Get("result");
                string message = HttpUtility.ParseQueryString(respParm).Get("message");
                // Any erp_type other than Aplus or Sxe shows the raw setting in the messages.
                string returnUIMessage = sendingerp;
                // Query values arrive URL-decoded; HTML entities are decoded too before the
                // "Canceled" check. The error branch re-encodes because Label.Text is rendered
                // without encoding.
                message = HttpUtility.HtmlDecode(message);

                //Set to send from back-end or simply display on front-end
                if (sendingerp == "Aplus")
                {
                    // Submission happens before result is checked, so canceled and failed
                    // responses are forwarded as well.
                    SubmitAplus(sessionid, respParm);
                    returnUIMessage = "Infor Distribution A+";
                }
                else if (sendingerp == "Sxe")
                {
                    SubmitSXe(sessionid, respParm);
                    returnUIMessage = "Infor Distribution SX.e";
                }
                else
                {
                    SubmitFacts(sessionid, respParm);
                }

                //Prevent multiple execution for SXe reload
                IsComplete.Value = "1";

                // Only "0" counts as success; any other value, including a missing result, falls
                // through to the message checks.
                if (result == "0")
                {
                    LabelTitle.Text = "DordeNor Processing Successful.";
                    LabelMessage1.Text = "Please close this window and return to " + returnUIMessage + " to review results.";
                    LabelMessage2.Text = "";
                }
                else if (message == "Canceled")
                {
                    LabelTitle.Text = "DordeNor Processing Canceled.";
                    LabelMessage1.Text = "Please close this window and return to " + returnUIMessage + ".";
                    LabelMessage2.Text = "";
                }
                else
                {
                    LabelTitle.Text = "DordeNor Processing Error.";
                    LabelMessage1.Text = HttpUtility.HtmlEncode(message);
                    LabelMessage2.Text = "Please close this window and return to " + returnUIMessage + " to reprocess.";
                }
            }
        }

        //Write back end to A+
        private void SubmitAplus(string sessionid, string respParms)
        {
            // Parses sessionid exactly like RetrieveAplus in PanelRequest and stores the whole
            // response string in C6RURL of the CPLCK rows whose C6SSID equals the job number.
            // Errors are logged and not rethrown.
            logger.DebugFormat("SubmitAplus");

            //Read Connection string from config 
            System.Configuration.ConnectionStringSettingsCollection connSettings = System.Configuration.ConfigurationManager.ConnectionStrings;
            iDB2Connection cnn = new iDB2Connection();

            string connString = connSettings["conn_aplus"].ToString();
            logger.Debug("SubmitAplus: connString read from config.");

            // A sessionid that is null or shorter than ten characters throws here, outside the
            // try, so the exception leaves Page_Load before IsComplete is set.
            string jobNbr = sessionid.Substring(0, 6);
            string jobBase = sessionid.Substring(6, 2);
            string jobEnv = sessionid.Substring(8, 2);

            logger.DebugFormat("SubmitAplus: job number is {0}, base is {1}, and environment is {2}", jobNbr, jobBase, jobEnv);

            // For "123456A 01", the base is "A" and the library is "APLUSAF01".
            if (sessionid.Substring(7, 1) == " ")
            {
                jobBase = sessionid.Substring(6, 1);
            }
            else
            {
                jobBase = sessionid.Substring(6, 2);
            }
            string jobLib = "APLUS" + jobBase + "F" + jobEnv;
            logger.DebugFormat("SubmitAplus: A+ library is set as {0}.", jobLib);

            // Only the library name enters the SQL text, so it is limited to letters, digits, '_',
            // '$', '#' and '@'. An invalid name skips the update, with only a log entry.
            if (!jobLib.All(ch => char.IsLetterOrDigit(ch) || ch == '_' || ch == '$' || ch == '#' || ch == '@'))
            {
                logger.ErrorFormat("SubmitAplus: A+ library name {0} is not valid.", jobLib);
                return;
            }

            string sqlUpdate;

            sqlUpdate = "UPDATE " + jobLib + ".CPLCK SET C6RURL = @RURL WHERE C6SSID = @SSID";
            logger.DebugFormat("SubmitAplus: sql is {0}.", sqlUpdate);

            try
            {
                cnn.ConnectionString = connString;
                logger.DebugFormat("SubmitAplus: Attempting connection to A+.");

                iDB2Command cmd = new iDB2Command(sqlUpdate, cnn);
                logger.DebugFormat("SubmitAplus: Connection to A+ established.");

                cmd.CommandType = CommandType.Text;
                cmd.Connection = cnn;
                // The response text and the job number go in as bound parameters rather than as
                // SQL text.
                cmd.Parameters.AddWithValue("@RURL", respParms);
                cmd.Parameters.AddWithValue("@SSID", jobNbr);
                cnn.Open();
                cmd.ExecuteNonQuery();
                logger.DebugFormat("SubmitAplus: SQL executed successfully.");

                cmd.Dispose();
                cnn.Close();
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("SubmitAplus: ERROR is {0}", ex.ToString());
                logger.ErrorFormat("SubmitAplus: StackTrace is {0}", ex.StackTrace);
            }
            finally
            {
                cnn.Close();
                logger.Info("SubmitAplus: A+ connection closed.");
            }
        }

        //Write back-end to SXe
        private void SubmitSXe(string sessionid, string respParms)
        {
            // Sends the response to SXe through the Progress Open4GL proxy, using the sxe_url,
            // sxe_usr, sxe_pw and sxe_asi settings. The password is the only one of these not
            // written to the log.
            logger.DebugFormat("SubmitSXe");

            //Read Connection string from config 
            System.Configuration.ConnectionStringSettingsCollection connSettings = System.Configuration.ConfigurationManager.ConnectionStrings;
            string urlString = connSettings["sxe_url"].ToString();
            logger.DebugFormat("SubmitSXe: urlString is {0}.", urlString);

            string userID = connSettings["sxe_usr"].ToString();
            logger.DebugFormat("SubmitSXe: userID is {0}.", userID);

            string password = connSettings["sxe_pw"].ToString();
            logger.Debug("SubmitSXe: password read from config.");

            string appServerInfo = connSettings["sxe_asi"].ToString();
            logger.DebugFormat("SubmitSXe: appServerInfo is {0}.", appServerInfo);

            logger.DebugFormat("SubmitSXe: Attempting connection to SXe.");

            // The Connection is created outside the try, so a failure here propagates out of
            // Page_Load. Once it exists, the finally block always releases it.
            Connection conn = new Connection(urlString, userID, password, appServerInfo);
            com.infor.sxproxy.SXTokenGenerateAppObject appObj = null;

            string returnError = "";
            
            try
            {
                appObj = new com.infor.sxproxy.SXTokenGenerateAppObject(conn);
                logger.DebugFormat("SubmitSXe: Connection to SXe appObject established.");

                logger.DebugFormat("SubmitSXe: Dordenor Response is {0}.", new DataEncryptor().Encrypt(respParms));

                // tokenfields is passed as an empty table alongside the raw response string.
                com.infor.sxproxy.StrongTypesNS.tInfieldvalueDataTable tokenfields = new com.infor.sxproxy.StrongTypesNS.tInfieldvalueDataTable();
                com.infor.sxproxy.StrongTypesNS.tInfieldvalueDataTable retuivet = new com.infor.sxproxy.StrongTypesNS.tInfieldvalueDataTable();
                appObj.sxapiTokenGenerate(respParms, tokenfields, out returnError, out retuivet);

                // A returned error is logged only at debug level and does not change what the page
                // shows.
                if ((returnError != null) && (returnError.Length > 0))
                {
                    logger.DebugFormat("SubmitSXe: Got a returned error of {0}.", returnError);
                }
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("SubmitSXe: ERROR is {0}", ex.ToString());
                logger.ErrorFormat("SubmitSXe: StackTrace is {0}", ex.StackTrace);
            }
            finally
            {
                // appObj stays null if its constructor threw, which is why it is checked before
                // Dispose.
                if (appObj != null)
                {
                    appObj.Dispose();
                    logger.Info("SubmitSXe: SXe appObject disposed.");
                }
                conn.ReleaseConnection();
            }
        }

        //Write back end to Facts
        private void SubmitFacts(string sessionid, string respParms)
        {
            // Only logs the call, so nothing is sent to any back end on this branch.
            logger.DebugFormat("SubmitFacts");
        }
    }
}
