/*
 * Serves a fixed, in-memory catalogue of promotional SMS offers, built by UpdateList when the
 * repository is constructed, so no storage is read. Lookup by id and the filtered, paged FindAll
 * both run LINQ over that one list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure.RepositoryFramework;

namespace TalsaRo.Core.Repositories
{
    public partial class PromotionalSmsRepository : IPromotionalSmsRepository, IRepository<PromotionalSms>
    {
        /// <summary>
        /// Filled by the constructor; each instance holds its own copy of the catalogue.
        /// </summary>
        private IList<PromotionalSms>_list;

        public PromotionalSmsRepository()
        {
            UpdateList();
        }

        public PromotionalSms FindById(object id)
        {
            // Compares each entry's Id with the argument through Equals; when nothing matches,
            // FirstOrDefault gives the type's default.
            return _list.Where(x => x.Id.Equals(id)).FirstOrDefault();
        }

        /// <summary>
        /// A non-blank value keeps entries whose Sms text contains it, using string.Contains, which
        /// is case-sensitive. A null or blank value skips the filter. Paging is zero-based:
        /// pageIndex 1 with pageSize 3 skips three entries and takes the next three.
        /// </summary>
        public IList<PromotionalSms> FindAll(string value, int pageIndex, int pageSize)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return _list.Where(x => x.Sms.Contains(value)).Skip(pageIndex * pageSize).Take(pageSize).ToList();
            else
                return _list.Skip(pageIndex * pageSize).Take(pageSize).ToList();
        }

        /// <summary>
        /// Replaces _list with a new list, so a second call resets the catalogue rather than adding
        /// duplicates. Entries keep this insertion order, which is the order FindAll pages through;
        /// the ids are not ascending. Each entry pairs a CombinationType with the view model type
        /// stored in ViewModelType.
        /// </summary>
        private void UpdateList()
        {
            _list = new List<PromotionalSms>();
            _list.Add(new PromotionalSms(1) { Name = "4 Times Return", Sms = "Get 4 times returns on your investment from LIC", CombinationId = CombinationType.FourTimesReturn817, ViewModelType = typeof(ViewModels.RegularIncomeAfter16YearViewModel) });
            _list.Add(new PromotionalSms(2) { Name = "6 Times Return", Sms = "Get 6 times returns on your investment from LIC", CombinationId = CombinationType.SixTimesReturn817, ViewModelType = typeof(ViewModels.RegularIncomeAfter16YearViewModel) });
            _list.Add(new PromotionalSms(12) { Name ="Akshay Dhan", Sms = "Save Just Rs. 1,00,000 every year for 16 years only & Get Min Rs. 1,00,000 every year life long", CombinationId = CombinationType.RegularIncomeAfter16Year, ViewModelType = typeof(ViewModels.RegularIncomeAfter16YearViewModel) });
            _list.Add(new PromotionalSms(4) { Name = "Regular Income (30 Yrs)", Sms = "Invest for 13 years only & Get Rs. 2,00,000 every year for 30 years from LIC", CombinationId = CombinationType.RegularIncomeAfter13Year, ViewModelType = typeof(ViewModels.RegularIncomeAfter16YearViewModel) });
            _list.Add(new PromotionalSms(7) { Name = "High Risk Cover", Sms = "Get Insurance Free From LIC. High Risk Cover From Day one & at the end Get Total Premium Back", CombinationId = CombinationType.FreeInsurance823, ViewModelType = typeof(ViewModels.RegularIncomeAfter16YearViewModel) });
            _list.Add(new PromotionalSms(3) { Name = "Dream Retirement", Sms = "Save Rs. 2,000 Monthly and get minimum Rs. 1,20,000 every year as Tax Free Pension between Age 60 to 80", CombinationId = CombinationType.Retirement814, ViewModelType = typeof(ViewModels.RetirementViewModel) });
            _list.Add(new PromotionalSms(5) { Name = "Happy Retirement", Sms = "Save Rs. 2,000 Monthly and get minimum Rs. 1,00,000 every year as Tax Free Pension between Age 60 to 80. Additional Rs. 5,60,000 guaranteed", CombinationId = CombinationType.Retirement815, ViewModelType = typeof(ViewModels.RetirementViewModel) });
            _list.Add(new PromotionalSms(6) { Name = "Child Care", Sms = "Save 8,700 Mly & gift your child 3 Lac for graduation, 5 lac for post graduation & 15 Lac for marriage. Also gift Rs. 2 Lac every year between age 19 to 24", CombinationId = CombinationType.ChildCare833, ViewModelType = typeof(ViewModels.ChildCareViewModel) });
        }
    }
}
