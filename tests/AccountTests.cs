/*
 * Drives the site's account pages over HTTP: each form is first fetched with a client, then posted
 * back with field values keyed by the page's ASP.NET control names, and the redirect Location or a
 * later page is checked. Register and LogIn are the shared steps. Registering also signs the
 * client in, and the change-password test relies on that. Each test registers its own user name,
 * so no test depends on an account another test made.
 */
using Xunit;

namespace Dordenor.Tests;

/// <summary>
/// Tests in the same xUnit collection run one at a time, not in parallel; these share the sites
/// fixture with the panel request and response tests.
/// </summary>
[Collection("site")]
public class AccountTests(Sites sites)
{
    /// <summary>
    /// Prefixes of the naming-container ids that the posted field names must match exactly; if the
    /// control hierarchy on the pages changes, the fields no longer line up with the form.
    /// </summary>
    const string Wizard = "ctl00$MainContent$RegisterUser$";
    const string LoginUser = "ctl00$MainContent$LoginUser$";
    const string ChangeUser = "ctl00$MainContent$ChangeUserPassword$ChangePasswordContainerID$";

    HttpResponseMessage Register(HttpClient client, string user, string returnUrl = "%2FAbout.aspx")
    {
        var path = "Account/Register.aspx?ReturnUrl=" + returnUrl;
        return sites.Aplus.Post(client, path, sites.Aplus.Get(path, client), new()
        {
            [Wizard + "ctl02$UserName"] = user,
            [Wizard + "ctl02$Password"] = "Passw0rd!",
            [Wizard + "ctl02$ConfirmPassword"] = "Passw0rd!",
            [Wizard + "ctl02$Email"] = user + "@example.com",
            [Wizard + "CustomNavigationTemplateContainerID0$StepNextButtonButton"] = "Create User",
        });
    }

    HttpResponseMessage LogIn(string user, string password)
    {
        var client = Site.NewClient();
        const string path = "Account/Login.aspx?ReturnUrl=%2FAbout.aspx";
        return sites.Aplus.Post(client, path, sites.Aplus.Get(path, client), new()
        {
            [LoginUser + "UserName"] = user,
            [LoginUser + "Password"] = password,
            [LoginUser + "LoginButton"] = "Log In",
        });
    }

    [Fact]
    public void Home_and_About_show_the_header()
    {
        foreach (var page in new[] { sites.Aplus.Get(""), sites.Aplus.Get("About.aspx") })
        {
            Assert.Contains("<a id=\"ctl00_HeadHomeLink\" href=\"./\">Home</a>", page);
            Assert.Contains("<a id=\"ctl00_HeadAboutLink\" href=\"About.aspx\">About</a>", page);
            Assert.Contains(">Log In</a>", page);
        }
    }

    [Fact]
    public void Register_creates_and_signs_in_the_member()
    {
        var client = Site.NewClient();

        Assert.Equal("/About.aspx", Register(client, "ann").Headers.Location?.OriginalString);
        // The same client then sees the welcome text, which shows that registering also signed it
        // in.
        Assert.Contains("Welcome <span>ann</span>!", sites.Aplus.Get("About.aspx", client));
        // An absolute return URL to another host is not followed: the redirect falls back to the
        // site root.
        Assert.Equal("/", Register(Site.NewClient(), "amy", "http%3A%2F%2Fexample.com%2F").Headers.Location?.OriginalString);
    }

    [Fact]
    public void Log_in_takes_the_right_password_only()
    {
        Register(Site.NewClient(), "bob");

        Assert.Equal("/About.aspx", LogIn("bob", "Passw0rd!").Headers.Location?.OriginalString);
        // A wrong password leaves the client on the login page, with no redirect at all.
        Assert.Null(LogIn("bob", "wrong").Headers.Location);
        // The register link keeps the return URL, written back with lowercase escapes.
        Assert.Contains("href=\"Register.aspx?ReturnUrl=%2fAbout.aspx\"", sites.Aplus.Get("Account/Login.aspx?ReturnUrl=%2FAbout.aspx"));
    }

    [Fact]
    public void Change_password_needs_a_member_and_takes_the_new_password()
    {
        const string path = "Account/ChangePassword.aspx";
        var client = Site.NewClient();
        // With no member signed in, even an empty post with no fields is redirected to the login
        // page.
        Assert.Contains("Account/Login.aspx", sites.Aplus.Post(client, path, "", []).Headers.Location?.OriginalString);
        Register(client, "cid");

        var page = sites.Aplus.Post(client, path, sites.Aplus.Get(path, client), new()
        {
            [ChangeUser + "CurrentPassword"] = "Passw0rd!",
            [ChangeUser + "NewPassword"] = "Newpass1!",
            [ChangeUser + "ConfirmNewPassword"] = "Newpass1!",
            [ChangeUser + "ChangePasswordPushButton"] = "Change Password",
        }).Content.ReadAsStringAsync().Result;

        Assert.Contains("href=\"ChangePasswordSuccess.aspx\"", page);
        Assert.Contains("Your password has been changed successfully.", sites.Aplus.Get("Account/ChangePasswordSuccess.aspx", client));
        Assert.Equal("/About.aspx", LogIn("cid", "Newpass1!").Headers.Location?.OriginalString);
    }
}
