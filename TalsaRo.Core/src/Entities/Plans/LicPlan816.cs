namespace TalsaRo.Core.Entities.Plans
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TalsaRo.Core.Entities.Rules;
    using TalsaRo.Core.Entities.Specifications;
    using TalsaRo.Core.Helpers;
    using TalsaRo.Core.NavigationEntities;
    using TalsaRo.Core.Services;

    /// <summary>
    /// New Bima Bachat Money-Back Policy of Life Insurance Corporation of India
    /// </summary>
    /// <seealso cref="TalsaRo.Core.Entities.Plans.LicPlanNew" />
    public class LicPlan816 : LicPlanNew, IMoneyback
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LicPlan816"/> class.
        /// </summary>
        /// <param name="basicPremiumService">The basic premium service.</param>
        /// <param name="bonusService">The bonus service.</param>
        /// <param name="fabService">The fab service.</param>
        /// <param name="surrenderService">The surrender service.</param>
        /// <param name="riderService">The rider service.</param>
        /// <param name="loyaltyService">The loyalty service.</param>
        /// <param name="surrenderGsvService">The surrender GSV service.</param>
        /// <param name="surrenderGsvBonusService">The surrender GSV bonus service.</param>
        public LicPlan816(IBasicPremiumService basicPremiumService,
                        IBonusService bonusService,
                        IFabService fabService,
                        ISurrenderService surrenderService,
                        IRiderService riderService,
                        ILoyaltyService loyaltyService,
                        ISurrenderGsvService surrenderGsvService,
                        ISurrenderGsvBonusService surrenderGsvBonusService) :
            base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public override int Id => 816;

        /// <summary>
        /// Gets the no.
        /// </summary>
        /// <value>The no.</value>
        public override string No => "816";

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public override string Name => "New Bima Bachat";

        /// <summary>
        /// Gets the start date.
        /// </summary>
        /// <value>The start date.</value>
        public override DateTime StartDate => new DateTime(2014, 1, 7);

        /// <summary>
        /// Gets the minimum entry age.
        /// </summary>
        /// <value>The minimum entry age.</value>
        public override int MinEntryAge => 15;

        /// <summary>
        /// Gets the maximum entry age.
        /// </summary>
        /// <value>The maximum entry age.</value>
        public override int MaxEntryAge => 66;

        /// <summary>
        /// Gets the minimum term.
        /// </summary>
        /// <returns>A int.</returns>
        public override int MinTerm()
        {
            // The shortest term offered; Term() starts its 9, 12, 15 list here and Ppt() rejects
            // any shorter term.
            return 9;
        }

        /// <summary>
        /// Gets the maximum term.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <returns>A int.</returns>
        public override int MaxTerm(PolicyDetail policyDetail)
        {
            // The longest term offered; the three-yearly survival dates at years 3, 6, 9 and 12
            // assume no term beyond 15.
            return 15;
        }

        /// <summary>
        /// Gets the minimum sa.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <returns>A int.</returns>
        public override int MinSa(PolicyDetail policyDetail)
        {
            // Terms other than 9 or 12, including 15, fall through to the 70,000 floor. This must
            // stay in step with the validator's message for SAWithinRange.
            if (policyDetail.Term == 9)
            {
                return 35000;
            }

            if (policyDetail.Term == 12)
            {
                return 50000;
            }

            return 70000;
        }

        /// <summary>
        /// Gets the maximum sa.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <returns>A int.</returns>
        public override int MaxSa(PolicyDetail policyDetail)
        {
            // There is no upper limit, so the SAWithinRange check depends only on the minimum.
            return int.MaxValue;
        }

        /// <summary>
        /// Maturities the age.
        /// </summary>
        /// <returns>A int.</returns>
        public override int MaturityAge()
        {
            // Entry age plus term may not exceed this. Ppt() uses it, and the validator repeats
            // the 75 as a literal, so a change must be made in both places.
            return 75;
        }

        /// <summary>
        /// Gets the type of the bonus.
        /// </summary>
        /// <value>The type of the bonus.</value>
        protected override string BonusType => "";

        /// <summary>
        /// Gets the type of the fab.
        /// </summary>
        /// <value>The type of the fab.</value>
        protected override string FabType => "";

        /// <summary>
        /// Gets the risk cover times of annual premium.
        /// </summary>
        /// <value>The risk cover times of annual premium.</value>
        protected override int RiskCoverTimesOfAnnualPremium => 10;

        /// <summary>
        /// Gets the type of the premium rate.
        /// </summary>
        /// <value>The type of the premium rate.</value>
        public override int PremiumRateType => this.Id;

        /// <summary>
        /// Modes the specified ppt.
        /// </summary>
        /// <param name="ppt">The ppt.</param>
        /// <returns>A IList.</returns>
        public override IList<Mode> Mode(int ppt)
        {
            // Single premium is the only mode, whatever the ppt.
            return new List<Mode> { Core.Mode.Single };
        }

        /// <summary>
        /// Servicetaxes the rate.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <param name="dueDate">The due date.</param>
        /// <param name="calculationOn">The calculation on.</param>
        /// <returns>A decimal.</returns>
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);
        }

        /// <summary>
        /// Modes the rebate.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <param name="calculationOn">The calculation on.</param>
        /// <returns>A decimal.</returns>
        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // A single-premium plan has no mode rebate, so this always returns zero.
            return 0.00M;
        }

        /// <summary>
        /// Sas the rebate.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <param name="calculationOn">The calculation on.</param>
        /// <returns>A decimal.</returns>
        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // A rebate is returned as a negative amount, so that adding it reduces the premium.
            // Null input, or a sum assured below the first band, gives zero.
            var rebate = 0.0M;
            if (policyDetail != null)
            {
                // The rebate is a share of the basic premium, computed with ppt and a factor of 1.
                // For example, term 9 with a sum assured of 150,000 and a basic premium of 100,000
                // gives -8,000.
                var premium = BasicPremium(policyDetail.Age, policyDetail.Term, 0, policyDetail.Ppt, 1, policyDetail.Sa);
                // The bands are half-open, lower bound included. Any term other than 9, 12 or 15
                // gets no rebate.
                if (policyDetail.Term == 9)
                {
                    if (policyDetail.Sa >= 75000 && policyDetail.Sa < 150000)
                    {
                        rebate = premium * -0.06M;
                    }
                    else if (policyDetail.Sa >= 150000)
                    {
                        rebate = premium * -0.08M;
                    }
                }
                else if (policyDetail.Term == 12)
                {
                    if (policyDetail.Sa >= 100000 && policyDetail.Sa < 200000)
                    {
                        rebate = premium * -0.04M;
                    }
                    else if (policyDetail.Sa >= 200000)
                    {
                        rebate = premium * -0.06M;
                    }
                }
                else if (policyDetail.Term == 15)
                {
                    if (policyDetail.Sa >= 150000 && policyDetail.Sa < 300000)
                    {
                        rebate = premium * -0.03M;
                    }
                    else if (policyDetail.Sa >= 300000)
                    {
                        rebate = premium * -0.05M;
                    }
                }
            }

            return rebate;
        }

        /// <summary>
        /// Sas the multiple of.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <returns>A int.</returns>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            // The validator's SAMultipleOf rule uses this value. Its message hardcodes 5000 again.
            return 5000;
        }

        /// <summary>
        /// Gets the surrender table.
        /// </summary>
        /// <value>The surrender table.</value>
        protected override string SurrenderTable => "";

        /// <summary>
        /// Gets the type of the gsv.
        /// </summary>
        /// <value>The type of the gsv.</value>
        protected override int GsvType => default(int);

        /// <summary>
        /// Gets the type of the gsv bonus.
        /// </summary>
        /// <value>The type of the gsv bonus.</value>
        protected override int GsvBonusType => default(int);

        /// <summary>
        /// Determines whether [is loan allowed for plan].
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <param name="calculationOn">The calculation on.</param>
        /// <returns>A bool.</returns>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // A loan becomes available after one full policy year.
            return policyDetail.YearsCompleted(calculationOn) >= 1;
        }

        /// <summary>
        /// Gets the loan factor.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <param name="calculationOn">The calculation on.</param>
        /// <returns>A decimal.</returns>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // The loan factor is fixed at 60%, whatever the date or the policy.
            return 0.6M;
        }

        /// <summary>
        /// Gets the riders.
        /// </summary>
        /// <returns>A list of riders.</returns>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>();
        }

        /// <summary>
        /// Gets the validator.
        /// </summary>
        /// <value>The validator.</value>
        public override EntityValidatorBase<PolicyDetail> Validator => new LicPlan816Validator();

        /// <summary>
        /// Maturities the breakup.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <returns>A list of maturityBreakupRecords.</returns>
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            // Maturity is built from the premium plus the loyalty addition, which matches
            // SurvivalAmount on the maturity date.
            return Helpers.MaturityBreakup.PremiumWithLoyalty(this, policyDetail);
        }

        /// <summary>
        /// Gets the required fields.
        /// </summary>
        /// <returns>A list of RequiredFieldRecord.</returns>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
                   {
                       new RequiredFieldRecord { Field = Field.Holder, Required = true },
                       new RequiredFieldRecord { Field = Field.Term, Required = true },
                       new RequiredFieldRecord { Field = Field.Sa, Required = true },
                       new RequiredFieldRecord { Field = Field.Loyalty, Required = true }
                   };
        }

        /// <summary>
        /// Allows the GSV.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <param name="calculationOn">The calculation on.</param>
        /// <returns>A bool.</returns>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var result = false;
            // The GSV window is strictly between the commencement date and maturity. The
            // YearsCompleted >= 0 test can never fail once the date is after commencement.
            if (calculationOn < policyDetail.MaturityDate && calculationOn > policyDetail.Doc && policyDetail.YearsCompleted(calculationOn) >= 0)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Gets the gsv factor.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <param name="calculationOn">The calculation on.</param>
        /// <returns>A decimal.</returns>
        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Age(...) + 1 == 1 holds only while less than one full year has passed since
            // commencement. In that first year the factor is 70%, and after it 90%.
            if (Helper.Age(false, policyDetail.Doc, calculationOn) + 1 == 1)
            {
                return 0.7M;
            }
            else
            {
                return 0.9M;
            }
        }

        /// <summary>
        /// Ssvs the applicable from year.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <returns>A int</returns>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            // A return of 0 means the special surrender value is applicable from the very start.
            return 0;
        }

        /// <summary>
        /// Gets the loyalty based on allowed.
        /// </summary>
        /// <value>The loyalty based on allowed.</value>
        public override IList<LoyaltyBasedOnRecord> LoyaltyBasedOnAllowed => new List<LoyaltyBasedOnRecord>
                                                                            {
                                                                                new LoyaltyBasedOnRecord { Id = LoyaltyBasedOn.Sa, Name = "Sum Assured" },
                                                                                new LoyaltyBasedOnRecord { Id = LoyaltyBasedOn.Percentage, Name = "Percentage" }
                                                                            };

        /// <summary>
        /// Gets the paidup value.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <param name="calculationOn">The calculation on.</param>
        /// <param name="includeFractionYear">if set to <c>true</c> [include fraction year].</param>
        /// <returns>A long.</returns>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            // The single premium, with service tax flag set and no rebate offset, stands in for
            // the paid-up value. The date and the fraction flag are ignored.
            return (long)PremiumWithoutRider(policyDetail, policyDetail.Doc, 0M, true);
        }

        /// <summary>
        /// Gets the SSV.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <param name="calculationOn">The calculation on.</param>
        /// <param name="includeFractionYear">if set to <c>true</c> [include fraction year].</param>
        /// <returns>
        /// A long.
        /// </returns>
        public override long SpecialSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            var ssv = 0L;
            // Outside the window from commencement up to maturity, the special surrender value is
            // zero.
            if (calculationOn >= policyDetail.Doc && calculationOn < policyDetail.MaturityDate)
            {
                ssv = base.SsvCalculation(policyDetail, calculationOn, includeFractionYear);
            }
            else
            {
                ssv = 0;
            }

            return ssv;
        }

        /// <summary>
        /// Gets the surrender value factor.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <param name="calculationOn">The calculation on.</param>
        /// <returns>A decimal.</returns>
        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Elapsed time is floored to a whole number of quarters. For example, 1 year and 8
            // months gives 8 / 3 = 2, so 12 + 6 = 18 months.
            var completeQuarters = DateTimeSpan.CompareDates(policyDetail.Doc, calculationOn);
            var remainder = completeQuarters.Months / 3;
            var months = completeQuarters.Years * 12 + remainder * 3;

            // Each table row is keyed by months elapsed, in steps of 3, up to 177. Any other
            // value, including 180 or more, returns 0.
            switch (months)
            {
                case 0:
                    // Factors are percentages, as the callers divide by 100.
                    return 70;

                case 3:
                    return 70;
                case 6:
                    return 70;
                case 9:
                    return 70;
                case 12:
                    // From month 12 the factors fall back at each three-year survival point (36,
                    // 72, 108, 144) and then climb by quarter.
                    return 90.25M;
                case 15:
                    return 91.50M;
                case 18:
                    return 92.75M;
                case 21:
                    return 94.00M;
                case 24:
                    return 95.25M;
                case 27:
                    return 96.50M;
                case 30:
                    return 97.75M;
                case 33:
                    return 99.00M;
                case 36:
                    return 84.00M;
                case 39:
                    return 85.25M;
                case 42:
                    return 86.50M;
                case 45:
                    return 87.75M;
                case 48:
                    return 89.00M;
                case 51:
                    return 90.25M;
                case 54:
                    return 91.50M;
                case 57:
                    return 92.75M;
                case 60:
                    return 94.00M;
                case 63:
                    return 95.25M;
                case 66:
                    return 96.50M;
                case 69:
                    return 97.75M;
                case 72:
                    return 83.00M;
                case 75:
                    return 84.25M;
                case 78:
                    return 85.50M;
                case 81:
                    return 86.75M;
                case 84:
                    return 88.00M;
                case 87:
                    return 89.25M;
                case 90:
                    return 90.50M;
                case 93:
                    return 91.75M;
                case 96:
                    return 93.00M;
                case 99:
                    return 94.25M;
                case 102:
                    return 95.50M;
                case 105:
                    return 96.75M;
                case 108:
                    return 82.00M;
                case 111:
                    return 83.00M;
                case 114:
                    return 84.00M;
                case 117:
                    return 85.00M;
                case 120:
                    return 86.00M;
                case 123:
                    return 87.00M;
                case 126:
                    return 88.00M;
                case 129:
                    return 89.00M;
                case 132:
                    return 90.25M;
                case 135:
                    return 91.50M;
                case 138:
                    return 92.75M;
                case 141:
                    return 94.00M;
                case 144:
                    return 81.00M;
                case 147:
                    return 82.50M;
                case 150:
                    return 84.00M;
                case 153:
                    return 85.50M;
                case 156:
                    return 87.00M;
                case 159:
                    return 88.50M;
                case 162:
                    return 90.00M;
                case 165:
                    return 91.50M;
                case 168:
                    return 93.00M;
                case 171:
                    return 94.50M;
                case 174:
                    return 96.00M;
                case 177:
                    return 97.50M;
                default:
                    return 0.00M;
            }
        }

        /// <summary>
        /// Survivals the benefit paid.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <param name="calculationOn">The calculation on.</param>
        /// <returns>A long.</returns>
        public override long SurvivalBenefitPaid(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var totalSurvivalPaid = 0L;
            // Each survival payment counts only once its anniversary has been reached. At most
            // four can apply: years 3, 6, 9 and 12.
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 3))
            {
                // SurvivalAmount returns zero on a date that falls past maturity or on which the
                // policy is not in force, so a shorter term adds nothing for later dates.
                totalSurvivalPaid = totalSurvivalPaid + SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 3));
            }

            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 6))
            {
                totalSurvivalPaid = totalSurvivalPaid + SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 6));
            }

            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 9))
            {
                totalSurvivalPaid = totalSurvivalPaid + SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 9));
            }

            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 12))
            {
                totalSurvivalPaid = totalSurvivalPaid + SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 12));
            }

            return totalSurvivalPaid;
        }

        /// <summary>
        /// Gsvs the calculation.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <param name="calculationOn">The calculation on.</param>
        /// <param name="includeFractionYear">if set to <c>true</c> [include fraction year].</param>
        /// <returns>A long.</returns>
        protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            // The guaranteed surrender value is reduced by the survival benefits already paid up
            // to the calculation date.
            return base.GsvCalculation(policyDetail, calculationOn, includeFractionYear) - SurvivalBenefitPaid(policyDetail, calculationOn);
        }

        /// <summary>
        /// Returns the schedule.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <returns>A list of payment records.</returns>
        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            // Fup is saved here, and the finally block restores it, because the schedule is
            // computed with the policy treated as fully paid, so that every date returns an
            // amount.
            var records = new List<PaymentRecord>();
            var fup = policyDetail.Fup;
            try
            {
                policyDetail.Fup = policyDetail.MaxFupPossible;
                // The loop tries years 3, 6, 9 and 12, and stops at the first date on or after
                // maturity. For a 9-year term only 3 and 6 are added.
                for (var i = 1; i < 5; i++)
                {
                    var d = Helper.AddYears(policyDetail.Doc, i * 3);
                    if (d >= policyDetail.MaturityDate)
                    {
                        break;
                    }

                    records.Add(new PaymentRecord { Date = d, Amount = SurvivalAmount(policyDetail, d) });
                }

                // The maturity payout is always the last entry in the schedule.
                records.Add(new PaymentRecord { Date = policyDetail.MaturityDate, Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate) });
            }
            finally
            {
                policyDetail.Fup = fup;
            }

            return records;
        }

        /// <summary>
        /// Gets the term.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <returns>A IList.</returns>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            var returnList = new List<int>();
            // Only 9, 12 and 15 are tried. Entry age and maturity age can remove some of them.
            for (var i = 9; i <= 15; i += 3)
            {
                if (IsTermValid(policyDetail, i))
                {
                    returnList.Add(i);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Ppts the specified age.
        /// </summary>
        /// <param name="age">The age.</param>
        /// <param name="term">The term.</param>
        /// <param name="accumulationTerm">The accumulation term.</param>
        /// <param name="survivalBenefitOption">The survival benefit option.</param>
        /// <returns>A IList.</returns>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var returnList = new List<int>();
            // PPT 1 is offered only when the term meets the minimum and the maturity age allows
            // it. Otherwise the list is empty, and PptWithinValidRange fails.
            if (MinTerm() <= term &&
               age + term <= MaturityAge())
            {
                returnList.Add(1);
            }

            return returnList;
        }

        /// <summary>
        /// Commissions the rate.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <param name="calculationOn">The calculation on.</param>
        /// <returns>A decimal.</returns>
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.SinglePremium(policyDetail, calculationOn);
        }

        /// <summary>
        /// Bonuses the commission rate.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <param name="calculationOn">The calculation on.</param>
        /// <returns>A decimal.</returns>
        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0.0M;
        }

        /// <summary>
        /// Succeedes the amount.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <returns>A decimal.</returns>
        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            // The amount is the sum assured less the single premium, with no rebate offset.
            return policyDetail.Sa - policyDetail.Plan.PremiumWithoutRider(policyDetail, policyDetail.Doc, 0M, true);
        }

        /// <summary>
        /// Survivals the amount.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <param name="calculationOn">The calculation on.</param>
        /// <returns>A long.</returns>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // A lapsed, paid-up or extended-claim-concession policy receives no survival or
            // maturity payment.
            var status = policyDetail.Status(calculationOn);
            var sa = 0L;

            switch (status)
            {
                case PolicyStatus.Lapsed:
                case PolicyStatus.Paidup:
                case PolicyStatus.ExtendedClaimConcession:
                    {
                        sa = 0;
                        break;
                    }

                default:
                    {
                        // At maturity the payment is the premium paid back, plus the loyalty
                        // addition, and not any part of the sum assured.
                        if (calculationOn == policyDetail.MaturityDate)
                        {
                            sa = (long)PremiumWithoutRider(policyDetail, policyDetail.Doc, 0M, true) + LaAmount(policyDetail, policyDetail.MaturityDate, false);
                        }
                        else if (calculationOn == Helper.AddYears(policyDetail.Doc, 3) ||
                                 calculationOn == Helper.AddYears(policyDetail.Doc, 6) ||
                                 calculationOn == Helper.AddYears(policyDetail.Doc, 9) ||
                                 calculationOn == Helper.AddYears(policyDetail.Doc, 12))
                        {
                            // Each three-yearly payment is 15% of the sum assured, rounded to even
                            // by Math.Round. For example, 70,000 gives 10,500. Any other date
                            // returns 0.
                            sa = (long)Math.Round(policyDetail.Sa * 0.15);
                        }

                        break;
                    }
            }

            return sa;
        }

        /// <summary>
        /// Suggests the back date.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <returns>A DateTime.</returns>
        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return BackDating.SuggestedDateOthers(policyDetail);
        }

        /// <summary>
        /// Backs the date month.
        /// </summary>
        /// <param name="newDoc">The newDoc.</param>
        /// <param name="oldDoc">The oldDoc.</param>
        /// <returns>A int.</returns>
        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthImmediate(newDoc, oldDoc);
        }

        /// <summary>
        /// Risks the cover.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <param name="calculationOn">The calculation on.</param>
        /// <returns>A long.</returns>
        public override long RiskCover(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var riskCover = 0L;

            if (calculationOn < policyDetail.Doc)
            {
                return 0L;
            }
            else if (calculationOn >= policyDetail.MaturityDate)
            {
                // Once maturity is reached, cover is handled separately and the in-term formula
                // does not apply.
                return this.RiskCoverAfterMaturity(policyDetail, calculationOn);
            }
            else
            {
                var loyaltyAmount = 0L;
                // The loyalty addition forms part of death cover only after five completed years,
                // which agrees with LoyaltyAllowed and LaApplicableAfterYears.
                if (policyDetail.YearsCompleted(calculationOn) >= 5)
                {
                    loyaltyAmount = LaAmount(policyDetail, calculationOn, true);
                }

                // Survival benefits already paid are not deducted from death cover.
                riskCover = (long)Math.Round(riskCover + (policyDetail.Sa * DeathMultiplier(policyDetail, calculationOn)) + loyaltyAmount, 0);
            }

            return riskCover;
        }

        /// <summary>
        /// Determines whether [is loyalty allowed for plan] [the specified policy detail].
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <param name="calculationOn">The calculation on.</param>
        /// <param name="death">if set to <c>true</c> [death].</param>
        /// <returns>A bool.</returns>
        protected override bool LoyaltyAllowed(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            // For death, the addition needs five completed years. For a non-death claim, it
            // applies only on the exact maturity date.
            if (death)
            {
                if (policyDetail.YearsCompleted(calculationOn) >= 5)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (policyDetail.MaturityDate == calculationOn)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the highlights.
        /// </summary>
        /// <returns>A list of string.</returns>
        protected override IList<string> GetHighlights()
        {
            return new List<string>
                   {
                       "Single Premium Money Back Plan",
                       "Short term financial needs can be fulfilled.",
                       "A portion of Sum Assured is paid as a percentage once in every 3 years.",
                       "Life risk cover for the entire sum assured even after payment of survival benefit.",
                       "Loyalty Addition Payable if any.",
                       "Survival Benefit already paid, if any, is not deducted in case of death claim."
                   };
        }

        /// <summary>
        /// Gets the highlights image.
        /// </summary>
        /// <value>The highlights image.</value>
        public override string HighlightsImage => "moneybackstate.png";

        /// <summary>
        /// Earlies the death.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <param name="calculationOn">The calculation on.</param>
        /// <returns>A list of cashInOutRecords.</returns>
        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        /// <summary>
        /// Gets the end date.
        /// </summary>
        /// <value>The end date.</value>
        public override DateTime EndDate => new DateTime(2020, 1, 15);

        /// <summary>
        /// Las the rate.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <param name="calculationOn">The calculation on.</param>
        /// <param name="death">if set to <c>true</c> [death].</param>
        /// <returns>
        /// A decimal.
        /// </returns>
        public override decimal LaRate(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            var status = Status(policyDetail, calculationOn);
            int age;

            switch (status)
            {
                case PolicyStatus.Inforce:
                case PolicyStatus.FullyPaidup:
                case PolicyStatus.ExtendedClaimConcession:
                case PolicyStatus.Matured:
                    {
                        // For a policy in force or matured, the age is counted in completed years
                        // since commencement.
                        var years = Helper.Age(false, policyDetail.Doc, calculationOn);
                        if (death)
                        {
                            // For a death claim, the count moves up one once the anniversary is
                            // reached, and this lands on the next year's rate.
                            if (calculationOn >= policyDetail.Doc.AddYears(years))
                            {
                                years++;
                            }
                        }

                        age = years;
                        break;
                    }
                default:
                    {
                        // For any other status, the age is frozen at the first unpaid premium
                        // date.
                        age = Helper.Age(false, policyDetail.Doc, policyDetail.Fup);
                        break;
                    }
            }

            // The age is capped at the term, so that a late date still looks up a rate within the
            // policy term.
            return LaRateHelper.RateCommon(this.LoyaltyService, policyDetail, Math.Min(age, policyDetail.Term));
        }

        /// <summary>
        /// Las the applicable after years.
        /// </summary>
        /// <param name="policyDetail">The policy detail.</param>
        /// <returns>A int.</returns>
        public override int LaApplicableAfterYears(PolicyDetail policyDetail)
        {
            // Loyalty additions start after five years, the same threshold used in RiskCover and
            // LoyaltyAllowed.
            return 5;
        }
    }
}
