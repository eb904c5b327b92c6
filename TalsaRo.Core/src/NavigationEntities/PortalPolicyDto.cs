/*
 * Maps the PortalPolicy SQLite table with the string Id as primary key. A row holds holder name,
 * age and birth date, three address lines with Zip, plan data (Doc, PlanNo, Term, Ppt, Mode, Sa,
 * Premium, Fup), agency code and status, bonus, interim bonus, GA, LA and FAB amounts, and nominee
 * details. Most fields are nullable, but Term, Mode and DownloadStageCompleted are plain ints that
 * default to 0 in a new instance.
 */
using System;
using SQLite;

namespace TalsaRo.Core.NavigationEntities
{
    [Table("PortalPolicy")]
    public class PortalPolicyDto
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string PolicyNo { get; set; }

        public string Name { get; set; }

        public int? Age { get; set; }

        public DateTime? BirthDate { get; set; }

        public string Add1 { get; set; }

        public string Add2 { get; set; }

        public string Add3 { get; set; }

        public DateTime? Doc { get; set; }

        public string PlanNo { get; set; }

        public int Term { get; set; }

        public int? Ppt { get; set; }

        public int Mode { get; set; }

        public long? Sa { get; set; }

        public decimal? Premium { get; set; }

        public DateTime? Fup { get; set; }

        public string Zip { get; set; }

        public string AgencyCode { get; set; }

        public int? Status { get; set; }

        public decimal? Bonus { get; set; }

        public decimal? InterimBonus { get; set; }

        public decimal? Ga { get; set; }

        public decimal? La { get; set; }

        public decimal? Fab { get; set; }

        public string Nominee { get; set; }

        public int? NomineeAge { get; set; }

        public string NomineeRelationship { get; set; }

        public int DownloadStageCompleted { get; set; }

    }
}
