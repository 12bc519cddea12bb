/*
 * Masks values in an &-separated key=value string so it can be written to the log. Keys starting
 * with "token" keep only their last four characters, and keys starting with "password" or
 * "urlresponse" have their values replaced by asterisks. All other values pass through unchanged.
 * PanelRequest and PanelResponse run their query strings through it before logging them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;
using log4net;

namespace Dordenor
{
    public class DataEncryptor
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(DataEncryptor));

        public string Encrypt(string data)
        {
            try 
            {
                var result = new StringBuilder();
                string[] keyvaluepairs = data.Split('&');
 
                foreach (string pairstring in keyvaluepairs)
                {
                    String value = String.Empty;
                    string[] pair = pairstring.Split('=');
                    if (pair.Count() == 2) 
                    {
                        if (pair[0].StartsWith("token"))
                        {
                            if (pair[1].Length > 3)
                            {
                                // Keeps the last four characters and left-pads with '*' to 16. For
                                // example, "123456789" becomes twelve asterisks followed by
                                // "6789". A value of three or fewer characters stays as it is.
                                value = pair[1].Remove(0, pair[1].Length - 4).PadLeft(16, '*');
                            }
                            else 
                            {
                                value = pair[1];
                            }
                        }
                        else if (pair[0].StartsWith("password") || pair[0].StartsWith("urlresponse"))
                        {
                            value = new String('*', pair[1].Length);
                        }
                        else 
                        {
                            value = pair[1];
                        }
                        result.AppendFormat("{0}={1}&", pair[0], value);
                    }
                    else if(pair.Count() > 2)
                    {
                        // A value containing '=' splits into extra parts, which are rejoined with
                        // the earlier separators turned into '*': "a=b=c" yields "a=b*c". Each
                        // part of a password or urlresponse value is starred on its own.
                        var last = new StringBuilder();
                        for (int i = 1; i < pair.Length; i++) 
                        {
                            if (pair[0].StartsWith("password") || pair[0].StartsWith("urlresponse"))
                            {
                                value = new String('*', pair[i].Length);
                            }
                            else 
                            {
                                value = pair[i];
                            }
                            last = last.Replace("=", "*");
                            last.AppendFormat("{0}=", value);
                        }
 
                        if (last.Length > 0)
                            last.Remove(last.Length - 1, 1);
 
                        result.AppendFormat("{0}={1}&",pair[0], last.ToString());
                    }
                    else
                    {
                        result.AppendFormat("{0}&", pairstring);
                    }
                }
 
                // Removes only the '&' added after the last segment. For input "a=1&", the empty
                // final segment makes the result "a=1&&" here and "a=1&" afterwards.
                if (result.ToString().EndsWith("&"))
                {
                    result.Remove(result.Length - 1, 1);
                }
                
                return result.ToString();
            }
            catch (Exception ex)
            {
                // Any exception, including Split on a null input, is logged by message only, and
                // the input is returned unchanged.
                logger.Error(ex.Message);
                return data;
            }
        }
    }
}
