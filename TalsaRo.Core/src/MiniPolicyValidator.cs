/*
 * Registers one keyed rule per required MiniPolicy field, each pairing a predicate with the
 * message and property name reported when it fails. The Fup rule goes through IsFupValid, which
 * compares Fup with the due dates produced by PaymentCalender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core
{
    public class MiniPolicyValidator : EntityValidatorBase<MiniPolicy>
    {
        public MiniPolicyValidator() : base()
        {
            AddValidation("NotNullAndEmptyPolicy", new ValidationRule<MiniPolicy>(new Specification<MiniPolicy>(x => !string.IsNullOrEmpty(x.PolicyNo)), "Empty PolicyNo", "PolicyNo"));
            AddValidation("NotNullAndEmptyDoc", new ValidationRule<MiniPolicy>(new Specification<MiniPolicy>(x => x.Doc > DateTime.MinValue), "Empty Commencement Date", "Doc"));
            AddValidation("NotNullAndEmptyPlanNo", new ValidationRule<MiniPolicy>(new Specification<MiniPolicy>(x => !string.IsNullOrEmpty(x.PlanNo)), "Empty PlanNo", "PlanNo"));
            AddValidation("NotNullAndEmptyHolder", new ValidationRule<MiniPolicy>(new Specification<MiniPolicy>(x => !string.IsNullOrEmpty(x.Name)), "Empty Holder Name", "Name"));
            AddValidation("NotNullAndEmptyDob", new ValidationRule<MiniPolicy>(new Specification<MiniPolicy>(x => x.Dob > DateTime.MinValue), "Empty Holder Birth Date", "Dob"));
            AddValidation("NotNullAndEmptyTerm", new ValidationRule<MiniPolicy>(new Specification<MiniPolicy>(x => x.Term > 0), "Term Must be entered", "Term"));
            AddValidation("NotNullAndEmptyPpt", new ValidationRule<MiniPolicy>(new Specification<MiniPolicy>(x => x.Ppt > 0), "PPT Must be entered", "Ppt"));
            // Passes for any Mode whose underlying value is greater than that of Mode.None.
            AddValidation("NotNullAndEmptyMode", new ValidationRule<MiniPolicy>(new Specification<MiniPolicy>(x => x.Mode > Mode.None), "Mode Must be entered", "Mode"));
            // Only a negative Sa fails; zero passes.
            AddValidation("NotNullAndEmptySa", new ValidationRule<MiniPolicy>(new Specification<MiniPolicy>(x => x.Sa >= 0), "Empty SA", "Sa"));
            AddValidation("NotNullAndEmptyPremium", new ValidationRule<MiniPolicy>(new Specification<MiniPolicy>(x => x.Premium > decimal.Zero), "Empty Premium", "Premium"));
            AddValidation("NotNullAndEmptyFup", new ValidationRule<MiniPolicy>(new Specification<MiniPolicy>(x => IsFupValid(x)), "Invalid Fup Date", "Fup"));
        }

        bool IsFupValid(MiniPolicy policyDetail)
        {
            var fupList = PaymentCalender(policyDetail).Where(y => policyDetail.Fup == y).ToList();
            return fupList != null;
        }

        /// <summary>
        /// Lists the premium due dates from Doc over Ppt years, with each date offset from Doc by i
        /// whole periods rather than from the previous date; with Ppt 5 and a 3-month mode that is
        /// 20 dates, from Doc through Doc plus 57 months.
        /// </summary>
        public IList<DateTime> PaymentCalender(MiniPolicy policyDetail)
        {
            var paidDates = new List<DateTime>();

            // Integer division drops any partial period, e.g. Ppt 1 with a 5-month mode gives 12 /
            // 5 = 2 dates.
            int count = policyDetail.Ppt * 12 / Helper.MonthsInMode(policyDetail.Mode);
            byte monthsInMode = Helper.MonthsInMode(policyDetail.Mode);
            DateTime startDate = policyDetail.Doc;
            for (var i = 0; i < count; i++)
            {
                paidDates.Add(Helper.AddMonths(startDate, i * monthsInMode));
            }
            return paidDates;
        }
    }
}
