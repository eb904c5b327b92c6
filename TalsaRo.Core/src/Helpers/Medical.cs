using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TalsaRo.Core.Entities;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Helpers
{
    /// <summary>
    /// Medical requirements of a set of policies: the sum under consideration (Suc) of every plan
    /// and rider is added up per member and medical type, and each plan of that member then names
    /// the general (non-medical general) and special reports needed at the total.
    /// </summary>
    public static class Medical
    {
        public static List<MedicalResultDto> calculate(List<PolicyDetail> policyDetails, DateTime calculationOn)
        {
            var results = new List<MedicalResultDto>();
            var plansOf = new Dictionary<MedicalResultDto, List<PolicyDetail>>();
            foreach (var pd in policyDetails)
            {
                foreach (var suc in pd.Plan.Suc(pd))
                {
                    var result = results.FirstOrDefault(x => x.MedicalType == suc.MedicalType && SameMember(x.Member, suc.Member));
                    if (result == null)
                    {
                        result = new MedicalResultDto { Member = suc.Member, MedicalType = suc.MedicalType, General = new List<MedicalReport>(), Special = new List<MedicalReport>() };
                        results.Add(result);
                        plansOf[result] = new List<PolicyDetail>();
                    }
                    result.Suc += suc.Suc;
                    if (!plansOf[result].Contains(pd)) plansOf[result].Add(pd);
                }
            }
            foreach (var result in results)
            {
                foreach (var pd in plansOf[result])
                {
                    Add(result.General, pd.Plan.NmgMedicalReport(pd, result.Suc), result.Member);
                    Add(result.Special, pd.Plan.NmsMedicalReport(pd, result.Suc), result.Member);
                }
            }
            return results;
        }

        static void Add(List<MedicalReport> to, IList<Tuple<Member, List<MedicalReport>>> reports, Member member)
        {
            foreach (var r in reports.Where(x => SameMember(x.Item1, member)).SelectMany(x => x.Item2))
                if (!to.Contains(r)) to.Add(r);
        }

        static bool SameMember(Member a, Member b)
        {
            return a == b || (a != null && b != null && a.Id.ToString() == b.Id.ToString());
        }

        public static string MedicalReportToString(MedicalReport report)
        {
            switch (report)
            {
                case MedicalReport.Mer: return "MER";
                case MedicalReport.MerForNonStandardAgeProof: return "MER (Non Standard Age Proof)";
                case MedicalReport.MerForNmgProfessional: return "MER (NMG Professional)";
                case MedicalReport.Sbt13: return "SBT-13";
                case MedicalReport.Hbsag: return "HBsAg";
                case MedicalReport.Hba1c:
                case MedicalReport.Hbalc: return "HbA1c";
                case MedicalReport.ChestXRay: return "Chest X-Ray";
                case MedicalReport.AntiHcv: return "Anti HCV";
                case MedicalReport.UsgAbdomen: return "USG Abdomen";
                case MedicalReport.Echo2D: return "2D Echo";
                case MedicalReport.Echo2DDoppler: return "2D Echo Doppler";
                case MedicalReport.PsaMaleLives: return "PSA (Male Lives)";
                case MedicalReport.JuvenileFmr: return "Juvenile FMR";
                case MedicalReport.VideoMer: return "Video MER";
                case MedicalReport.MinorHeightWeightInAcr: return "Minor Height & Weight in ACR";
                case MedicalReport.Fbs: case MedicalReport.Ecg: case MedicalReport.Rua: case MedicalReport.Ctmt:
                case MedicalReport.Hiv: case MedicalReport.Lft: return report.ToString().ToUpper();
                default: return Regex.Replace(report.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
            }
        }
    }
}
