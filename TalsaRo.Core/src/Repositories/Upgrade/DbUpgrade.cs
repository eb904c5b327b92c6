/*
 * Migrates the local data database step by step from the version held in settings. Upgrade reads
 * that version and calls UpgradeToLatest repeatedly; each call runs the single step matching the
 * current version and returns the next version, which the loop feeds back in. Every step applies
 * its schema change and then saves its own version string, so a later run starts from the last
 * saved step. Steps must run in order because later ones alter tables that earlier ones create,
 * such as Agency and MiniPolicy.
 */
using System;
using System.Globalization;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Infrastructure.Database;
using MvvmCross;
using SQLite;

namespace TalsaRo.Core.Repositories.Upgrade
{
    /// <summary>
    /// Brings the local data database up to TalsaRoConst.DB_VER one schema step at a time,
    /// recording each reached version in the settings store.
    /// </summary>
    public class DbUpgrade
    {
        private SQLiteConnection _db;
        private SQLiteConnection _dbSystem;
        /// <summary>
        /// Field initializers run before the constructor body, so factory is resolved by the time
        /// the constructor opens connections. These services therefore have to be registered before
        /// DbUpgrade is constructed.
        /// </summary>
        private ISettingRepository _settingRepository = Mvx.Resolve<ISettingRepository>();
        private IMvxSqliteConnectionFactory factory = Mvx.Resolve<IMvxSqliteConnectionFactory>();
        private IMiniPolicyRepository _miniPolicyRepository = Mvx.Resolve<IMiniPolicyRepository>();

        public DbUpgrade()
        {
            _db = factory.GetConnection(Constants.DBDATANAME, true);
            _dbSystem = factory.GetConnection(Constants.DBNAME, true);
            
        }

        public bool Upgrade()
        {
            decimal verno;
            // This reads back the version string that each step stores through Save under the same
            // key.
            string _version = _settingRepository.FindById(DataEntryType.Version);
            if (string.IsNullOrWhiteSpace(_version))//First run
            {
                verno = 1.00m;
            }
            else
            {
                // Parsing uses the invariant culture, so a stored "1.10" reads as 1.10 whatever
                // the device's decimal separator. Text that fails to parse is handled like a first
                // run and starts at 1.00.
                if (!decimal.TryParse(_version, NumberStyles.Number, CultureInfo.InvariantCulture, out verno))
                { verno = 1.00m; }
            }
            // The counter caps the loop at 50 calls. UpgradeToLatest returns its input unchanged
            // for a version with no step, so a stored 1.15 below a higher DB_VER would otherwise
            // loop forever; with the cap it makes 50 no-op calls and stops.
            var counter = 0;
            while (verno < TalsaRoConst.DB_VER)
            {
                
                verno = UpgradeToLatest(verno);
                counter++;
                if(counter == 50) { break; }
            }
            // This is reached both when the loop completes and when the cap stops it. Failures
            // arrive as exceptions, never as false.
            return true;
        }

        private decimal UpgradeToLatest(decimal ver)
        {
            // Each branch matches one exact version. Decimal equality ignores trailing zeros, so a
            // parsed 1.00 matches 1.0m and 1.1 matches 1.10m. A step failure is rethrown as a
            // plain Exception whose message is the original message with a prefix, and only that
            // text is carried forward.
            try
            {
                if (ver == 1.0m)
                {
                    UpgradeToVer101();
                    return 1.01m;
                }
                if (ver == 1.01m)
                {
                    UpgradeToVer102();
                    return 1.02m;
                }
                if (ver == 1.02m)
                {
                    UpgradeToVer103();
                    return 1.03m;
                }
                if (ver == 1.03m)
                {
                    UpgradeToVer104();
                    return 1.04m;
                }
                if (ver == 1.04m)
                {
                    UpgradeToVer105();
                    return 1.05m;
                }
                if (ver == 1.05m)
                {
                    UpgradeToVer106();
                    return 1.06m;
                }
                if (ver == 1.06m)
                {
                    UpgradeToVer107();
                    return 1.07m;
                }
                if (ver == 1.07m)
                {
                    UpgradeToVer108();
                    return 1.08m;
                }
                if (ver == 1.08m)
                {
                    UpgradeToVer109();
                    return 1.09m;
                }
                if (ver == 1.09m)
                {
                    UpgradeToVer110();
                    return 1.10m;
                }
                if (ver == 1.10m)
                {
                    UpgradeToVer111();
                    return 1.11m;
                }
                if (ver == 1.11m)
                {
                    UpgradeToVer112();
                    return 1.12m;
                }
                if (ver == 1.12m)
                {
                    UpgradeToVer113();
                    return 1.13m;
                }
                if (ver == 1.13m)
                {
                    UpgradeToVer114();
                    return 1.14m;
                }
                if (ver == 1.14m)
                {
                    UpgradeToVer115();
                    return 1.15m;
                }
                
            }
            catch (Exception ex)
            {
                throw new Exception("Db upgrade Error. " + ex.Message);
            }
            // Reached only when no branch matched. Returning the input unchanged tells the loop
            // that no step was applied.
            return ver;

        }

        private void UpgradeToVer115()
        {
            // BEGIN and COMMIT issued as SQL group the four ALTERs so they are committed together.
            _db.Execute("BEGIN TRANSACTION");
            // SQLite accepts a NOT NULL column in ADD COLUMN only with a non-null default, so
            // existing agencies get UseMPin = 0.
            _db.Execute("Alter Table Agency Add Column UseMPin boolean not null default 0");
            _db.Execute("Alter Table Agency Add Column MPin VARCHAR(4) null");
            _db.Execute("Alter Table Agency Add Column MPinKey Text null");
            _db.Execute("Alter Table Agency Add Column MobileNo Varchar(20) null");
            _db.Execute("COMMIT");
            // Saved after COMMIT, so the settings store reports 1.15 only once the new columns
            // exist.
            _settingRepository.Save(DataEntryType.Version, "1.15");
        }


        private void UpgradeToVer114()
        {
            _db.Execute("BEGIN TRANSACTION");
            // PortalPolicy is keyed on the pair (AgencyCode, PolicyNo), so one policy number can
            // appear once per agency. Mode and DownloadStageCompleted are NOT NULL with no
            // default, so every insert must supply both.
            _db.Execute("Create Table PortalPolicy(Id Char(36) not null, PolicyNo Char(15) NOT NULL, Name Char(100) NULL, Age int null, BirthDate DateTime Null, Add1 Char(35) null, Add2 Char(35) null, Add3 Char(35) null, DOC Datetime null, PlanNo Char(5) null, Term int null default 0, PPT int null, Mode int not null, SA int null, Premium money null, FUP DateTime null, Zip Char(10) null, AgencyCode Char(15) null, Status int null, Bonus money null, InterimBonus money null, GA money null, LA money null, FAB money null, Nominee Char(50) null, NomineeAge int null, NomineeRelationship varchar(1) null, DownloadStageCompleted int not null, Primary Key (AgencyCode, PolicyNo)) ");
            // These columns track download progress per agency. All are nullable, so existing
            // agencies read null until the columns are written.
            _db.Execute("Alter Table Agency Add SuccessfulDownloadFrom DateTime Null");
            _db.Execute("Alter Table Agency Add SuccessfulDownloadTo DateTime null");
            _db.Execute("Alter Table Agency Add SuccessfulDownloadDate DateTime null");
            _db.Execute("Alter Table Agency Add PagesDownloaded int null");
            _db.Execute("Alter Table Agency Add TotalPolicies int null");
            _db.Execute("Alter Table MiniPolicy Add Add1 Char(35) null");
            _db.Execute("Alter Table MiniPolicy Add Add2 Char(35) null");
            _db.Execute("Alter Table MiniPolicy Add Add3 Char(35) null");
            _db.Execute("Alter Table MiniPolicy Add Zip  Zip(10) null");
            _db.Execute("COMMIT");

            // Fills the SearchContent column added at 1.05 only after COMMIT, here rather than at
            // 1.05 because the repository reads and writes Add1-Add3 and Zip, which exist from now.
            _miniPolicyRepository.UpdateSearchContent();
            _settingRepository.Save(DataEntryType.Version, "1.14");
        }

        private void UpgradeToVer113()
        {
            _db.Execute("BEGIN TRANSACTION");
            // Sets InUse to 1 on every existing Agency row, whatever value it held before.
            _db.Execute("Update Agency Set InUse = 1");
            _db.Execute("COMMIT");
            _settingRepository.Save(DataEntryType.Version, "1.13");
        }

        private void UpgradeToVer112()
        {
            _db.Execute("BEGIN TRANSACTION");
            _db.Execute("Alter Table Agency Add NewPortalUserName Varchar(255) null;");
            // This must follow the ALTER: the new column starts null and is then filled from
            // UserName on each existing row, so agencies keep their current value under the new
            // name.
            _db.Execute("Update Agency Set NewPortalUserName = UserName");
            _db.Execute("COMMIT");
            _settingRepository.Save(DataEntryType.Version, "1.12");
        }

        private void UpgradeToVer101()
        {
            // No BEGIN is issued here or at step 1.02, so each ALTER commits on its own in
            // SQLite's autocommit mode.
            _db.Execute("alter table QuotationMember Add Sa integer null");
            _db.Execute("alter table CombinationPlanMember Add Sa integer null");
            _settingRepository.Save(DataEntryType.Version, "1.01");
        }

        private void UpgradeToVer102()
        {
            _db.Execute("alter table QuotationDetail Add SurvivalBenefitOption integer null");
            _settingRepository.Save(DataEntryType.Version, "1.02");
        }

        private void UpgradeToVer103()
        {
            _db.Execute("BEGIN TRANSACTION");
            _db.Execute("alter Table QuotationDetaIl Add FundType integer null");
            // Nav and AnnualReturn are NOT NULL, which SQLite allows in ADD COLUMN only because a
            // default is given. Existing rows get 0.
            _db.Execute("alter Table QuotationDetail Add Nav Money NOT Null DEFAULT 0");
            _db.Execute("Alter table QuotationDetail Add AnnualReturn Money NOT NULL DEFAULT 0");
            // QuotationTopupWithdrawal rows point at a QuotationDetail only through the
            // QuotationDetailId value, since no foreign key is declared on it.
            _db.Execute("Create Table QuotationTopupWithdrawal (" +
                "Id                   char(36)         NOT NULL Primary Key, " +
                "QuotationDetailId    char(36)         NOT NULL," +
                "Date                 DateTime         NOT NULL," +
                "CashIn               money            not null Default 0," +
                "CashOut              Money            Not Null Default 0" +
            ")");
            _db.Execute("COMMIT");
            _settingRepository.Save(DataEntryType.Version, "1.03");
        }

        private void UpgradeToVer104()
        {
            _db.Execute("BEGIN TRANSACTION");
            // Incomplete, IsService and ModifiedOn are NOT NULL without defaults, so every insert
            // into MiniPolicy must set them.
            _db.Execute("Create Table MiniPolicy (" +
                " Id Char(36) NOT NULL Primary Key, " +
                "PolicyNo Char(15) NOT NULL, " +
                "Name varchar(50) NULL, " +
                "FamilyName varchar(50) NULL, " +
                "PrintName varchar(50) NULL, " +
                "Dob DateTime NULL, " +
                "Age int NULL, " +
                "Doc DateTime NULL, " +
                "PlanNo varchar(3) NULL, " +
                "Term int NULL, " +
                "Ppt int NULL, " +
                "Mode int NULL, " +
                "Sa int NULL, " +
                "Premium Money NULL, " +
                "Fup DateTime Null, " +
                "PolicyStatus int NULL, " +
                "LoanAmount int NULL, " +
                "PaidupAmount int NULL, " +
                "VestedBonus int NULL, " +
                "SurrenderAmount int NULL," +
                "Agency varchar(15) NULL, " +
                "Branch varchar(10) Null, " +
                "Incomplete boolean NOT NULL, " +
                "IsService boolean NOT NULL, " +
                "ModifiedOn DateTime NOT NULL" +
            ") ");
            // The unique index lets each PolicyNo appear at most once in MiniPolicy. Inserting a
            // duplicate number fails.
            _db.Execute("CREATE UNIQUE INDEX AK1PolicyNo ON MiniPolicy(PolicyNo)");
            _db.Execute("COMMIT");
            _settingRepository.Save(DataEntryType.Version, "1.04");
        }

        private void UpgradeToVer105()
        {
            _db.Execute("BEGIN TRANSACTION");
            // Agency is created at this step, so every later step that alters or updates Agency
            // depends on this one having run first.
            _db.Execute("Create Table Agency (" +
                " Id Char(36) NOT NULL Primary Key," +
                " Name varchar(50) NOT NULL," +
                "AgencyCode varchar(15) NOT NULL," +
                " UserName varchar(15) NULL," +
                " Password varchar(50) NULL," +
                " LicenseRenewalDate DateTime NULL," +
                " AgencyType int NOT NULL," +
                " InUse boolean NOT NULL DEFAULT 1," +
                " ModifiedOn DateTime NOT NULL" +
            ")");
            // Agency names must be unique. A second agency with the same Name fails to insert.
            _db.Execute("CREATE UNIQUE INDEX AK1Name ON Agency(Name)");
            // Existing MiniPolicy rows take InUse = 1 from the default, which the NOT NULL
            // constraint requires.
            _db.Execute("Alter Table MiniPolicy Add InUse boolean NOT NULL DEFAULT 1");
            _db.Execute("Alter Table MiniPolicy Add SearchContent TEXT NULL");
            _db.Execute("COMMIT");
            _settingRepository.Save(DataEntryType.Version, "1.05");
        }

        private void UpgradeToVer106()
        {
            _db.Execute("BEGIN TRANSACTION");
            // Sa is added as money NOT NULL with a default of 0, so existing Combination rows read
            // 0 until they are updated.
            _db.Execute("Alter Table Combination Add Sa money NOT NULL DEFAULT 0");
            _db.Execute("COMMIT");
            _settingRepository.Save(DataEntryType.Version, "1.06");
        }

        private void UpgradeToVer107()
        {
            _db.Execute("BEGIN TRANSACTION");
            // Existing QuotationDetail rows get a BonusRateAfterPpt of 0 through the required
            // default.
            _db.Execute("Alter Table QuotationDetail Add BonusRateAfterPpt money NOT NULL DEFAULT 0");
            _db.Execute("COMMIT");
            _settingRepository.Save(DataEntryType.Version, "1.07");
        }

        private void UpgradeToVer108()
        {
            _db.Execute("BEGIN TRANSACTION");
            // CancerCoverOption is nullable, so existing rows hold null rather than a default
            // value.
            _db.Execute("Alter Table QuotationDetail Add CancerCoverOption INT NULL");
            _db.Execute("COMMIT");
            _settingRepository.Save(DataEntryType.Version, "1.08");
        }

        private void UpgradeToVer109()
        {
            _db.Execute("BEGIN TRANSACTION");
            // The NOT NULL column needs its default, and existing rows get 0 for
            // PayPremiumForYears.
            _db.Execute("Alter Table QuotationDetail Add PayPremiumForYears int not null default 0;");
            _db.Execute("COMMIT");
            _settingRepository.Save(DataEntryType.Version, "1.09");
        }

        private void UpgradeToVer110()
        {
            _db.Execute("BEGIN TRANSACTION");
            // All three Agency columns are nullable, so existing agencies read null for each until
            // they are written.
            _db.Execute("Alter Table Agency Add AlternatePassword Varchar(50) null;");
            _db.Execute("Alter Table Agency Add Email Varchar(255) null;");
            _db.Execute("Alter Table Agency Add CurrentPassword Varchar(50) null;");
            _db.Execute("COMMIT");
            _settingRepository.Save(DataEntryType.Version, "1.10");
        }

        private void UpgradeToVer111()
        {
            _db.Execute("BEGIN TRANSACTION");
            _db.Execute("Alter Table Agency Add Dob DateTime null;");
            _db.Execute("Alter Table Agency Add PortalTokenDate DateTime null;");
            // A VARCHAR with no length still gets TEXT affinity in SQLite, and SQLite ignores
            // declared lengths in any case, so the token's size is not capped.
            _db.Execute("Alter Table Agency Add PortalToken Varchar null;");
            _db.Execute("Alter Table Agency Add NewPortalPassword Varchar(50) null;");
            _db.Execute("COMMIT");
            _settingRepository.Save(DataEntryType.Version, "1.11");
        }
    }
}
