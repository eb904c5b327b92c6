// Stand-in data for the portal stand-in: agents and their policies, read from portal-data.json.
using System.Globalization;

namespace TalsaRo.PortalStub;

public class PortalData
{
    public string ResetPassword { get; set; }
    public List<Agent> Agents { get; set; } = new();
    public List<Pol> Policies { get; set; } = new();

    public IEnumerable<Pol> Of(Agent a) => Policies.Where(p => p.AgencyCode == a.AgencyCode);
    public static DateTime Date(string s) => DateTime.TryParseExact(s?.Trim(), new[] { "dd/MM/yyyy", "d/M/yyyy", "dd-MM-yyyy" },
        CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : DateTime.MinValue;
}

public class Agent
{
    public string AgencyCode { get; set; }
    public string Name { get; set; }
    public string Type { get; set; }            // General or Clia (old portal layout)
    public string UserId { get; set; }          // old portal
    public string Password { get; set; }
    public string Email { get; set; }
    public string NewPortalUserId { get; set; } // new portal
    public string NewPortalPassword { get; set; }
    public string Otp { get; set; }
    public string Mobile { get; set; }
    public string MPin { get; set; }            // set through the new portal's MPIN requests
    public string MPinKey { get; set; }
    public bool Clia => string.Equals(Type, "Clia", StringComparison.OrdinalIgnoreCase);
}

public class Pol
{
    public string PolicyNo { get; set; }
    public string AgencyCode { get; set; }
    public string Name { get; set; }
    public string Dob { get; set; }
    public string Doc { get; set; }
    public string Plan { get; set; }
    public string PlanName { get; set; }
    public int Term { get; set; }
    public int Ppt { get; set; }
    public string Mode { get; set; }            // Yly, Hly, Qly, Mly, SSS, Sgl
    public long Sa { get; set; }
    public decimal Premium { get; set; }
    public string Fup { get; set; }
    public string Status { get; set; }
    public string Add1 { get; set; }
    public string Add2 { get; set; }
    public string Add3 { get; set; }
    public string Pin { get; set; }
    public string Branch { get; set; }
    public string Nominee { get; set; }
    public int NomineeAge { get; set; }
    public string NomineeRelation { get; set; }
    public int Bonus { get; set; }
    public string Mobile { get; set; }
    public string Email { get; set; }

    public DateTime DocDate => PortalData.Date(Doc);
    public DateTime FupDate => PortalData.Date(Fup);
    public int ModeMonths => Mode?.ToUpperInvariant() switch { "YLY" => 12, "HLY" => 6, "QLY" => 3, "SGL" => 0, _ => 1 };
    public int Age => DocDate.Year - PortalData.Date(Dob).Year;
    public string Maturity => DocDate.AddYears(Term).ToString("dd/MM/yyyy");
}
