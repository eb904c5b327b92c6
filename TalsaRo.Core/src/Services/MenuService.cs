/*
 * Supplies the app's menu tree from two fixed in-memory lists: a full list, and a reduced list
 * used once a non-activated install's demo period has run out. Each Menu points at its parent
 * through ParentId, with 0 marking a top-level entry. A caller walks the tree by calling
 * ChildMenus(0) and then ChildMenus with a chosen entry's Id. ChildMenus reads the shared Setting
 * status and installation date on every call, so the list it picks can change between calls
 * without the service being rebuilt. AllMenus, DemoExpiredMenus and GetById read the lists
 * directly and ignore activation.
 */
using TalsaRo.Core.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Services
{
    public class MenuService : IMenuService
    {
        /// <summary>
        /// Full menu set. Child entries use the literal parent numbers 9, 2, 14 and 5, which equal
        /// the CALCULATORS, COMBINATION, TOOLS and DATA_IMPORT constants, so changing a constant
        /// alone detaches its children. Premium Certificate and Promotional SMS both have SortOrder
        /// 90; OrderBy is a stable sort, so they keep their list order and Premium Certificate
        /// comes first. Prospective Client (1120) and Agency (1130) sort after Tools (150), which
        /// places them last among top-level entries. Sort orders only matter among siblings,
        /// because ChildMenus filters by ParentId before it orders.
        /// </summary>
        IList<Menu> _allMenus = new List<Menu>()
        {
            new Menu(){Id=PRESENTATION, Title="Presentation", LargeImage="presentation", SmallImage="BestSuitablePlanSmall.png", ParentId=0, SortOrder=10},
            new Menu(){Id=COMBINATION, Title="Combinations", LargeImage="combination", SmallImage="VerInfoSmall.png", ParentId=0, SortOrder=20},
            new Menu(){Id=PREMIUM_DUE, Title="Premium Due", LargeImage="premium_due", SmallImage="premium_due.png", ParentId=0, SortOrder=30},

            new Menu(){Id=POLICY_REGISTER, Title="Policy Register", LargeImage="policy_register", SmallImage="policy_register.png", ParentId=0, SortOrder=40},

            new Menu(){Id=DATA_IMPORT, Title="Data Import", LargeImage="portal_data_import", SmallImage="portal_data_import.png", ParentId=0, SortOrder=50},

            new Menu(){Id=ALL_POLICY_STATUS, Title="Policy Status", LargeImage="policy_status", SmallImage="policy_status.png", ParentId=0, SortOrder=70},
            new Menu(){Id=1940, Title="Birthday", LargeImage="wishing_list", SmallImage="wishing_list.png", ParentId=0, SortOrder=80},
			new Menu(){Id=1501, Title="Premium Certificate", LargeImage="premium_statement", SmallImage="premium_statement.png", ParentId=0, SortOrder=90},
			new Menu(){Id=PROMOTIONAL_SMS, Title="Promotional SMS", LargeImage="promotional", SmallImage="VerInfoSmall.png", ParentId=0, SortOrder=90},

            new Menu(){Id=CALCULATORS, Title="Calculator", LargeImage="calculator", SmallImage="CalculatorSmall.png", ParentId=0, SortOrder=100},
            new Menu(){Id=READY_RECKONER, Title="Ready Reckoner", LargeImage="reckoner", SmallImage="ReadyReckonerSmall.png", ParentId=0, SortOrder=110},
            new Menu(){Id=PROSPECTIVE_CLIENT, Title="Prospective Client", LargeImage="employee", SmallImage="aboutus.png", ParentId=0, SortOrder=1120},
            new Menu(){Id=PLAN_SUMMARY, Title="Plan Summary", LargeImage="glance", SmallImage="glance", ParentId=0, SortOrder=130},
            new Menu(){Id=UPGRADE, Title="Upgrade", LargeImage="upgrade", SmallImage="upgrade.png", ParentId=0, SortOrder=140},
            new Menu(){Id=TOOLS, Title="Tools", LargeImage="tools", SmallImage="tools", ParentId=0, SortOrder=150},

            //Agency
            new Menu(){Id=AGENCY, Title="Agency", LargeImage="agency", SmallImage="employee.png", ParentId=0, SortOrder=1130},

            //Calculators
            new Menu(){Id=100, Title="Premium-Maturity", LargeImage="maturity", SmallImage="PremiumSmall.png", ParentId=9, SortOrder=1000},
            new Menu(){Id=200, Title="Surrender-Loan", LargeImage="loan", SmallImage="SurrenderSmall.png", ParentId=9, SortOrder=2000},
            new Menu(){Id=300, Title="Late Fee-Revival", LargeImage="latefee", SmallImage="LateFeeSmall.png", ParentId=9, SortOrder=3000},
            new Menu(){Id=400, Title="Back Dating", LargeImage="backdate", SmallImage="BackDatingSmall.png", ParentId=9, SortOrder=4000},
            new Menu(){Id=500, Title="Medical Requirement", LargeImage="medical", SmallImage="MedicalSmall.png", ParentId=9, SortOrder=5000},
            new Menu(){Id=600, Title="Maturity Installment", LargeImage="installment", SmallImage="MaturitySmall.png", ParentId=9, SortOrder=6000},
            new Menu(){Id=800, Title="Yield", LargeImage="yield", SmallImage="YieldSmall.png", ParentId=9, SortOrder=8000},
            new Menu(){Id=900, Title="Vested Bonus", LargeImage="bonus", SmallImage="VestedBonusSmall.png", ParentId=9, SortOrder=9000},
            new Menu(){Id=910, Title="BMI", LargeImage="bmi", SmallImage="bmi.png", ParentId=9, SortOrder=9100},

            //Combination
            new Menu(){Id=1100, Title="Dream Retirement", LargeImage="dream_retire", SmallImage="BestSuitablePlanSmall.png", ParentId=2, SortOrder=11000},
            new Menu(){Id=1110, Title="Happy Retirement", LargeImage="happy_retire", SmallImage="BestSuitablePlanSmall.png", ParentId=2, SortOrder=11100},
            new Menu(){Id=1120, Title="Child Care", LargeImage="child_care", SmallImage="child_care.png", ParentId=2, SortOrder=11200},
            new Menu(){Id=1140, Title="4 Times Return", LargeImage="four_times", SmallImage="four_times.png", ParentId=2, SortOrder=11400},
            new Menu(){Id=1150, Title="6 Times Return", LargeImage="six_times", SmallImage="six_times.png", ParentId=2, SortOrder=11500},
            new Menu(){Id=1160, Title="Regular Income(30 Yrs)", LargeImage="invest13", SmallImage="invest13.png", ParentId=2, SortOrder=11600},

            //Tools
            new Menu(){Id=1400, Title="Backup", LargeImage="backup", SmallImage="backup", ParentId=14, SortOrder=10},
            new Menu(){Id=1410, Title="Restore", LargeImage="restore", SmallImage="restore", ParentId=14, SortOrder=20},
            new Menu(){Id=1420, Title="Registration", LargeImage="register", SmallImage="RegisterSmall.png", ParentId=14, SortOrder=30},
            new Menu(){Id=1460, Title="Ask L.I.C", LargeImage="asklic", SmallImage="asklic.png", ParentId=14, SortOrder=70},
            new Menu(){Id=1470, Title="Tutorial", LargeImage="tutorial", SmallImage="tutorial.png", ParentId=14, SortOrder=80},
            new Menu(){Id=1600, Title="Ver Info", LargeImage="version", SmallImage="VerInfoSmall.png", ParentId=14, SortOrder=90},
            new Menu(){Id=1670, Title="Settings", LargeImage="settings", SmallImage="settings.png", ParentId=14, SortOrder=100},
			new Menu(){Id=1610, Title="Call Us", LargeImage="call", SmallImage="CallUsSmall.png", ParentId=14, SortOrder=110},
			new Menu(){Id=1620, Title="Write Us", LargeImage="email", SmallImage="MailUsSmall.png", ParentId=14, SortOrder=120},
            new Menu(){Id=1630, Title="About Us", LargeImage="aboutus", SmallImage="aboutus.png", ParentId=14, SortOrder=130},

            //Portal
            new Menu(){Id=541, Title="New Policy (New Portal)", LargeImage="newpolicydownload", SmallImage="newpolicydownload.png", ParentId=5, SortOrder=10},
            new Menu(){Id=551, Title="FUP (New Portal)", LargeImage="newpolicydownload", SmallImage="newpolicydownload.png", ParentId=5, SortOrder=20},
            new Menu(){Id=531, Title="Import From TalsaRo", LargeImage="datamanagement", SmallImage="datamanagement.png", ParentId=5, SortOrder=40},

        };

        /// <summary>
        /// Reduced set for an expired demo. The calculators move to the top level with ParentId 0
        /// and are joined by Ready Reckoner, Plan Summary, Upgrade and Tools. Sort orders 10
        /// through 11150 put Ready Reckoner first, and Plan Summary, Upgrade and Tools after BMI at
        /// 9100. Under Tools, Backup and Restore are left out. The remaining Tools entries keep the
        /// Ids and sort orders they have in the full list.
        /// </summary>
        IList<Menu> _demoExpiredMenus = new List<Menu>()
        {

            //Calculators
            new Menu(){Id=10, Title="Ready Reckoner", LargeImage="reckoner", SmallImage="ReadyReckonerSmall.png", ParentId=0, SortOrder=10},
            new Menu(){Id=100, Title="Premium-Maturity", LargeImage="maturity", SmallImage="PremiumSmall.png", ParentId=0, SortOrder=1000},
            new Menu(){Id=200, Title="Surrender-Loan", LargeImage="loan", SmallImage="SurrenderSmall.png", ParentId=0, SortOrder=2000},
            new Menu(){Id=300, Title="Late Fee-Revival", LargeImage="latefee", SmallImage="LateFeeSmall.png", ParentId=0, SortOrder=3000},
            new Menu(){Id=400, Title="Back Dating", LargeImage="backdate", SmallImage="BackDatingSmall.png", ParentId=0, SortOrder=4000},
            new Menu(){Id=500, Title="Medical Requirement", LargeImage="medical", SmallImage="MedicalSmall.png", ParentId=0, SortOrder=5000},
            new Menu(){Id=600, Title="Maturity Installment", LargeImage="installment", SmallImage="MaturitySmall.png", ParentId=0, SortOrder=6000},
            new Menu(){Id=800, Title="Yield", LargeImage="yield", SmallImage="YieldSmall.png", ParentId=0, SortOrder=8000},
            new Menu(){Id=900, Title="Vested Bonus", LargeImage="bonus", SmallImage="VestedBonusSmall.png", ParentId=0, SortOrder=9000},
            new Menu(){Id=910, Title="BMI Calculator", LargeImage="bmi", SmallImage="bmi.png", ParentId=0, SortOrder=9100},

            new Menu(){Id=12, Title="Plan Summary", LargeImage="glance", SmallImage="glance", ParentId=0, SortOrder=11130},
            new Menu(){Id=13, Title="Upgrade", LargeImage="upgrade", SmallImage="upgrade.png", ParentId=0, SortOrder=11140},
            new Menu(){Id=14, Title="Tools", LargeImage="tools", SmallImage="tools", ParentId=0, SortOrder=11150},

            //Tools
            new Menu(){Id=1420, Title="Registration", LargeImage="register", SmallImage="RegisterSmall.png", ParentId=14, SortOrder=30},
            new Menu(){Id=1460, Title="Ask L.I.C", LargeImage="asklic", SmallImage="asklic.png", ParentId=14, SortOrder=70},

            new Menu(){Id=1470, Title="Tutorial", LargeImage="tutorial", SmallImage="tutorial.png", ParentId=14, SortOrder=80},
            new Menu(){Id=1600, Title="Ver Info", LargeImage="version", SmallImage="VerInfoSmall.png", ParentId=14, SortOrder=90},
            new Menu(){Id=1670, Title="Settings", LargeImage="settings", SmallImage="settings.png", ParentId=14, SortOrder=100},
			new Menu(){Id=1610, Title="Call Us", LargeImage="call", SmallImage="CallUsSmall.png", ParentId=14, SortOrder=110},
			new Menu(){Id=1620, Title="Write Us", LargeImage="email", SmallImage="MailUsSmall.png", ParentId=14, SortOrder=120},
            new Menu(){Id=1630, Title="About Us", LargeImage="aboutus", SmallImage="aboutus.png", ParentId=14, SortOrder=130},

        };

        /// <summary>
        /// Most top-level entries in _allMenus take their Ids from these constants, while Birthday
        /// and Premium Certificate use the literals 1940 and 1501. The expired list repeats the
        /// numbers 10, 12, 13 and 14 as literals.
        /// </summary>
        public const int PRESENTATION = 1;
        public const int COMBINATION = 2;
        public const int PREMIUM_DUE = 3;
        public const int POLICY_REGISTER = 4;
        public const int DATA_IMPORT = 5;
        public const int REPORTS = 6;
        public const int ALL_POLICY_STATUS = 7;
        public const int PROMOTIONAL_SMS = 8;
        public const int CALCULATORS = 9;
        public const int READY_RECKONER = 10;
        public const int PROSPECTIVE_CLIENT = 11;
        public const int PLAN_SUMMARY = 12;
        public const int UPGRADE = 13;
        public const int TOOLS = 14;
        public const int ONLINE_TOOLS = 15;
        public const int AGENCY = 16;

        /// <summary>
        /// Returns the children of parentId, sorted by SortOrder, from whichever list the
        /// activation state selects; passing 0 yields the top-level menu. The returned list is new,
        /// but its Menu objects are the stored ones, so editing an item changes what later calls
        /// return.
        /// </summary>
        public IList<Menu> ChildMenus(int parentId)
        {
            IList<Menu> childMenus = new List<Menu>();
            // Activated installs get the full set regardless of the date.
            if (Setting.Status == ActivationStatus.Activated)
            {
                childMenus = _allMenus.Where(m => m.ParentId == parentId).OrderBy(x => x.SortOrder).ToList();
            }
            else
            {
                // A non-activated install keeps the full set while its installation date plus
                // DemoExpiryPeriod days is still after today. With a period of 30 days, an install
                // made 29 days ago gives a sum of tomorrow and passes. On day 30 the sum equals
                // today, the strict comparison fails and the expired list applies.
                if (Setting.InstallationDate.AddDays(Constants.DemoExpiryPeriod) > DateTime.Today)
                {
                    childMenus = _allMenus.Where(m => m.ParentId == parentId).OrderBy(x => x.SortOrder).ToList();
                }
                else
                {
                    // Once the demo has expired, a parentId absent from the reduced list, such as
                    // COMBINATION (2), yields no children.
                    childMenus = _demoExpiredMenus.Where(m => m.ParentId == parentId).OrderBy(x => x.SortOrder).ToList();
                }
            }

            // Both branches already produce a list, so an unknown parentId returns an empty list
            // rather than null.
            if (childMenus.Count() > 0)
                return childMenus;
            return new List<Menu>();
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so a caller adding or removing items changes
        /// what ChildMenus and GetById see afterwards.
        /// </summary>
        public IList<Menu> AllMenus()
        {
            return _allMenus;
        }

        /// <summary>
        /// Like AllMenus, this hands out the stored expired list itself.
        /// </summary>
        public IList<Menu> DemoExpiredMenus()
        {
            return _demoExpiredMenus;
        }

        /// <summary>
        /// Searches only the full list, whatever the activation state, and returns the first match
        /// or null for an unknown Id. For Id 910 it returns the full-list entry titled BMI, not BMI
        /// Calculator.
        /// </summary>
        public Menu GetById(int id)
        {
            return _allMenus.Where(m => m.Id == id).FirstOrDefault();
        }
    }
}
