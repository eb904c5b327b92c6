// Part of the portal stand-in: the insurer's old agent portal (HTML pages under /LICEPS/), with the
// login, the layout, form ids and field names that the app's old-portal login and AngleSharp scrapers
// use: FUP tracker (captcha, paging), new business, lapsed policies, birthday list, commission,
// policy status lookup with its security question, premium-paid certificate, forgot and change
// password, logout. Sessions are kept by the JSESSIONID cookie.
using System.Globalization;
using System.Net;

namespace TalsaRo.PortalStub;

public class OldPortal
{
    const string Util = "/LICEPS/portlets/util/";
    const string P = "body > div > div > div.bea-portal-book-primary > div > div > table > tbody > tr > ";
    const string Content = P + "td:nth-child(2) > div > table > tbody > tr > td > div > span > div > div > ";
    const string TableA = Content + "div > table > tbody > tr > td > div > table > tbody > tr > td > div > div > table";
    const string TableB = Content + "div > table > tbody > tr > td > div > table > tbody > tr > td > div > span > div > table";
    const string TableC = Content + "span:nth-child(4) > div > table > tbody > tr > td > div > table > tbody > tr > td > div > span > div > table";
    const string CertForm = Content + "span:nth-child({0}) > div > table > tbody > tr > td > div > table > tbody > tr > td > div > div > form";
    const string GeneralMenu = P + "td:nth-child(3) > div > table > tbody > tr:nth-child(1) > td > div > span > div > table > tbody > tr:nth-child({0}) > td > a";
    const string CliaMenu = P + "td:nth-child(3) > div > table > tbody > tr > td > div > span > div > table > tbody > tr:nth-child({0}) > td > a";
    const string LeftMenu = P + "td:nth-child(1) > div > table > tbody > tr:nth-child(2) > td > div > span > div > table > tbody > tr:nth-child({0}) > td > a";
    const int PageSize = 10;
    static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

    // A page of the portal (by its _pageLabel): what it lists, its portlet prefix, its input form,
    // its menu link (path, row) and where its result table (or second certificate form) sits.
    record Portlet(string Kind, string Prefix, string Input, string Menu, int Row, string Table);

    static readonly Dictionary<string, Portlet> General = new()
    {
        ["agt_pol_track"] = new("fup", "Agent_policy_tracker_portlet", "agentPolicyTrackerInput", GeneralMenu, 1, TableA),
        ["agt_laps_pol"] = new("lapsed", "Agent_laps_policy_portlet", null, GeneralMenu, 2, TableA),
        ["agt_new_bus"] = new("new", "Agent_new_business_portlet", "newBusinessInput", GeneralMenu, 3, TableA),
        ["agt_bday_list"] = new("birthday", "portlet_30_1", null, GeneralMenu, 5, TableA),
        ["agt_pol_lookup"] = new("status", "PolicyLookupportlet_51_1", "polInputForm", GeneralMenu, 7, null),
        ["agt_tax_cert"] = new("cert", "Agent_Tax_Certificate_1", "CallTaxCertiCtrl", GeneralMenu, 8, string.Format(CertForm, 1)),
        ["agt_comm_cal"] = new("commission", "Agent_comm_cal_portlet", "agentCommCalInput", LeftMenu, 1, TableB),
    };

    static readonly Dictionary<string, Portlet> Clia = new()
    {
        ["clia_agt_pol_track"] = new("fup", "cliaAgtPolTrackPortlet_1", "agentPolicyTrackerInput", null, 0, TableA),
        ["clia_search_own_policies_page"] = new("new", "cliaOwnPolPortlet_1", "newBusinessInput", null, 0, TableA),
        ["clia_cust_bday_list"] = new("birthday", "clia_cust_bday_list_portlet_1", null, LeftMenu, 5, TableC),
        ["clia_agt_lap_pol"] = new("lapsed", "inscliaAgtLapPol", null, CliaMenu, 3, TableA),
        ["cliaPolicyLookupPage"] = new("status", "cliaPolicyLookupPortlet_1", "polInputForm", CliaMenu, 5, null),
        ["cliaPremPaidCertPage"] = new("cert", "portlet_59_1", "CallTaxCertiCtrl", null, 0, string.Format(CertForm, 3)),
    };

    class Session { public Agent Agent; public List<string[]> Rows = new(); public string Cert; public int Year, Answer; }

    readonly PortalData _data;
    readonly Dictionary<string, Session> _sessions = new();
    readonly Random _random = new();

    public OldPortal(PortalData data) { _data = data; }

    public Reply Handle(Req r)
    {
        switch (r.Path)
        {
            case Util + "login/begin.do": return LoginPage(null);
            case Util + "login/submit.do": return Login(r);
            case Util + "logout.do": _sessions.Remove(r.Session ?? ""); return LoginPage(null);
            case Util + "forgotPassword/begin.do":
                return Page(null, b => Form(b, "forgotPassword", Util + "forgotPassword/submit.do", "{actionForm.userId}", "{actionForm.emailId}"));
            case Util + "forgotPassword/submit.do": return ForgotPassword(r);
        }
        if (!_sessions.TryGetValue(r.Session ?? "", out var s)) return LoginPage("Your session has expired. Please login again");
        switch (r.Path)
        {
            case "/LICEPS/captcha.png": return new Reply(200, "image/png", Png);
            case Util + "changePassword/begin.do":
                return Page(s, b => Form(b, "changePassword", Util + "changePassword/submit.do", "{actionForm.oldPassword}", "{actionForm.newPassword}", "{actionForm.confirmPassword}"));
            case Util + "changePassword/submit.do": return ChangePassword(r, s);
            case "/LICEPS/appmanager/PolicyLookup/PolicyLookupHome": return Page(s, b => Text(b, "Policy Lookup " + r.Query.GetValueOrDefault("policyNo")));
            case Util + "polView/getPolData.do": return r.Method == "POST" ? PolicyData(r, s) : Question(r, s);
        }
        var portlets = s.Agent.Clia ? Clia : General;
        var label = r.Query.GetValueOrDefault("_pageLabel") ?? "";
        if (r.Path != Home(s.Agent) || !portlets.TryGetValue(label, out var p)) return Page(s, b => Text(b, "Welcome " + s.Agent.Name));
        var action = $"{Home(s.Agent)}?_nfpb=true&amp;_pageLabel={label}";
        if (p.Kind == "status")
            return r.Method == "POST" ? Page(s, b => Text(b, "Policy " + r.Field("{actionForm.policyNo}")))
                : Page(s, b => Form(b, p.Prefix + p.Input, action, p.Prefix + "{actionForm.policyNo}"));
        if (p.Kind == "cert") return Certificate(r, s, p, action);
        if (r.Method == "GET" && p.Input != null) return Criteria(s, p, action, null);
        var page = 1;
        if (r.Method == "GET") s.Rows = Rows(p.Kind, s.Agent, DateTime.MinValue, DateTime.MaxValue);
        else if (r.Field("{actionForm.goToPage}") is string go) page = int.TryParse(go, out var n) ? n : 1;
        else if (p.Kind == "fup" && string.IsNullOrWhiteSpace(r.Field("{actionForm.captchaNo}"))) return Criteria(s, p, action, "Please enter the characters shown in the image");
        else s.Rows = Rows(p.Kind, s.Agent, PortalData.Date(r.Field("FromDate}")), PortalData.Date(r.Field("ToDate}")));
        var pages = Math.Max(1, (s.Rows.Count + PageSize - 1) / PageSize);
        return Page(s, b =>
        {
            var f = Form(b, p.Prefix + "pageSelectorForm", action, p.Prefix + "{actionForm.pageSelect}", p.Prefix + "{actionForm.goToPage}");
            f.At("table > tbody > tr > td:nth-child(2) > span:nth-child(8)").Inner = pages.ToString();
            b.At(p.Table).Inner = Table(new[] { Header(p.Kind) }.Concat(s.Rows.Skip((page - 1) * PageSize).Take(PageSize)));
        });
    }

    static string Home(Agent a) => a.Clia ? "/LICEPS/appmanager/CLIA/CLIAHome" : "/LICEPS/appmanager/Agent/AgentHome";

    List<string[]> Rows(string kind, Agent a, DateTime from, DateTime to)
    {
        return _data.Of(a).Where(p => kind switch
        {
            "fup" or "commission" => p.FupDate >= from && p.FupDate <= to,
            "new" => p.DocDate >= from && p.DocDate <= to,
            "lapsed" => p.Status == "Lapsed",
            _ => true
        }).Select((p, n) => (n + 1).ToString() is var sr ? kind switch
        {
            "birthday" => new[] { sr, p.Name, p.Dob, p.PolicyNo },
            "lapsed" => new[] { sr, p.PolicyNo + " " + p.Name, Money(p.Premium), p.Fup, p.Mode, p.Doc, p.Plan + "-" + p.Term, p.Status },
            "commission" => new[] { sr, p.PolicyNo + " " + p.Name, p.Doc, p.Plan + " " + p.Term, p.Mode, Money(p.Premium), Money(p.Premium * 0.05m), p.Fup },
            _ => new[] { sr, p.PolicyNo, p.Name, p.Doc, p.Plan + "-" + p.Term, p.Mode, Money(p.Premium), p.Fup }
        } : null).ToList();
    }

    static string[] Header(string kind) => kind switch
    {
        "birthday" => new[] { "Sr", "Name", "Date of Birth", "Policy No" },
        "lapsed" => new[] { "Sr", "Policy No / Name", "Premium", "FUP", "Mode", "DOC", "Plan-Term", "Status" },
        "commission" => new[] { "Sr", "Policy No / Name", "DOC", "Plan Term", "Mode", "Premium", "Commission", "Next Due" },
        _ => new[] { "Sr", "Policy No", "Name", "DOC", "Plan-Term", "Mode", "Premium", "FUP" }
    };

    Reply Criteria(Session s, Portlet p, string action, string error) => Page(s, b =>
    {
        var (from, to) = p.Kind == "fup" ? ("{actionForm.FUPFromDate}", "{actionForm.FUPToDate}") : ("{actionForm.fromDate}", "{actionForm.toDate}");
        var f = Form(b, p.Prefix + p.Input, action, p.Prefix + from, p.Prefix + to);
        if (p.Kind != "fup") return;
        f.At("table > tbody > tr:nth-child(2) > td > table > tbody > tr:nth-child(4) > td:nth-child(3) > img").Set("src=\"/LICEPS/captcha.png\" alt=\"captcha\"");
        var radio = p.Prefix + "wlw-radio_button_group_key:{actionForm.radioSelectOption}";
        f.Inner += $"<input type=\"radio\" name=\"{radio}\" value=\"F\"><input type=\"radio\" name=\"{radio}\" value=\"C\">"
            + Input(p.Prefix + "{actionForm.captchaNo}") + (error == null ? "" : $"<span class=\"errorMessage\">{error}</span>");
    });

    Reply Certificate(Req r, Session s, Portlet p, string action)
    {
        var year = p.Prefix + "wlw-select_key:{actionForm.fromYear}";
        if (r.Method == "GET") return Page(s, b => Form(b, p.Prefix + p.Input, action, p.Prefix + "{actionForm.policyNo}", year, year + "OldValue"));
        if (r.Field("{actionForm.policyNo}") is string no)
        {
            (s.Cert, s.Year) = (no.Trim(), int.TryParse(r.Field("{actionForm.fromYear}"), out var y) ? y : 0);
            return Page(s, b => b.At(p.Table).Set($"method=\"post\" action=\"{action}\"", "<input type=\"submit\" value=\"View Statement\">"));
        }
        var pol = _data.Of(s.Agent).FirstOrDefault(x => x.PolicyNo == s.Cert && x.DocDate < new DateTime(s.Year + 1, 4, 1));
        return Page(s, b =>
        {
            var d = b.At("body").Add(new Node("div", "id=\"premiumPaidStatement\""));
            if (pol == null) { d.Inner = "<p>No records found</p>"; return; }
            d.At("table:nth-child(8)").Inner = Table(new[]
            {
                new[] { "Name of Assured", pol.Name }, new[] { "Policy Number", pol.PolicyNo }, new[] { "Plan", pol.Plan + " - " + pol.PlanName },
                new[] { "Term", pol.Term.ToString() }, new[] { "Premium Paying Term", pol.Ppt.ToString() }, new[] { "Date of Commencement", pol.Doc },
                new[] { "Installment Premium", pol.Premium.ToString("0.00", CultureInfo.InvariantCulture) }, new[] { "Mode", pol.Mode }
            });
            if (pol.ModeMonths > 0)
                d.At("table:nth-child(11)").Inner = Table(new[] { new[] { "Financial Year", "Paid Upto" },
                    new[] { $"{s.Year}-{s.Year + 1}", pol.FupDate.AddMonths(-pol.ModeMonths).ToString("MM/yyyy") } });
        });
    }

    Reply Question(Req r, Session s)
    {
        int a = _random.Next(1, 20), b = _random.Next(1, 20);
        s.Answer = a + b;
        var no = WebUtility.UrlEncode(r.Query.GetValueOrDefault("polNo"));
        return Page(s, body =>
        {
            body.At("body > table > tbody > tr > td > form").Set($"method=\"post\" action=\"{Util}polView/getPolData.do?polNo={no}\"", Input("{actionForm.qreply}"));
            body.At("body > table > tbody > tr > td > form > span.inputFieldLabel").Inner = $"What is {a} plus {b}?";
        });
    }

    Reply PolicyData(Req r, Session s)
    {
        var p = _data.Of(s.Agent).FirstOrDefault(x => x.PolicyNo == r.Query.GetValueOrDefault("polNo"));
        if (r.Field("{actionForm.qreply}")?.Trim() != s.Answer.ToString() || p == null)
            return Page(s, b => Text(b, "The answer to the security question is incorrect"));
        return Page(null, b => b.At("body").Add(new Node("table")).Inner = Table(new[]
        {
            new[] { "Policy No", p.PolicyNo }, new[] { "Name", p.Name }, new[] { "Date of Birth", p.Dob }, new[] { "DOC", p.Doc },
            new[] { "Plan/Term", p.Plan + "/" + p.Term }, new[] { "PPT", p.Ppt.ToString() }, new[] { "Mode", p.Mode }, new[] { "Sum Assured", p.Sa.ToString() },
            new[] { "Premium", Money(p.Premium) }, new[] { "FUP", p.Fup }, new[] { "Status", p.Status }, new[] { "Branch", p.Branch }
        }));
    }

    Reply Login(Req r)
    {
        var a = _data.Agents.FirstOrDefault(x => string.Equals(x.UserId, r.Field("{actionForm.userId}")?.Trim(), StringComparison.OrdinalIgnoreCase)
                                                 && x.Password == r.Field("{actionForm.password}"));
        if (a == null) return LoginPage("Invalid User ID or Password");
        var sid = Guid.NewGuid().ToString("N").ToUpperInvariant();
        _sessions[sid] = new Session { Agent = a };
        return Reply.Redirect(Home(a), $"JSESSIONID={sid}; Path=/");
    }

    Reply ForgotPassword(Req r)
    {
        var a = _data.Agents.FirstOrDefault(x => string.Equals(x.UserId, r.Field("{actionForm.userId}")?.Trim(), StringComparison.OrdinalIgnoreCase)
                                                 && string.Equals(x.Email, r.Field("{actionForm.emailId}")?.Trim(), StringComparison.OrdinalIgnoreCase));
        if (a == null) return Page(null, b => Text(b, "The User ID and e-mail ID do not match our records"));
        a.Password = _data.ResetPassword;
        return Page(null, b => Text(b, "Your password has been reset successfully. The new password has been sent to your registered e-mail ID."));
    }

    Reply ChangePassword(Req r, Session s)
    {
        string old = r.Field("{actionForm.oldPassword}"), pwd = r.Field("{actionForm.newPassword}");
        var error = old != s.Agent.Password ? "The old password is incorrect"
            : string.IsNullOrEmpty(pwd) || pwd != r.Field("{actionForm.confirmPassword}") ? "The new passwords do not match" : null;
        if (error == null) s.Agent.Password = pwd;
        return Page(s, b => b.At("body").Add(new Node("p", error == null ? "" : "class=\"errorMessage\"")).Inner = error ?? "Your password has been changed successfully");
    }

    Reply LoginPage(string error) => Page(null, b =>
        Form(b, "loginForm", Util + "login/submit.do", "{actionForm.userId}", "{actionForm.password}").Inner +=
            error == null ? "" : $"<span class=\"errorMessage\">{error}</span>");

    // A page: the agent's menu (as the home page shows it) and the content that fill adds.
    Reply Page(Session s, Action<Node> fill)
    {
        var root = new Node("html");
        root.At("body");
        if (s != null)
            foreach (var (label, p) in s.Agent.Clia ? Clia : General)
                if (p.Menu != null)
                    root.At(string.Format(p.Menu, p.Row)).Set($"href=\"{Home(s.Agent)}?_nfpb=true&amp;_pageLabel={label}\"", label);
        fill(root);
        return Reply.Html(string.Concat(root.Kids));
    }

    static Node Form(Node root, string id, string action, params string[] fields) =>
        root.At("body").Add(new Node("form", $"id=\"{id}\" method=\"post\" action=\"{action}\"") { Inner = string.Concat(fields.Select(Input)) });

    static void Text(Node root, string text) => root.At("body").Add(new Node("p")).Inner = WebUtility.HtmlEncode(text);

    static string Input(string name) => $"<input type=\"text\" name=\"{name}\" value=\"\">";

    static string Table(IEnumerable<string[]> rows) =>
        "<tbody>" + string.Concat(rows.Select(r => "<tr>" + string.Concat(r.Select(c => $"<td>{WebUtility.HtmlEncode(c)}</td>")) + "</tr>")) + "</tbody>";

    static string Money(decimal d) => d.ToString("#,##0.00", CultureInfo.InvariantCulture);
}
