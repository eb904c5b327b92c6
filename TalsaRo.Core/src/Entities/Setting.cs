using System;
using System.IO;
using Newtonsoft.Json;

namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// Registration state and app preferences, kept as JSON in the app's data folder. The first
    /// run records InstallationDate and starts in Demo.
    /// </summary>
    public static class Setting
    {
        class Values
        {
            public string RegName, Address, Mobile, Branch, EmailId, RegistrationKey, SystemId;
            public DateTime NextAmcDue, InstallationDate;
            public ApplicationStatus Status;
            public bool PremiumCalculatorShowYield, PremiumCalculatorShowCommission;
        }

        static readonly string _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), "Setting.json");
        static readonly Values _v;

        static Setting()
        {
            if (File.Exists(_path))
                _v = JsonConvert.DeserializeObject<Values>(File.ReadAllText(_path));
            if (_v == null)
            {
                _v = new Values { InstallationDate = DateTime.Today, Status = ApplicationStatus.Demo };
                Save();
            }
        }

        public static string RegName { get => _v.RegName; set => _v.RegName = value; }
        public static string Address { get => _v.Address; set => _v.Address = value; }
        public static string Mobile { get => _v.Mobile; set => _v.Mobile = value; }
        public static string Branch { get => _v.Branch; set => _v.Branch = value; }
        public static string EmailId { get => _v.EmailId; set => _v.EmailId = value; }
        public static string RegistrationKey { get => _v.RegistrationKey; set => _v.RegistrationKey = value; }
        public static string SystemId { get => _v.SystemId; set => _v.SystemId = value; }
        public static DateTime NextAmcDue { get => _v.NextAmcDue; set => _v.NextAmcDue = value; }
        public static DateTime InstallationDate => _v.InstallationDate;
        public static ApplicationStatus Status { get => _v.Status; set => _v.Status = value; }
        public static bool PremiumCalculatorShowYield { get => _v.PremiumCalculatorShowYield; set => _v.PremiumCalculatorShowYield = value; }
        public static bool PremiumCalculatorShowCommission { get => _v.PremiumCalculatorShowCommission; set => _v.PremiumCalculatorShowCommission = value; }

        public static void Save()
        {
            File.WriteAllText(_path, JsonConvert.SerializeObject(_v, Formatting.Indented));
        }
    }
}
