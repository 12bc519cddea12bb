/*
 * Checks what the panel request page builds for each site: the iframe that points at the panel
 * with its query string, an alert when something is missing, and the masked parameter line written
 * to the site log. The A+ tests rely on the CPLCK row for session 123456, which the response tests
 * also overwrite, so all of them run in the shared one-at-a-time collection.
 */
using System.Text;
using System.Web;
using Xunit;

namespace Dordenor.Tests;

[Collection("site")]
public class PanelRequestTests(Sites sites)
{
    [Fact]
    public void Start_configures_the_log_and_answers_the_connectivity_test()
    {
        Assert.Contains("alert('TCP/IP Manager Web Test Successful!')", sites.Aplus.Get("PanelRequest.aspx"));
        Assert.Contains("Starting Page_Load of Dordenor PanelRequest page.", sites.Aplus.Log);
    }

    [Fact]
    public void Aplus_sends_the_stored_parameters_with_the_merchant_password()
    {
        // Stores the parameter string that the A+ site must send; the request below passes a
        // different merchant and password and no amount, and all of these must be replaced.
        Site.Aplus("REPLACE INTO APLUS1F01.CPLCK VALUES ('123456', @p0, '')", "?merchantid=M1000&password=&sessionid=1234561%2001&amount=12.50");
        // Base64 of the UTF-8 password, then URL-encoded so that any '+', '/' or '=' survives in
        // the query.
        var password = HttpUtility.UrlEncode(Convert.ToBase64String(Encoding.UTF8.GetBytes("M1000-pass")));

        var page = sites.Aplus.Get("PanelRequest.aspx?merchantid=M9&password=x&sessionid=1234561%2001");

        Assert.Contains($"src=\"{Site.Panel}?merchantid=M1000&amp;password={password}&amp;sessionid=1234561%2001&amp;amount=12.50\"", page);
        // The log shows the password as one star per character of its encoded form.
        Assert.Contains($"parmlist is ?merchantid=M1000&password={new string('*', password.Length)}&sessionid=1234561%2001&amount=12.50.", sites.Aplus.Log);
    }

    [Fact]
    public void Aplus_library_comes_from_the_session_and_an_unread_one_keeps_the_query()
    {
        Assert.Contains($"src=\"{Site.Panel}?merchantid=M1000&amp;password=pw&amp;sessionid=1234561201\"",
            sites.Aplus.Get("PanelRequest.aspx?merchantid=M1000&password=pw&sessionid=1234561201"));
        Assert.Contains($"src=\"{Site.Panel}?merchantid=M1000&amp;password=pw&amp;sessionid=1234561%20%3B1\"",
            sites.Aplus.Get("PanelRequest.aspx?merchantid=M1000&password=pw&sessionid=1234561%20%3B1"));

        Assert.Contains("A+ library is set as APLUS12F01.", sites.Aplus.Log);
        Assert.Contains("A+ library name APLUS1F;1 is not valid.", sites.Aplus.Log);
    }

    [Fact]
    public void Other_erp_sends_the_query_and_logs_a_merchant_without_password()
    {
        var page = sites.Facts.Get("PanelRequest.aspx?merchantid=NOPE&password=&sessionid=1234561%2001&amount=5");

        Assert.Contains($"src=\"{Site.Panel}?merchantid=NOPE&amp;password=&amp;sessionid=1234561%2001&amp;amount=5\"", page);
        Assert.Contains("Connection String does not exist in web.config for Merchant NOPE", sites.Facts.Log);
    }

    [Fact]
    public void Empty_dordenor_url_is_reported()
    {
        var page = sites.Sxe.Get("PanelRequest.aspx?merchantid=M1000&password=pw");

        Assert.Contains("alert('Dordenor URL not configured!')", page);
        Assert.DoesNotContain("<iframe", page);
    }

    [Fact]
    public void Log_masks_tokens_passwords_and_response_urls()
    {
        sites.Facts.Get("PanelRequest.aspx?merchantid=M1000&password=secret&token=abcdefgh12345678&tokenid=abc&urlresponse=back=1&amount=9&flag");

        // secret becomes six stars; the 16-character token keeps only its last four; tokenid is
        // left as it is; urlresponse's value back=1 is fully starred; flag, which has no '=',
        // passes through.
        Assert.Contains("parmlist is ?merchantid=M1000&password=******&token=************5678&tokenid=abc&urlresponse=******&amount=9&flag.", sites.Facts.Log);
    }
}
