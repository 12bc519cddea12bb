/*
 * Checks where the panel's answer goes for each site: A+ writes it into the CPLCK row for session
 * 123456, SX.e hands it to the app server, and the other site only shows it. Tests that read the
 * row clear it first, so a value left by an earlier test can't pass the check.
 */
using Xunit;

namespace Dordenor.Tests;

[Collection("site")]
public class PanelResponseTests(Sites sites)
{
    const string Answer = "PanelResponse.aspx?sessionid=1234561%2001&result=0&message=Approved&note=it's";

    static object StoredAnswer() => Site.Aplus("SELECT C6RURL FROM APLUS1F01.CPLCK WHERE C6SSID = '123456'");

    static void ClearAnswer() => Site.Aplus("REPLACE INTO APLUS1F01.CPLCK VALUES ('123456', '', '')");

    [Fact]
    public void Aplus_answer_is_written_to_the_session_row()
    {
        ClearAnswer();

        var page = sites.Aplus.Get(Answer);

        // The stored answer starts with '&' and keeps the query escaped, with the apostrophe as
        // %27.
        Assert.Equal("&sessionid=1234561%2001&result=0&message=Approved&note=it%27s", StoredAnswer());
        Assert.Contains("DordeNor Processing Successful.", page);
        Assert.Contains("return to Infor Distribution A+ to review results.", page);
    }

    [Fact]
    public void Post_back_does_not_send_the_answer_again()
    {
        var client = Site.NewClient();
        var page = sites.Aplus.Get(Answer, client);
        // The first GET has already stored the answer; clearing it now shows whether the post back
        // writes it again.
        ClearAnswer();

        sites.Aplus.Post(client, Answer, page, []);

        Assert.Equal("", StoredAnswer());
    }

    [Fact]
    public void Sxe_answer_is_handed_to_the_app_server()
    {
        var page = sites.Sxe.Get("PanelResponse.aspx?sessionid=1234561%2001&result=0&token=abcdefgh12345678");

        Assert.Contains("SubmitSXe: SXe appObject disposed.", sites.Sxe.Log);
        Assert.Contains("Response is &sessionid=1234561%2001&result=0&token=************5678.", sites.Sxe.Log);
        // The token is masked down to its last four characters, and its leading characters appear
        // nowhere in the log.
        Assert.DoesNotContain("abcdefgh", sites.Sxe.Log);
        Assert.Contains("return to Infor Distribution SX.e to review results.", page);
    }

    [Fact]
    public void Other_erp_only_shows_the_answer()
    {
        ClearAnswer();

        var page = sites.Facts.Get("PanelResponse.aspx?sessionid=1234561%2001&result=0");

        Assert.Equal("", StoredAnswer());
        Assert.Contains("return to Facts to review results.", page);
    }

    [Fact]
    public void Canceled_and_failed_answers_are_shown()
    {
        Assert.Contains("DordeNor Processing Canceled.", sites.Facts.Get("PanelResponse.aspx?sessionid=1234561%2001&result=1&message=Canceled"));

        var page = sites.Facts.Get("PanelResponse.aspx?sessionid=1234561%2001&result=9&message=Declined%20%22R%26D%22");

        Assert.Contains("DordeNor Processing Error.", page);
        // The message is HTML-encoded into the label, quotes and ampersand included.
        Assert.Contains("<span id=\"LabelMessage1\">Declined &quot;R&amp;D&quot;</span>", page);
        Assert.Contains("return to Facts to reprocess.", page);
    }
}
