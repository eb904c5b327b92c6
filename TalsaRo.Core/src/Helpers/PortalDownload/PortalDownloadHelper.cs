using System;
using System.Collections.Generic;
using System.Globalization;
using TalsaRo.Core.Entities;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Helpers.PortalDownload
{
    /// <summary>
    /// Shared by the portal downloads: the agent type from the portal's address, portal text to
    /// mode, status, dates and amounts, tracker rows to records, and records into the register.
    /// </summary>
    public static class PortalDownloadHelper
    {
        /// <summary>
        /// The old portal's pages for CLIA and merchant agents sit under /CLIA/ and /MERCHANT/.
        /// </summary>
        public static AgencyType GetAgentType(string url)
        {
            if (url.Contains("/CLIA/"))
                return AgencyType.Clia;
            if (url.Contains("/MERCHANT/"))
                return AgencyType.Merchant;
            return AgencyType.General;
        }

        /// <summary>
        /// Unknown text gives Mode.None.
        /// </summary>
        public static Mode String2Mode(string value)
        {
            switch ((value ?? string.Empty).Trim().ToUpperInvariant())
            {
                case "Y": case "YLY": case "YEARLY": return Mode.Yly;
                case "H": case "HLY": case "HALF YEARLY": case "HALF-YEARLY": return Mode.Hly;
                case "Q": case "QLY": case "QUARTERLY": return Mode.Qly;
                case "M": case "MLY": case "MONTHLY": return Mode.Mly;
                case "E": case "ECS": case "NACH": return Mode.MlyECS;
                case "S": case "SSS": return Mode.SSS;
                case "P": case "SGL": case "SINGLE": return Mode.Single;
                default: return Mode.None;
            }
        }

        /// <summary>
        /// Reads the status by its name or its one-letter code; unknown text gives Unknown.
        /// </summary>
        public static PolicyStatus String2Status(string value)
        {
            var s = (value ?? string.Empty).Trim().ToUpperInvariant();
            if (s == "I" || s.StartsWith("IN")) return PolicyStatus.Inforce;
            if (s == "L" || s.StartsWith("LAPS")) return PolicyStatus.Lapsed;
            if (s == "F" || s.StartsWith("FULLY")) return PolicyStatus.FullyPaidup;
            if (s == "R" || s.StartsWith("PAID")) return PolicyStatus.Paidup;
            if (s == "M" || s.StartsWith("MATUR")) return PolicyStatus.Matured;
            if (s == "S" || s.StartsWith("SURR")) return PolicyStatus.Surrendered;
            if (s == "C" || s.StartsWith("CLAIM")) return PolicyStatus.Claimed;
            if (s == "E" || s.StartsWith("EXT")) return PolicyStatus.ExtendedClaimConcession;
            return PolicyStatus.Unknown;
        }

        public static DateTime ToDate(string value)
        {
            return !string.IsNullOrWhiteSpace(value) && Helper.DateParse(value.Trim(), out DateTime date) ? date : DateTime.MinValue;
        }

        /// <summary>
        /// Amounts may carry thousands separators ("1,234.50").
        /// </summary>
        public static decimal ToDecimal(string value)
        {
            return decimal.TryParse((value ?? string.Empty).Replace(",", string.Empty).Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal d) ? d : 0;
        }

        public static int ToInt(string value)
        {
            return (int)ToDecimal(value);
        }

        /// <summary>
        /// Rows of the policy tracker (and of the new business list), one tab-joined string each:
        /// Sr, Policy No, Name, DOC, Plan-Term, Mode, Premium, FUP. Shorter rows are skipped.
        /// </summary>
        public static IList<PortalDataImportPolicyRecord> FupString2PolicyRecord(IList<string> rows)
        {
            var result = new List<PortalDataImportPolicyRecord>();
            foreach (var row in rows)
            {
                var cells = row.Split('\t');
                if (cells.Length < 8 || string.IsNullOrWhiteSpace(cells[1]))
                    continue;
                var planTerm = cells[4].Split(new[] { '-', '/', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                result.Add(new PortalDataImportPolicyRecord
                {
                    PolicyNo = cells[1].Trim(),
                    HolderName = cells[2].Trim(),
                    PrintName = cells[2].Trim(),
                    Doc = ToDate(cells[3]),
                    PlanNo = planTerm.Length > 0 ? planTerm[0] : string.Empty,
                    Term = planTerm.Length > 1 ? ToInt(planTerm[1]) : 0,
                    Mode = String2Mode(cells[5]),
                    Premium = ToDecimal(cells[6]),
                    Fup = ToDate(cells[7]),
                    Selected = true
                });
            }
            return result;
        }

        /// <summary>
        /// Copies into the register's policy what the download brought: empty text, zero numbers,
        /// MinValue dates and Mode.None leave the stored value; the status is taken only from a record
        /// that brought its text (StatusShortDesc). A matured, surrendered or claimed policy is taken
        /// out of use.
        /// </summary>
        public static void UpdateMiniPolicy(MiniPolicy mp, PortalDataImportPolicyRecord p)
        {
            if (!string.IsNullOrEmpty(p.HolderName)) mp.Name = p.HolderName;
            if (!string.IsNullOrEmpty(p.PrintName)) mp.PrintName = p.PrintName;
            if (p.Dob > DateTime.MinValue) mp.Dob = p.Dob;
            if (p.Age > 0) mp.Age = p.Age;
            if (p.Doc > DateTime.MinValue) mp.Doc = p.Doc;
            if (!string.IsNullOrEmpty(p.PlanNo)) mp.PlanNo = p.PlanNo;
            if (p.Term > 0) mp.Term = p.Term;
            if (p.Ppt > 0) mp.Ppt = p.Ppt;
            if (p.Mode != Mode.None) mp.Mode = p.Mode;
            if (p.Sa > 0) mp.Sa = p.Sa;
            if (p.Premium > 0) mp.Premium = p.Premium;
            if (p.Fup > DateTime.MinValue) mp.Fup = p.Fup;
            if (!string.IsNullOrEmpty(p.Agency)) mp.Agency = p.Agency;
            if (!string.IsNullOrEmpty(p.Branch)) mp.Branch = p.Branch;
            if (!string.IsNullOrEmpty(p.Add1)) mp.Add1 = p.Add1;
            if (!string.IsNullOrEmpty(p.Add2)) mp.Add2 = p.Add2;
            if (!string.IsNullOrEmpty(p.Add3)) mp.Add3 = p.Add3;
            if (!string.IsNullOrEmpty(p.Zip)) mp.Zip = p.Zip;
            if (!string.IsNullOrEmpty(p.StatusShortDesc) && p.Status != PolicyStatus.Unknown)
            {
                mp.PolicyStatus = p.Status;
                if (p.Status == PolicyStatus.Matured || p.Status == PolicyStatus.Surrendered || p.Status == PolicyStatus.Claimed)
                    mp.InUse = false;
            }
        }

        /// <summary>
        /// One line per field that the download brought and that differs from the register, for
        /// example "FUP: 28/03/2024 -> 28/03/2025". Empty when nothing changed.
        /// </summary>
        public static List<string> ChangeInPolicy(MiniPolicy mp, PortalDataImportPolicyRecord p)
        {
            var changes = new List<string>();
            void Check(string name, bool brought, object was, object now)
            {
                if (brought && !Equals(was, now)) changes.Add($"{name}: {was} -> {now}");
            }
            string D(DateTime d) => d.ToString(Constants.DATEFORMAT);
            Check("Name", !string.IsNullOrEmpty(p.HolderName), mp.Name, p.HolderName);
            Check("DOC", p.Doc > DateTime.MinValue, D(mp.Doc), D(p.Doc));
            Check("Plan", !string.IsNullOrEmpty(p.PlanNo), mp.PlanNo, p.PlanNo);
            Check("Term", p.Term > 0, mp.Term, p.Term);
            Check("PPT", p.Ppt > 0, mp.Ppt, p.Ppt);
            Check("Mode", p.Mode != Mode.None, mp.Mode, p.Mode);
            Check("SA", p.Sa > 0, mp.Sa, p.Sa);
            Check("Premium", p.Premium > 0, mp.Premium, p.Premium);
            Check("FUP", p.Fup > DateTime.MinValue, D(mp.Fup), D(p.Fup));
            Check("Status", !string.IsNullOrEmpty(p.StatusShortDesc) && p.Status != PolicyStatus.Unknown, mp.PolicyStatus, p.Status);
            return changes;
        }

        /// <summary>
        /// The portal's record as kept in the portal policy store, keyed by the policy number.
        /// </summary>
        public static PortalPolicy PortalDataImportPolicyRecord2PolicyPortal(PortalDataImportPolicyRecord p)
        {
            if (p == null || string.IsNullOrEmpty(p.PolicyNo))
                return null;
            DateTime? Date(DateTime d) => d > DateTime.MinValue ? d : null;
            return new PortalPolicy(p.PolicyNo)
            {
                PolicyNo = p.PolicyNo,
                Name = p.HolderName,
                Age = p.Age,
                BirthDate = Date(p.Dob),
                Add1 = p.Add1,
                Add2 = p.Add2,
                Add3 = p.Add3,
                Doc = Date(p.Doc),
                PlanNo = p.PlanNo,
                Term = p.Term,
                Ppt = p.Ppt,
                Mode = p.Mode,
                Sa = p.Sa,
                Premium = p.Premium,
                Fup = Date(p.Fup),
                Zip = p.Zip,
                AgencyCode = p.Agency,
                Status = (int)p.Status,
                Bonus = p.Bonus,
                InterimBonus = p.InterimBonus,
                Ga = p.Ga,
                La = p.La,
                Fab = p.Fab,
                Nominee = p.Nominee,
                NomineeAge = p.NomineeAge,
                NomineeRelationship = p.NomineeRelationship
            };
        }
    }
}
