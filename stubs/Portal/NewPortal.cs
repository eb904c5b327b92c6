// Part of the portal stand-in: the insurer's new agent portal (JSON under /api/agent/): login with
// password and one-time code, MPIN set-up and MPIN login, the agent's policy list (by first unpaid
// premium date), policy details (own and other agents' policies) and the premium-paid certificate
// as a PDF made here. Errors come as {timestamp, status, error, message, path} with a 4xx status.
using System.Globalization;
using System.Text;

namespace TalsaRo.PortalStub;

public class NewPortal
{
    const int PageSize = 10;
    const string FileUrl = "/api/agent/premium-certificate/";
    readonly PortalData _data;
    readonly Dictionary<string, Agent> _tokens = new(), _pending = new(), _files = new();
    readonly Dictionary<string, string> _otpRefs = new(), _fileNos = new();

    public NewPortal(PortalData data) { _data = data; }

    record LoginIn(string UserId, string Password);
    record OtpIn(string IdamId, string Otp, string OtpReference);
    record MPinIn(string Mpin, string Otp, string OtpReference, string MobileNumber, string UserKey);
    record PolicyIn(string PolicyNo, string PolicyNumber, string AgencyCode, string FromDate, string ToDate, int PageNo, string FinancialYear);

    public Reply Handle(Req r)
    {
        Agent a;
        switch (r.Path)
        {
            case "/api/agent/login":
                var l = r.Read<LoginIn>();
                a = _data.Agents.FirstOrDefault(x => string.Equals(x.NewPortalUserId, l.UserId, StringComparison.OrdinalIgnoreCase) && x.NewPortalPassword == l.Password);
                if (a == null) return Error(r, 401, "Invalid User ID or Password");
                return Reply.Json(200, new { status = 200, idamId = "IDAM" + a.AgencyCode, otpReference = NewOtp(a), name = a.Name, validationStatus = "OTP_SENT", message = "OTP sent to the registered mobile number" });
            case "/api/agent/otp/resend":
                a = Idam(r.Read<OtpIn>().IdamId);
                return a == null ? Error(r, 400, "Invalid IDAM id") : Reply.Json(200, new { status = "200", idamId = "IDAM" + a.AgencyCode, otpReference = NewOtp(a) });
            case "/api/agent/otp":
                var o = r.Read<OtpIn>();
                a = Idam(o.IdamId);
                if (a == null || !CheckOtp(a, o.OtpReference, o.Otp)) return Error(r, 401, "Invalid OTP");
                return Reply.Json(200, new { status = "200", accesstoken = NewToken(a), name = a.Name, idamId = o.IdamId, roles = new[] { "AGENT" } });
            case "/api/agent/mpin/login":
                var m = r.Read<MPinIn>();
                a = _data.Agents.FirstOrDefault(x => x.MPinKey != null && x.Mobile == m.MobileNumber && x.MPinKey == m.UserKey && x.MPin == m.Mpin);
                if (a == null) return Error(r, 401, "Invalid MPIN");
                var t = NewToken(a);
                return Reply.Json(200, new { status = "200", token = t, accessToken = t, name = a.Name, roles = new[] { "AGENT" } });
        }
        if (r.Token == null || !_tokens.TryGetValue(r.Token, out a)) return Error(r, 401, "Invalid or expired token");
        switch (r.Path)
        {
            case "/api/agent/mpin/request":
                return Reply.Json(200, new { count = 1, userId = a.NewPortalUserId, otpReference = NewOtp(a), deviceIdExist = "N", appIdExist = "N", result = "OTP sent" });
            case "/api/agent/mpin":
                var m = r.Read<MPinIn>();
                if (!CheckOtp(a, m.OtpReference, m.Otp)) return Error(r, 401, "Invalid OTP");
                if (m.Mpin == null || m.Mpin.Length < 4 || !m.Mpin.All(char.IsDigit)) return Error(r, 400, "MPIN must have 4 to 6 digits");
                (a.MPin, a.MPinKey) = (m.Mpin, Guid.NewGuid().ToString("N"));
                return Reply.Json(200, new { status = "200", count = 1, mobileNumber = a.Mobile, userKey = a.MPinKey, remmberme = true, result = "MPIN set" });
            case "/api/agent/policies":
                var q = r.Read<PolicyIn>();
                if (q.AgencyCode != a.AgencyCode) return Error(r, 403, "Agency code does not belong to the user");
                DateTime from = PortalData.Date(q.FromDate), to = PortalData.Date(q.ToDate);
                var list = _data.Of(a).Where(p => p.FupDate >= from && p.FupDate <= to).ToList();
                return Reply.Json(200, new
                {
                    status = "200", count = list.Count,
                    policySearch = list.Skip((Math.Max(q.PageNo, 1) - 1) * PageSize).Take(PageSize).Select(p => new
                    {
                        policyNumber = int.Parse(p.PolicyNo), planName = p.PlanName, fullName = p.Name, doc = p.Doc, sumAssured = p.Sa.ToString(),
                        policyTerm = p.Term.ToString(), paymentMode = p.Mode, agencyCode = p.AgencyCode, premiumAmount = Amount(p.Premium),
                        planNumber = int.Parse(p.Plan), policyStatus = p.Status, firstUnpaid = p.Fup
                    })
                });
            case "/api/agent/policy":
                var own = Find(r, a);
                return own == null ? Error(r, 404, "Policy not found for the agent") : Reply.Json(200, Info(own));
            case "/api/agent/other-policy":
                var no = r.Read<PolicyIn>().PolicyNo;
                var p2 = _data.Policies.FirstOrDefault(x => x.PolicyNo == no);
                return p2 == null ? Error(r, 404, "Policy not found") : Reply.Json(200, new
                {
                    status = "200", count = 1,
                    policysearch = new
                    {
                        nameOfAssured = p2.Name, address = $"{p2.Add1}, {p2.Add2}, {p2.Add3} {p2.Pin}", dob = p2.Dob, planName = p2.Plan + " " + p2.PlanName,
                        policyNo = p2.PolicyNo, installmentPremium = Amount(p2.Premium), sumAssured = p2.Sa.ToString(), policyStatus = p2.Status,
                        commencementDate = p2.Doc, premiumMode = p2.Mode, maturityDate = p2.Maturity, premiumPayingTerm = p2.Ppt.ToString(),
                        branchDetails = p2.Branch, agentDetails = p2.AgencyCode, fupDate = p2.Fup, mobileNo = p2.Mobile, emailId = p2.Email
                    }
                });
            case "/api/agent/premium-certificate" when r.Method == "GET":
                var c = _data.Of(a).FirstOrDefault(x => x.PolicyNo == r.Query.GetValueOrDefault("policyNo"));
                return c == null ? Error(r, 404, "Policy not found for the agent") : Reply.Json(200, new
                {
                    status = "200", count = 1, agencyCode = a.AgencyCode,
                    policies = new[] { new { policyNumber = c.PolicyNo, planName = c.PlanName, plan = c.Plan, mode = c.Mode, premium = Amount(c.Premium), commenceDate = c.DocDate.ToString("yyyy-MM-dd"), nameOfAssured = c.Name, agencyCode = c.AgencyCode } }
                });
            case "/api/agent/premium-certificate":
                var cq = r.Read<PolicyIn>();
                if (Find(r, a, cq.PolicyNumber) == null) return Error(r, 404, "Policy not found for the agent");
                var key = Guid.NewGuid().ToString("N");
                (_files[key], _fileNos[key]) = (a, cq.PolicyNumber + "|" + cq.FinancialYear);
                return Reply.Json(200, new { status = "200", count = 1, fileKey = key });
        }
        if (r.Path.StartsWith(FileUrl) && _files.TryGetValue(r.Path[FileUrl.Length..], out var owner) && owner == a)
        {
            var parts = _fileNos[r.Path[FileUrl.Length..]].Split('|');
            var p = _data.Of(a).First(x => x.PolicyNo == parts[0]);
            return new Reply(200, "application/pdf", Pdf("Premium Paid Certificate", $"Financial Year: {parts[1]}", $"Policy No: {p.PolicyNo}",
                $"Name: {p.Name}", $"Plan/Term: {p.Plan}/{p.Term}", $"Mode: {p.Mode}", $"Premium: {Amount(p.Premium)}"));
        }
        return Error(r, 404, "Not Found");
    }

    Pol Find(Req r, Agent a, string no = null)
    {
        no ??= r.Read<PolicyIn>().PolicyNo;
        return _data.Of(a).FirstOrDefault(x => x.PolicyNo == no);
    }

    Agent Idam(string idam) => _data.Agents.FirstOrDefault(x => "IDAM" + x.AgencyCode == idam);

    string NewOtp(Agent a)
    {
        var reference = Guid.NewGuid().ToString("N")[..12];
        _otpRefs[a.AgencyCode] = reference;
        return reference;
    }

    bool CheckOtp(Agent a, string reference, string otp) =>
        _otpRefs.TryGetValue(a.AgencyCode, out var expected) && expected == reference && otp == a.Otp && _otpRefs.Remove(a.AgencyCode);

    string NewToken(Agent a)
    {
        var token = Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=');
        _tokens[token] = a;
        return token;
    }

    static object Info(Pol p) => new
    {
        status = "200", count = 1,
        policy = new
        {
            policyNumber = p.PolicyNo, plan = p.Plan, planName = p.PlanName, mode = p.Mode, premium = Amount(p.Premium), commenceDate = p.Doc,
            nameOfAssured = p.Name, agencyCode = p.AgencyCode, policyTerm = p.Term.ToString(), premiumPayingTerm = p.Ppt, firstUnpaidPremiumDate = p.Fup,
            sumAssured = p.Sa.ToString(), policyStatus = p.Status, statusShortDesc = p.Status, servicingBranch = p.Branch, dateOfMaturity = p.Maturity,
            bonusInfo = new { totalRevBonus = p.Bonus }
        },
        person = new { fullName = p.Name, birthDate = p.Dob, age = p.Age.ToString(), profileMobileNo = p.Mobile, profileEmail = p.Email },
        address = new { address1 = p.Add1, address2 = p.Add2, address3 = p.Add3, pin = int.TryParse(p.Pin, out var pin) ? pin : (int?)null },
        nominees = p.Nominee == null ? Array.Empty<object>() : new object[] { new { nomineeName = p.Nominee, nomineeAge = p.NomineeAge, nomineeRelation = p.NomineeRelation, nomineeShare = 100 } }
    };

    static Reply Error(Req r, int status, string message) => Reply.Json(status, new
    {
        timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), status,
        error = status == 401 ? "Unauthorized" : status == 403 ? "Forbidden" : status == 404 ? "Not Found" : "Bad Request", message, path = r.Path
    });

    static string Amount(decimal d) => d.ToString("0.00", CultureInfo.InvariantCulture);

    // A one-page PDF with the given lines in Helvetica.
    static byte[] Pdf(params string[] lines)
    {
        var text = "BT /F1 12 Tf 50 790 Td 16 TL " + string.Concat(lines.Select(l => "(" + l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj T* ")) + "ET";
        var objects = new[]
        {
            "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>", $"<< /Length {text.Length} >>\nstream\n{text}\nendstream"
        };
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Length; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        var xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        foreach (var o in offsets) pdf.Append($"{o:D10} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }
}
