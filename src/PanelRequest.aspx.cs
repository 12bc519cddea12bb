/*
 * Builds the request parameter string from the incoming query and stores it in session under
 * "parmlist", with the configured service URL stored under "dordenorURL". When erp_type is
 * "Aplus", RetrieveAplus replaces the query with parameters stored in DB2 for the session. Next,
 * an empty password parameter is filled from the web.config connection string named by merchantid.
 * Parameters reach the log only after DataEncryptor masking, and alert scripts report a missing
 * URL or a successful connectivity test.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Diagnostics;
using System.IO;
using IBM.Data.DB2.iSeries;
using System.Net.Sockets;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Dordenor;
using log4net;

namespace Dordenor
{
    public class PanelRequest : System.Web.UI.Page
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("File");

        protected void Page_Load(object sender, EventArgs e)
        {
            logger.DebugFormat("Starting Page_Load of Dordenor PanelRequest page.");

            DataEncryptor dataEncryptor = new DataEncryptor();

            //Read dordenor URL from config 
            System.Configuration.ConnectionStringSettings connSetting = System.Configuration.ConfigurationManager.ConnectionStrings["dordenor_url"];
            string dordenorURL = connSetting == null ? null : connSetting.ConnectionString;
            // The URL is stored even when the entry is missing (null), ahead of every return path
            // below.
            HttpContext.Current.Session["dordenorURL"] = dordenorURL;

            //Read ERP type from config 
            System.Configuration.ConnectionStringSettings erpSetting = System.Configuration.ConfigurationManager.ConnectionStrings["erp_type"];
            string erpType = erpSetting.ConnectionString;

            //Get query sting with request parameters
            string parmList = System.Web.HttpContext.Current.Request.Url.Query;

            // Uri.Query is empty when the request has no query string; that case becomes the
            // connectivity test below.
            if (parmList != "")
            {

                //Override read erp request parameter from back-end database
                if (erpType == "Aplus")
                {
                    string aplusParmList = parmList;
                    string sessionid = HttpUtility.ParseQueryString(parmList).Get("sessionid");
                    RetrieveAplus(sessionid, ref aplusParmList);
                    // aplusParmList starts as the original query, so it changes only when
                    // RetrieveAplus reads a row. A stored value that trims to empty keeps the
                    // original query.
                    if (aplusParmList != "")
                    {
                        parmList = aplusParmList;
                    }
                }

                //Check for missing passwords
                if (HttpUtility.ParseQueryString(parmList).Get("password") == "")
                {
                    // Get returns "" only when password is present with no value. An absent
                    // password gives null and skips this lookup.
                    string merchant = HttpUtility.ParseQueryString(parmList).Get("merchantid");
                    string conStrPw = null;

                    //Pull in the merchant connection password from web.config if it exists
                    try
                    {
                        // A merchantid with no matching entry leaves connSetting null, so the next
                        // line throws and the catch takes over.
                        connSetting = System.Configuration.ConfigurationManager.ConnectionStrings[merchant];
                        conStrPw = connSetting.ConnectionString;
                        
                        //Encode merchant connection string for successful transmission (Dordenor use URLDecode to read)
                        conStrPw = Server.UrlEncode(Convert.ToBase64String(Encoding.UTF8.GetBytes(conStrPw)));

                        // string.Replace fills in every "&password=" occurrence with the encoded
                        // value.
                        parmList = parmList.Replace("&password=", "&password=" + conStrPw.TrimEnd());
                    }
                    catch (Exception ex)
                    {
                        logger.ErrorFormat("Page_Load of Dordenor PanelRequest page: Connection String does not exist in web.config for Merchant {0}", merchant);
                        logger.ErrorFormat("Page_Load of Dordenor PanelRequest page: ERROR is {0}", ex.ToString());
                        logger.ErrorFormat("Page_Load of Dordenor PanelRequest page: StackTrace is {0}", ex.StackTrace);

                        // The unfilled parameters are still stored, but returning here skips the
                        // log line and both alert scripts.
                        HttpContext.Current.Session["parmlist"] = parmList;
                        return;
                    }
                }

                HttpContext.Current.Session["parmlist"] = parmList;
            }
            logger.InfoFormat("Page_Load of Dordenor PanelRequest page: Dordenor URL set as {0}{1}.", dordenorURL, dataEncryptor.Encrypt(parmList));

            // A configured URL with no query string is treated as a connectivity test and gets the
            // success alert. A missing or empty URL gets the configuration alert whatever the
            // query holds.
            if (!(dordenorURL == null || dordenorURL.Length == 0))
            {
                if (parmList != "")
                {
                    logger.DebugFormat("Page_Load of Dordenor PanelRequest page: dordenorURL is {0}.", dordenorURL);
                    logger.DebugFormat("Page_Load of Dordenor PanelRequest page: parmlist is {0}.", dataEncryptor.Encrypt(parmList));
                }
                else
                {
                    //Build script to test TCP/IP connectivity
                    ClientScript.RegisterClientScriptBlock(GetType(), "Javascript",
                        "<script>alert('TCP/IP Manager Web Test Successful!')</script>");
                }
            }
            else
            {
                //Build script to build alert box if dordenor_url is not set
                ClientScript.RegisterClientScriptBlock(GetType(), "Javascript",
                    "<script>alert('Dordenor URL not configured!')</script>");
            }
            
        }

        /// <summary>
        /// Replaces reqParms with the stored parameters for an A+ session, read from table CPLCK in
        /// a library derived from sessionid. reqParms is left unchanged unless a row is read, and
        /// errors are logged and swallowed.
        /// </summary>
        private void RetrieveAplus(string sessionid, ref string reqParms)
        {
            logger.Info("RetrieveAplus: SQL Request Retrieve");

            //Read Connection string from config 
            System.Configuration.ConnectionStringSettingsCollection connSettings = System.Configuration.ConfigurationManager.ConnectionStrings;
            iDB2Connection cnn = new iDB2Connection();

            string connString = connSettings["conn_aplus"].ToString();
            logger.Debug("RetrieveAplus: connString read from config.");

            // sessionid needs at least ten characters: positions 0-5 hold the job number, 6-7 the
            // base and 8-9 the environment. A shorter or null value throws here, outside the try,
            // and the exception leaves Page_Load.
            string jobNbr = sessionid.Substring(0, 6);
            string jobBase = sessionid.Substring(6, 2);
            string jobEnv = sessionid.Substring(8, 2);

            logger.DebugFormat("RetrieveAplus: job number is {0}, base is {1}, and environment is {2}", jobNbr, jobBase, jobEnv);

            // A space in position 7 marks a one-character base. For example, "123456A 01" gives
            // base "A", environment "01" and library "APLUSAF01"; the log line above still shows
            // "A ".
            if (sessionid.Substring(7, 1) == " ")
            {
                jobBase = sessionid.Substring(6, 1);
            }
            else
            {
                jobBase = sessionid.Substring(6, 2);
            }
            string jobLib = "APLUS" + jobBase + "F" + jobEnv;
            logger.DebugFormat("RetrieveAplus: A+ library is set as {0}.", jobLib);

            // The library name is concatenated into the SQL text, so only letters, digits, '_',
            // '$', '#' and '@' pass. For example, "123456AB 1" builds "APLUSABF 1", which is
            // rejected.
            if (!jobLib.All(ch => char.IsLetterOrDigit(ch) || ch == '_' || ch == '$' || ch == '#' || ch == '@'))
            {
                logger.ErrorFormat("RetrieveAplus: A+ library name {0} is not valid.", jobLib);
                return;
            }
            
            string sqlSelect;

            sqlSelect = "SELECT * FROM " + jobLib + ".CPLCK WHERE C6SSID = @SSID";
            logger.DebugFormat("RetrieveAplus: sql is {0}.", sqlSelect);

            try
            {
                cnn.ConnectionString = connString;
                logger.DebugFormat("RetrieveAplus: Attempting connection to A+.");

                iDB2Command cmd = new iDB2Command(sqlSelect, cnn);
                logger.DebugFormat("RetrieveAplus: Connection to A+ established.");

                cmd.CommandType = CommandType.Text;
                cmd.Connection = cnn;
                cmd.Parameters.AddWithValue("@SSID", jobNbr);
                cnn.Open();
                iDB2DataReader dr = cmd.ExecuteReader();

                // Each row overwrites reqParms with its trimmed second column, so when several
                // rows match, the last one wins.
                while (dr.Read())
                {
                    reqParms = dr.GetString(1).TrimEnd();
                    logger.DebugFormat("RetrieveAplus: Request parameters received successfully");
                }

                dr.Close();
                logger.DebugFormat("RetrieveAplus: SQL Reader closed.");

                cmd.Dispose();
                cnn.Close();
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("RetrieveAplus: ERROR is {0}", ex.ToString());
                logger.ErrorFormat("RetrieveAplus: StackTrace is {0}", ex.StackTrace);
            }
            finally
            {
                cnn.Close();
                logger.Info("RetrieveAplus: A+ connection closed.");
            }
        }
    }
}
