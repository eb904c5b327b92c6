using System;
using System.Text.RegularExpressions;

namespace TalsaRo.Core
{
    /// <summary>
    /// App-wide constants. Server addresses come from one place: set TALSARO_SERVER (host or
    /// host:port, read at start) and every server call goes there instead of the code's own hosts.
    /// </summary>
    public static class Constants
    {
        public const string DBNAME = "TalsaRoSystem.db";
        public const string DBDATANAME = "TalsaRoData.db";
        /// <summary>Version row of the bundled system database (Setting Id DataEntryType.Version).</summary>
        public const int SystemDatabaseVersion = 1;
        public const string DATEFORMAT = "dd/MM/yyyy";

        public const int TermRiderId = 1;
        public const int CiRiderId = 2;
        public const int CiPwbRiderId = 3;
        public const int FamilyBenefitRiderId = 4;
        public const int CdbRiderId = 5;
        public const int DabRiderId = 6;
        public const int PwbRiderId = 7;
        public const int AccidentRiderId = 8;
        public const int TermRiderNewId = 11;
        public const int CinRiderId = 12;

        public static readonly DateTime BONUS_LAST_VALUATION_DATE = new DateTime(2022, 3, 31);
        /// <summary>Days the demo runs from Setting.InstallationDate.</summary>
        public const int DemoExpiryPeriod = 15;
        /// <summary>Build date; an AMC due date before it is refused.</summary>
        public static readonly DateTime ExeDate = new DateTime(2022, 7, 1);
        /// <summary>Minutes a saved portal token stays usable.</summary>
        public const int PORTAL_TOKEN_VALIDITY = 30;

        public const string IMMEDIATE_ANNUITY_PLAN = "189";
        public const int Lakh = 100000;
        public const int OneLakh = 100000;
        public const int SumAssured50000 = 50000;
        public const int SumAssured200000 = 200000;
        public const int SumAssured5000Multiple = 5000;
        public const int MAX_LIMIT_UNDER_80C = 150000;
        public const int MAX_LIMIT_UNDER_HEALTHPLAN = 25000;
        public const int MAX_MATURITY_INSTALLMENT = 10;

        public const string DEFAULT_FILE_NAME = "default.png";
        public const string NONDEFAULT_FILE_NAME = "nondefault.png";
        public const string POLICY_IMAGE_FOLDER = "PolicyImages";
        public const string EXTERNAL_STORAGE_BIMITRA_FOLDER_NAME = "TalsaRo";
        public const string LETTER_HEAD_NAME_WHEN_UNREGISTERED = "Sample Insurance Advisors";
        public const string LETTER_HEAD_PHONE_WHEN_UNREGISTERED = "+91 00 0000 0000";

        /// <summary>The TALSARO_SERVER setting (host or host:port); null when unset.</summary>
        public static readonly string Server = Environment.GetEnvironmentVariable("TALSARO_SERVER");

        /// <summary>Registration server host (the port is added by the caller).</summary>
        public static string FIXED_IP => string.IsNullOrEmpty(Server) ? "registration.example" : Server.Split(':')[0];

        /// <summary>
        /// The url itself, or, with TALSARO_SERVER set, the same path on http://TALSARO_SERVER.
        /// </summary>
        public static string ServerUrl(string url)
        {
            return string.IsNullOrEmpty(Server) ? url : Regex.Replace(url, @"^\w+://[^/]+", "http://" + Server);
        }
    }
}
