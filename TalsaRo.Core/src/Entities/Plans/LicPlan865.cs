using System;
using System.Collections.Generic;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Plan 865. Every money figure here comes from the annual premium implied by Sa, using
    /// SaToAnnualPremium, times factor tables keyed by option, term, payment years and age.
    /// </summary>
    public class LicPlan865 : LicPlanNew,
        IDhanSanchay,
        ISurvivalBenefitOption
    {
        /// <summary>
        /// Created on first use by the Validator property and then reused.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;

        /// <summary>
        /// This one list instance is returned to every caller of PayoutModes, so a caller that
        /// changes it changes it for all.
        /// </summary>
        private IList<Mode> _payoutModes = new List<Mode> { Core.Mode.Yly, Core.Mode.Hly, Core.Mode.Qly, Core.Mode.Mly }; 

        public LicPlan865(
            IBasicPremiumService basicPremiumService,
            IBonusService bonusService,
            IFabService fabService,
            ISurrenderService surrenderService,
            IRiderService riderService,
            ILoyaltyService loyaltyService,
            ISurrenderGsvService surrenderGsvService, 
            ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(
                  basicPremiumService, 
                  bonusService, 
                  fabService, 
                  surrenderService, 
                  riderService, 
                  loyaltyService,
                  surrenderGsvService, 
                  surrenderGsvBonusService)
        {
        }

        public override int Id => 865;

        public override string No => "865";

        public override string Name => "Dhan Sanchay";

        public override DateTime StartDate => new DateTime(2022, 6, 14);

        public override int MinEntryAge => 3;

        public override int MaxEntryAge => 65;

        public override int MinTerm() => 5;

        public override int MaxTerm(PolicyDetail policyDetail) => 15;

        /// <summary>
        /// Options 1 and 2 share one minimum, and options 3 and 4 each have their own. An unset
        /// option gets 0, so no minimum applies.
        /// </summary>
        public override int MinSa(PolicyDetail policyDetail)
        {
            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1 ||
                policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
            {
                return 330000;
            }

            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option3)
            {
                return 250000;
            }

            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option4)
            {
                return 2200000;
            }

            return 0;
        }

        public override int MaxSa(PolicyDetail policyDetail) => Int32.MaxValue;

        public override int MaturityAge() => 80;

        protected override string BonusType => "";

        protected override string FabType => "";

        public override int PremiumRateType => Id;


        protected override int RiskCoverTimesOfAnnualPremium => 0;

        public override IList<Mode> Mode(int ppt)
        {
            if (ppt == 1)
            {
                return new List<Mode> { Core.Mode.Single };
            }

            if (ppt > 1)
            {
                return new List<Mode> { Core.Mode.Yly, Core.Mode.Hly, Core.Mode.Qly, Core.Mode.MlyECS, Core.Mode.SSS };
            }

            return new List<Mode>();
        }


        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.ModeRebate.BachatPlus(policyDetail, calculationOn);
        }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn) => decimal.Zero;

        /// <summary>
        /// The multiple keeps the implied annual premium whole. For example, 11000 / 11 = 1000 and
        /// 1250 / 1.25 = 1000, matching the divisors in SaToAnnualPremium.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option3)
            {
                return 1250;
            }

            return 11000;
        }

        protected override string SurrenderTable => "1";

        protected override int GsvType => 914;

        protected override int GsvBonusType => 0;

        /// <summary>
        /// Single premium policies allow a loan once three months have passed since Doc. Other
        /// modes need at least two full years of premium paid.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (policyDetail.Mode == Core.Mode.Single)
            {
                return policyDetail.Doc.AddMonths(3) <= calculationOn;
            }

            return policyDetail.PremiumPaidInYears >= 2;
        }

        /// <summary>
        /// The status check runs after the single premium value and replaces it for every status it
        /// names. The 0.75 is kept only when the status is none of those listed.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal factor = 0;
            if (policyDetail.Mode == Core.Mode.Single)
            {
                factor = 0.75m; 
            }

            var status = policyDetail.Status(calculationOn);
            if (status == PolicyStatus.Inforce || status == PolicyStatus.FullyPaidup)
            {
                factor = 0.9m;
            } else if (status == PolicyStatus.MaturedPaidup || status == PolicyStatus.Paidup ||
                       status == PolicyStatus.ExtendedClaimConcession)
            {
                factor = 0.8m;
            }

            return factor;
        }

        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>
            {
                new RiderApplicable
                {
                    Rider = RiderService.FindRiderById(Constants.DabRiderId),
                    AutoAdd = false,
                    Inbuilt = false
                },
                new RiderApplicable
                {
                    Rider = RiderService.FindRiderById(Constants.AccidentRiderId),
                    AutoAdd = false,
                    Inbuilt = false
                }
            };
        }

        /// <summary>
        /// Lazily created and cached, so all calls share one validator.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator => _validator ?? (_validator = new LicPlan865Validator());

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Helpers.MaturityBreakup.Plan865(this, policyDetail);
        }

        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord
                {
                    Field = Field.Holder,
                    Required = true
                },
                new RequiredFieldRecord
                {
                    Field = Field.Term,
                    Required = true
                },
                new RequiredFieldRecord
                {
                    Field = Field.Ppt,
                    Required = true
                },
                new RequiredFieldRecord
                {
                    Field = Field.Mode,
                    Required = true
                },
                new RequiredFieldRecord
                {
                    Field = Field.SurvivalBenefitOption,
                    Required = true
                }
            };
        }

        /// <summary>
        /// Options 1 and 2 offer no 5 year term. Their GIB, GTB and Mbm tables have no term 5
        /// branch, so a 5 year term would give zero factors.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            var term = new List<int>();
            switch (policyDetail.SurvivalBenefitOption)
            {
                case SurvivalBenefitOption.Option1:
                case SurvivalBenefitOption.Option2:
                    term.Add(10);
                    term.Add(15);
                    break;
                default:
                    term.Add(5);
                    term.Add(10);
                    term.Add(15);
                    break;
            }

            return term;
        }


        /// <summary>
        /// The ages here are ages at entry. The term must be at least MinTerm and must end by
        /// MaturityAge (80). Options 3 and 4 are single premium only, so their payment years are
        /// always 1. An ineligible age/term pair returns an empty list.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var result = new List<int>();
            // For example, age 70 with term 15 gives 85 > 80, so no payment years are offered.
            if (MinTerm() <= term && age + term <= MaturityAge())
            {
                if (survivalBenefitOption == SurvivalBenefitOption.Option3 || survivalBenefitOption == SurvivalBenefitOption.Option4)
                {
                    result.Add(1);
                } else if (term == 10)
                {
                    result.Add(5);
                    result.Add(10);
                } else if (term == 15)
                {
                    result.Add(5);
                    result.Add(10);
                    result.Add(15);
                }
            }

            return result;
        }

        /// <summary>
        /// The 50000 threshold is compared against the annual premium, not against Sa. For example,
        /// Sa 550000 under option 1 gives 550000 / 11 = 50000, which takes the else branch.
        /// </summary>
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (SaToAnnualPremium(policyDetail.Sa, policyDetail.SurvivalBenefitOption) < 50000)
            {
                if (policyDetail.Ppt == 5)
                {
                    return Helpers.Commission.Rate1055(policyDetail, calculationOn);
                }

                if (policyDetail.Ppt == 10)
                {
                    return Helpers.Commission.Rate2075(policyDetail, calculationOn);
                }

                if (policyDetail.Ppt == 15)
                {
                    return Helpers.Commission.Rate2575(policyDetail, calculationOn);
                }
            }
            else
            {
                // This is the policy year: completed years since Doc plus one. For example, 4 full
                // years since Doc gives policy year 5.
                var age = TalsaRo.Core.Helpers.Helper.Age(false, policyDetail.Doc, calculationOn) + 1;
                // In policy years 5, 10 and 15 that fall within the payment years, the rate is a
                // flat 0.075 and overrides the table rate. Year 15 applies only when Ppt is 15.
                if (age <= policyDetail.Ppt)
                {
                    switch (age)
                    {
                        case 5:
                        case 10:
                        case 15:
                            return 0.075m;
                    }
                }

                if (policyDetail.Ppt == 5)
                {
                    return Helpers.Commission.Rate1055(policyDetail, calculationOn);
                }

                if (policyDetail.Ppt == 10)
                {
                    return Helpers.Commission.Rate2075(policyDetail, calculationOn);
                }

                if (policyDetail.Ppt == 15)
                {
                    return Helpers.Commission.Rate2575(policyDetail, calculationOn);
                }
            }

            // A Ppt other than 5, 10 or 15, such as 1 for single premium, gets no commission here.
            return 0.0m;
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.Commission.Bonus40(policyDetail, calculationOn);
        }


        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return TalsaRo.Core.Helpers.BackDating.SuggestedDateLeanMonth(policyDetail);
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return TalsaRo.Core.Helpers.BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        }


        /// <summary>
        /// This is the date of the last payout installment. It counts `installments` dates starting
        /// at the maturity date, one every mode period, which is the same sequence ReturnSchedule
        /// and SurvivalAmount walk.
        /// </summary>
        public override DateTime PolicyExpiryDate(PolicyDetail policyDetail)
        {
            var payoutPeriod = PayoutPeriod(policyDetail.Term, policyDetail.Ppt, policyDetail.SurvivalBenefitOption);
            var maturityDate = policyDetail.MaturityDate;
            // The minus one, together with the loop from 0, gives the number of payout dates
            // starting at maturity.
            var installments = Helper.Installments(maturityDate, maturityDate.AddYears(payoutPeriod),
                                   policyDetail.AnnuityMode) - 1;
            var monthsInMode = TalsaRo.Core.Helpers.Helper.MonthsInMode(policyDetail.AnnuityMode);
            // The last index is installments - 1. For example, yearly with 5 installments gives
            // maturity + 4 × 12 months.
            return maturityDate.AddMonths((installments - 1) * monthsInMode);
        }


        protected override IList<string> GetHighlights() => new List<string>
        {
            "Most popular plan which helps in fulfillig many long term and short term financial needs.",
            "Premium to be paid for the full policy term or policyholder's death, whichever is earlier.",
            "The death benefits are sum of 'Sum Assured on Death', Vested Bonus and Final Additional Bonus (if any). 'Sum Assured On Death' is higher of Basic Sum Assured or 7 times of annualised premium. The Death Benefit (as mentioned above) shall not be less than 105% of total premiums paid as on date of death.",
            "Maturity Amount = Sum Assured + Bonus + Final Additional Bonus, if any.",
            "Loan Available.",
            "Accidental Death and Disability Benefit Rider Available.",
        };

        public override string HighlightsImage => "familystate.png";

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail,
            DateTime calculationOn)
        {
            return Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        protected override int SsvApplicableFromYear(PolicyDetail policyDetail) => 2;

        /// <summary>
        /// Yearly, half-yearly and quarterly dues get 30 days. All other modes,
        /// monthly and SSS included, get 15 days.
        /// </summary>
        public override DateTime DueDateAfterGrace(DateTime dueDate, Mode mode)
        {
            return mode == Core.Mode.Yly || mode == Core.Mode.Hly || mode == Core.Mode.Qly
                ? dueDate.AddDays(30)
                : dueDate.AddDays(15);
        }

        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Status.Common914(policyDetail, calculationOn);
        }


        /// <summary>
        /// For regular premium policies, GSV needs at least SsvApplicableFromYear (2) full years
        /// paid. For single premium it is allowed any time from Doc up to, but not including,
        /// maturity.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            bool allowGsv = false;
            if (policyDetail.Ppt > 1)
            {
                if (policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail))
                {
                    allowGsv = true;
                }
            }
            else
            {
                if (calculationOn >= policyDetail.Doc && calculationOn < policyDetail.MaturityDate)
                {
                    allowGsv = true;
                }
            }

            return allowGsv;
        }

        /// <summary>
        /// This returns zero until AgeHalfYear from Doc reaches 3, and the base factor is not
        /// consulted in that case.
        /// </summary>
        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (Helpers.Helper.AgeHalfYear(policyDetail.Doc, calculationOn) < 3)
            {
                return 0m;
            }

            var factor = base.SurrenderValueFactor(policyDetail, calculationOn);
            // If fewer than 3 full years are paid, the base factor is cut to 80%. For example, 30
            // becomes 24.
            if (policyDetail.PremiumPaidInYears < 3)
            {
                factor *= 0.8m;
            }

            return factor;
        }

        public virtual DateTime VestingDate(PolicyDetail policyDetail) => 
            policyDetail.Doc.AddYears(policyDetail.Term); 

        public override bool IsMaturityInstallmentsAvailable => true;

        /// <summary>
        /// A lapsed policy has no cover. A paid-up policy gets the higher of Sa and the maturity
        /// SA, scaled by the share of premiums paid, with no rider cover. Any other status gets the
        /// full figure plus each rider whose term is still running.
        /// </summary>
        protected override long RiskCoverCalculation(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long riskCover = 0;
            var status = Status(policyDetail, calculationOn);
            if (status != PolicyStatus.Lapsed)
            {
                if (status == PolicyStatus.Paidup)
                {
                    var maturitySaPaidup = SaOnMaturity(policyDetail);
                    riskCover = Math.Max(policyDetail.Sa, maturitySaPaidup);

                    // The multiplication comes before the division so that long integer division
                    // does not truncate the ratio to zero. For example, 500000 × 12 / 20 = 300000.
                    riskCover = (riskCover * policyDetail.NoOfPremiumPaid) / policyDetail.TotalNoOfPremiums;
                }
                else
                {
                    var maturitySa = SaOnMaturity(policyDetail);
                    riskCover = Math.Max(policyDetail.Sa, maturitySa);

                    foreach (var riderDetail in policyDetail.Riders)
                    {
                        // Rider cover runs from Doc until Doc plus the rider's own term,
                        // exclusive.
                        if (calculationOn >= policyDetail.Doc &&
                            calculationOn < Helpers.Helper.AddYears(policyDetail.Doc, riderDetail.Term))
                        {
                            riskCover += riderDetail.Rider.RiskCover(policyDetail, riderDetail.Member, calculationOn);
                        }
                    }
                }
            }

            return riskCover;
        }


        public IList<SurvivalBenefitOptionRecord> SurvivalBenefitOptions(PolicyDetail policyDetail)
        {
            return new List<SurvivalBenefitOptionRecord>
            {
                new SurvivalBenefitOptionRecord
                {
                    Id = SurvivalBenefitOption.Option1,
                    Name = "A (Level Income)"
                },
                new SurvivalBenefitOptionRecord
                {
                    Id = SurvivalBenefitOption.Option2,
                    Name = "B (Increasing Income)"
                },
                new SurvivalBenefitOptionRecord
                {
                    Id = SurvivalBenefitOption.Option3,
                    Name = "C (Single Prem - Level Income)"
                },
                new SurvivalBenefitOptionRecord
                {
                    Id = SurvivalBenefitOption.Option4,
                    Name = "D (Single Prem - Enhance Cover)"
                }
            };
        }

        /// <summary>
        /// SurvivalBenefitOptions always lists four options, so this currently always returns
        /// Option1.
        /// </summary>
        public SurvivalBenefitOption DefaultSurvivalBenefitOption(PolicyDetail policyDetail)
        {
            var options = SurvivalBenefitOptions(policyDetail);
            if (options.Count == 1)
            {
                return options[0].Id;
            }

            return SurvivalBenefitOption.Option1;
        }

        public string SurvivalBenefitOptionName(SurvivalBenefitOption id)
        {
            if (id == SurvivalBenefitOption.Option1)
            {
                return "A - Level Income";
            }

            if (id == SurvivalBenefitOption.Option2)
            {
                return "B - Increasing Income";
            }

            if (id == SurvivalBenefitOption.Option3)
            {
                return "C (Single Prem)-Level Income";

            }

            if (id == SurvivalBenefitOption.Option4)
            {
                return "D (Single Prem)-Enhance Cover)";
            }

            return "Not Applicable";
        }

        /// <summary>
        /// Rates are not table driven for this plan, so this is always empty. PremiumRate derives
        /// the rate from Sa instead.
        /// </summary>
        public IList<BasicPremium> BasicPremium(int age, SurvivalBenefitOption option, Gender gender)
        {
            return new List<BasicPremium>();
        }

        /// <summary>
        /// This is the rate per 1000 Sa, and it is only nonzero between Doc and MaxFupPossible. For
        /// options other than 3 it is 1000 / 11 ≈ 90.909. For option 3 it is 1000 / 1.25 = 800.
        /// </summary>
        public override decimal PremiumRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if ((calculationOn >= policyDetail.Doc) &&
                (calculationOn < policyDetail.MaxFupPossible))
            {
                var annualPremium = SaToAnnualPremium(policyDetail.Sa, policyDetail.SurvivalBenefitOption);
                if (annualPremium > decimal.Zero)
                {
                    return annualPremium / policyDetail.Sa * 1000m;
                }
            }

            return 0m;
        }

        /// <summary>
        /// Maturity SA is scaled by the share of premiums paid, and the result is then scaled by a
        /// percentage factor. For example, SaOnMaturity 200000 with 4 of 10 premiums paid and
        /// factor 30 gives 80000 × 30 / 100 = 24000.
        /// </summary>
        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn,
            bool includeFractionYear)
        {
            var sa = SaOnMaturity(policyDetail);
            var paid = (sa / policyDetail.TotalNoOfPremiums) * policyDetail.NoOfPremiumPaid;
            var factor = SurrenderValueFactor(policyDetail, calculationOn);
            return (long)
               Math.Round((paid * factor)/
                          100m);
        }

        /// <summary>
        /// Lists every payout date from maturity onward. The last date, when it equals ExpiryDate,
        /// carries the full SurvivalAmount; every other date carries the plain GIB.
        /// </summary>
        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            var plan = new List<PaymentRecord>();
            var fup = policyDetail.Fup;

            try
            {
                // Fup is set to the furthest possible value so that amounts are computed as if
                // every premium were paid. The caller's Fup is restored in finally, even if a
                // calculation throws.
                policyDetail.Fup = policyDetail.MaxFupPossibleAsPerStopPremium;

                var payoutPeriod = PayoutPeriod(policyDetail.Term, policyDetail.Ppt, policyDetail.SurvivalBenefitOption);
                var maturityDate = policyDetail.MaturityDate;
                var installments = Helper.Installments(maturityDate, maturityDate.AddYears(payoutPeriod),
                                       policyDetail.AnnuityMode) - 1;
                var monthsInMode = TalsaRo.Core.Helpers.Helper.MonthsInMode(policyDetail.AnnuityMode);

                var gibAmount = GibAmount(policyDetail);
                for (var i = 0; i < installments; i++)
                {
                    var date = maturityDate.AddMonths(i * monthsInMode);
                    long amount;
                    if (date == policyDetail.ExpiryDate)
                    {
                        amount = SurvivalAmount(policyDetail, date);
                    }
                    else
                    {
                        amount = gibAmount;
                    }

                    plan.Add(new PaymentRecord(){Date = date, Amount = amount});
                }
            }
            finally
            {
                policyDetail.Fup = fup;
            }

            return plan;
        }

        /// <summary>
        /// Returns the GIB installment when calculationOn falls exactly on a payout date. It adds
        /// the GTB when calculationOn is the final payout date. Any other date gives zero. The
        /// result is then adjusted for lapsed (zero) or paid-up (proportional) status.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var status = policyDetail.Status(calculationOn);

            decimal gibAmount = 0;
            decimal gtbAmount = 0;
            var payoutPeriod = PayoutPeriod(policyDetail.Term, policyDetail.Ppt, policyDetail.SurvivalBenefitOption);
            var maturityDate = policyDetail.MaturityDate;
            var installments = Helper.Installments(maturityDate, maturityDate.AddYears(payoutPeriod),
                                   policyDetail.AnnuityMode) - 1;
            var monthsInMode = TalsaRo.Core.Helpers.Helper.MonthsInMode(policyDetail.AnnuityMode);

            for (var i = 0; i < installments; i++)
            {
                // The date match is exact, so a date off by a day returns no GIB.
                if (calculationOn == maturityDate.AddMonths(i * monthsInMode))
                {
                    gibAmount = GibAmount(policyDetail);
                    break;
                }
            }

            // Option 2 income grows 5% of the base for each completed year since maturity, without
            // compounding. For example, a GIB of 33000 two years after maturity gives 33000 + 3300
            // = 36300.
            if (gibAmount > 0 && policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
            {
                var years = Helper.Age(false, policyDetail.MaturityDate, calculationOn);
                gibAmount = Math.Round(gibAmount + gibAmount * 0.05m * years, 0);
            }

            if (calculationOn == PolicyExpiryDate(policyDetail))
            {
                gtbAmount = GtbAmount(policyDetail);
            }
            
            Int64 survivalAmount;
            if (status == PolicyStatus.Lapsed)
            {
                survivalAmount = 0;
            }
            else if (status == PolicyStatus.Paidup)
            {
                var maturitySa = SaOnMaturity(policyDetail);
                // This is the paid-up share of maturity SA. The decimal division keeps fractions,
                // so 4 of 10 premiums gives a ratio of exactly 0.4.
                var maturitySaPaidup =
                    (maturitySa / policyDetail.TotalNoOfPremiums) * policyDetail.NoOfPremiumPaid;
                survivalAmount = (Int64)
                    Math.Round((gibAmount + gtbAmount) * maturitySaPaidup / maturitySa, 0);
            }
            else
            {
                survivalAmount = (Int64)
                    Math.Round(gibAmount +
                               gtbAmount,
                        0);
            }

            return survivalAmount;
        }

        /// <summary>
        /// SA is fixed at 11 × the annual premium, or at 1.25 × for option 3. For example, Sa
        /// 330000 gives 30000 and Sa 250000 under option 3 gives 200000. AnnualPremiumToSa must
        /// stay the exact inverse.
        /// </summary>
        public decimal SaToAnnualPremium(decimal sa, SurvivalBenefitOption survivalBenefitOption)
        {
            if (survivalBenefitOption == SurvivalBenefitOption.Option3)
            {
                return sa / 1.25m;
            }

            return sa / 11;
        }

        /// <summary>
        /// Inverse of SaToAnnualPremium, rounded to a whole SA. For example, 30000 gives 330000.
        /// </summary>
        public long AnnualPremiumToSa(decimal annualPremium, SurvivalBenefitOption survivalBenefitOption)
        {
            if (survivalBenefitOption == SurvivalBenefitOption.Option3)
            {
                return (long)Math.Round(
                    annualPremium * 1.25m, 0);
            }
            return (long)
                Math.Round(
                    annualPremium * 11, 0);
        }

        /// <summary>
        /// The multiplier is first raised by the high-premium incentive and rounded to 4 places,
        /// and only then applied to the annual premium. For example, option 1, term 10, payment
        /// years 5, age 20 and annual premium 50000 give 6.4688 × 1.007 = 6.5141, and 50000 ×
        /// 6.5141 = 325705.
        /// </summary>
        public long SaOnMaturity(PolicyDetail policyDetail)
        {
            var annualPremium = SaToAnnualPremium(policyDetail.Sa, policyDetail.SurvivalBenefitOption);
            var mbmFactor = MaturityBenefitMultiplier(policyDetail.Term, policyDetail.Ppt, policyDetail.Age,
                                policyDetail.SurvivalBenefitOption);
            var incentive = incentiveForHighPremium(policyDetail.Ppt, annualPremium, policyDetail.SurvivalBenefitOption);
            var factor = Math.Round(mbmFactor * (1 + incentive), 4);
            return (long)Math.Round(annualPremium * factor);
        }

        /// <summary>
        /// Death SA is never below Sa, even when the maturity SA is smaller.
        /// </summary>
        public long SaOnDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Math.Max(policyDetail.Sa, SaOnMaturity(policyDetail));
        }

        public IList<Mode> PayoutModes(PolicyDetail policyDetail) => _payoutModes;


        public Mode DefaultPayoutMode(PolicyDetail policyDetail) => Core.Mode.Yly;

        /// <summary>
        /// Options 1 and 2 pay out over the payment years. Options 3 and 4 pay out over the term.
        /// An unset option gives zero years, and so no payout dates.
        /// </summary>
        public int PayoutPeriod(int term, int ppt, SurvivalBenefitOption option)
        {
            if (option == SurvivalBenefitOption.Option1 || option == SurvivalBenefitOption.Option2)
            {
                return ppt;
            }
            if (option == SurvivalBenefitOption.Option3 || option == SurvivalBenefitOption.Option4)
            {
                return term;
            }

            return 0;
        }

        /// <summary>
        /// This is the high annual premium incentive, applied as (1 + incentive) to the GIB, GTB
        /// and maturity factors. Bands are inclusive at both ends. An annual premium between bands,
        /// such as 74500, matches none and gets zero, as does anything below the lowest band.
        /// </summary>
        private decimal incentiveForHighPremium(int ppt, decimal annualPremium, SurvivalBenefitOption option)
        {
            if (option == SurvivalBenefitOption.Option1 || option == SurvivalBenefitOption.Option2)
            {
                if (ppt == 5)
                {
                    var ap = annualPremium;
                    if (ap >= 50000 && ap <= 74000)
                    {
                        return 0.007m;
                    }

                    var ap2 = annualPremium;
                    if (ap2 >= 75000 && ap2 <= 99000)
                    {
                        return 0.014m;
                    }

                    var ap3 = annualPremium;
                    if (ap3 >= 100000 && ap3 <= 199000)
                    {
                        return 0.017m;
                    }

                    if (ap >= 200000)
                    {
                        return 0.022m;
                    }
                }
                else if (ppt == 10)
                {
                    var ap = annualPremium;
                    if (ap >= 50000 && ap <= 74000)
                    {
                        return 0.003m;
                    }

                    var ap2 = annualPremium;
                    if (ap2 >= 75000 && ap2 <= 99000)
                    {
                        return 0.014m;
                    }

                    var ap3 = annualPremium;
                    if (ap3 >= 100000 && ap3 <= 199000)
                    {
                        return 0.017m;
                    }

                    if (ap >= 200000)
                    {
                        return 0.022m;
                    }
                }
                else if (ppt == 15)
                {
                    var ap = annualPremium;
                    if (ap >= 50000 && ap <= 74000)
                    {
                        return 0.002m;
                    }

                    var ap2 = annualPremium;
                    if (ap2 >= 75000 && ap2 <= 99000)
                    {
                        return 0.012m;
                    }

                    var ap3 = annualPremium;
                    if (ap3 >= 100000 && ap3 <= 199000)
                    {
                        return 0.017m;
                    }

                    if (ap >= 200000)
                    {
                        return 0.022m;
                    }
                }
            }
            else if (option == SurvivalBenefitOption.Option3 || option == SurvivalBenefitOption.Option4)
            {
                var ap = annualPremium;
                if (ap >= 300000 && ap <= 499000)
                {
                    return 0.005m;
                }

                var ap2 = annualPremium;
                if (ap2 >= 500000 && ap2 <= 999000)
                {
                    return 0.0125m;
                }

                var ap3 = annualPremium;
                if (ap3 >= 1000000 && ap3 <= 2499000)
                {
                    return 0.02m;
                }

                if (ap >= 2500000)
                {
                    return 0.025m;
                }
            }

            return decimal.Zero;
        }

        /// <summary>
        /// GIB = annual premium × (GIB factor × (1 + incentive), rounded to 4 places) × payout-mode
        /// factor. For example, annual premium 30000, option 1, term 10, payment years 5 and
        /// half-yearly payout give 30000 × 1.1 × 0.505 = 16665 per installment.
        /// </summary>
        public long GibAmount(PolicyDetail policyDetail)
        {
            var annualPremium = SaToAnnualPremium(policyDetail.Sa,
                                    policyDetail.SurvivalBenefitOption);
            var gibFactor = GibFactor(policyDetail.Term, policyDetail.Ppt,
                                policyDetail.SurvivalBenefitOption);
            var incentive = incentiveForHighPremium(policyDetail.Ppt, annualPremium,
                                              policyDetail.SurvivalBenefitOption);
            var factor = Math.Round(gibFactor * (1 + incentive), 4);
            return (long)Math.Round(
                annualPremium * factor * GibmodalFactor(policyDetail.AnnuityMode));
        }

        /// <summary>
        /// GTB uses the same pattern as GibAmount but with the age-dependent GTB table and the GTB
        /// modal factor. For example, annual premium 30000 with factor 2.0520 gives 61560 on yearly
        /// payout.
        /// </summary>
        public long GtbAmount(PolicyDetail policyDetail)
        {
            var gtbFactor = GtbFactor(policyDetail.Term, policyDetail.Ppt, policyDetail.Age,
                                policyDetail.SurvivalBenefitOption);

            var annualPremium = SaToAnnualPremium(policyDetail.Sa,
                                    policyDetail.SurvivalBenefitOption);
            var incentive = incentiveForHighPremium(policyDetail.Ppt, annualPremium,
                                              policyDetail.SurvivalBenefitOption);
            var factor = Math.Round(gtbFactor * (1 + incentive), 4);
            return (long)Math.Round(
                annualPremium * factor * GtbmodalFactor(policyDetail.AnnuityMode));
        }

        /// <summary>
        /// This factor is the share of the yearly GIB paid per installment. For example,
        /// half-yearly pays 0.505 of the yearly amount twice. A mode not listed gives zero income.
        /// </summary>
        private decimal GibmodalFactor(Mode payoutMode)
        {
            switch (payoutMode)
            {
                case Core.Mode.Yly:
                    return 1.0000m;
                case Core.Mode.Hly:
                    return 0.5050m;
                case Core.Mode.Qly:
                    return 0.2537m;
                case Core.Mode.Mly:
                    return 0.0850m;
                case Core.Mode.MlyECS:
                    return 0.0850m;
                case Core.Mode.SSS:
                    return 0.0850m;
            }

            return 0;
        }

        /// <summary>
        /// Unlike GibmodalFactor, these are multipliers above 1 on the single terminal benefit. A
        /// mode not listed gives zero.
        /// </summary>
        private decimal GtbmodalFactor(Mode payoutMode)
        {
            switch (payoutMode)
            {
                case Core.Mode.Yly:
                    return 1.0000m;
                case Core.Mode.Hly:
                    return 1.020m;
                case Core.Mode.Qly:
                    return 1.035m;
                case Core.Mode.Mly:
                    return 1.045m;
                case Core.Mode.MlyECS:
                    return 1.045m;
                case Core.Mode.SSS:
                    return 1.045m;
            }

            return 0;
        }


        /// <summary>
        /// The maturity multiplier is a multiple of the annual premium. Any option, term and
        /// payment year combination without a table gives zero, and so does an age outside a
        /// table's range.
        /// </summary>
        private decimal MaturityBenefitMultiplier(int term, int ppt, int age, SurvivalBenefitOption option)
        {
            if (option == SurvivalBenefitOption.Option1)
            {
                if (term == 10)
                {
                    if (ppt == 5)
                    {
                        return Mbm_option1_10_5(age);
                    }

                    if (ppt == 10)
                    {
                        return Mbm_option1_10_10(age);
                    }
                }
                else if (term == 15)
                {
                    if (ppt == 5)
                    {
                        return Mbm_option1_15_5(age);
                    }

                    if (ppt == 10)
                    {
                        return Mbm_option1_15_10(age);
                    }

                    if (ppt == 15)
                    {
                        return Mbm_option1_15_15(age);
                    }
                }
            }
            else if (option == SurvivalBenefitOption.Option2)
            {
                if (term == 10)
                {
                    if (ppt == 5)
                    {
                        return Mbm_option2_10_5(age);
                    }

                    if (ppt == 10)
                    {
                        return Mbm_option2_10_10(age);
                    }
                }
                else if (term == 15)
                {
                    if (ppt == 5)
                    {
                        return Mbm_option2_15_5(age);
                    }

                    if (ppt == 10)
                    {
                        return Mbm_option2_15_10(age);
                    }

                    if (ppt == 15)
                    {
                        return Mbm_option2_15_15(age);
                    }
                }
            }
            else if (option == SurvivalBenefitOption.Option3)
            {
                if (term == 5)
                {
                    return Mbm_option3_5(age);
                }

                if (term == 10)
                {
                    return Mbm_option3_10(age);
                }

                if (term == 15)
                {
                    return Mbm_option3_15(age);
                }
            }
            else if (option == SurvivalBenefitOption.Option4)
            {
                if (term == 5)
                {
                    return Mbm_option4_5(age);
                }

                if (term == 10)
                {
                    return Mbm_option4_10(age);
                }

                if (term == 15)
                {
                    return Mbm_option4_15(age);
                }
            }

            return decimal.Zero;
        }

        /// <summary>
        /// Options 1 and 2 with term 10, or with term 15 and payment years 5, use Sa itself. Longer
        /// payment years use 14× or 18× the annual premium. For example, an annual premium of 30000
        /// with 10 years gives 420000.
        /// </summary>
        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1 ||
                policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
            {
                if (policyDetail.Term == 10)
                {
                    return policyDetail.Sa;
                }

                if (policyDetail.Term == 15)
                {
                    if (policyDetail.Ppt == 5)
                    {
                        return policyDetail.Sa;
                    }

                    if (policyDetail.Ppt == 10)
                    {
                        return SaToAnnualPremium(policyDetail.Sa, policyDetail.SurvivalBenefitOption) *
                               14;
                    }

                    if (policyDetail.Ppt == 15)
                    {
                        return SaToAnnualPremium(policyDetail.Sa, policyDetail.SurvivalBenefitOption) *
                               18;
                    }
                }
            } else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option3)
            {
                // Ppt() only offers 1 for option 3, so none of these branches match and it falls
                // through to 0.
                var annualPremium = SaToAnnualPremium(policyDetail.Sa, policyDetail.SurvivalBenefitOption);
                if (policyDetail.Ppt == 5)
                {
                    return annualPremium * 1.25m - annualPremium;
                }
                
                if (policyDetail.Ppt == 10)
                {
                    return annualPremium * 1.5m - annualPremium;
                }
                
                if (policyDetail.Ppt == 15)
                {
                    return annualPremium * 2m - annualPremium;
                }
            } else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option4)
            {
                var annualPremium = SaToAnnualPremium(policyDetail.Sa, policyDetail.SurvivalBenefitOption);
                // This equals 10 × the annual premium. For example, Sa 2200000 gives 200000 × 10 =
                // 2000000.
                return annualPremium * 11 - annualPremium;
            }

            return 0;
        }

        public override long Maturity2Sa(PolicyDetail policyDetail, long maturity,
            out long newMaturity)
        {
            return Helpers.ReverseCalculation
               .Maturity2SaForDhanSanchay(
                policyDetail, maturity,
                out newMaturity);
        }

        /// <summary>
        /// For young entrants, risk starts later than Doc. Ages up to 6 start two years after Doc,
        /// less a day. Age 7 starts at Doc + (8 − 7) = 1 year, less a day. Age 8 and above start at
        /// Doc.
        /// </summary>
        public override DateTime RiskStartDate(PolicyDetail policyDetail)
        {
            var age = policyDetail.Age;
            if (age <= 6)
            {
                var riskStartDate = policyDetail.Doc;
                riskStartDate = riskStartDate.AddYears(2);
                return riskStartDate.AddDays(-1);
            }

            if (age < 8)
            {
                var riskStartDate = policyDetail.Doc;
                riskStartDate = riskStartDate.AddYears(8 - age);
                return riskStartDate.AddDays(-1);
            }

            return policyDetail.Doc;
        }

        /// <summary>
        /// Before risk starts, cover equals the premiums scheduled up to the earlier of Fup and
        /// calculationOn. A policy with no Plan gives zero.
        /// </summary>
        public override long RiskCoverBeforeRiskDate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var paid = 0;
            var lastDate = new DateTime(Math.Min(policyDetail.Fup.Ticks, calculationOn.Ticks));
            if (policyDetail.Plan != null)
            {
                var plan = policyDetail.Plan.PaymentSchedule(policyDetail, true, true);
                foreach (var pr in plan)
                {
                    if (pr.Date <= lastDate)
                    {
                        // Each amount is truncated to int before adding.
                        paid += (int) pr.Amount;
                    }
                }
            }

            return paid;
        }

        /// <summary>
        /// Selects the GTB age table, which is a multiple of the annual premium. Any combination or
        /// age not covered gives zero, and so does any option the code does not handle.
        /// </summary>
        private decimal GtbFactor(int term, int ppt, int age, SurvivalBenefitOption option)
        {
            if (option == SurvivalBenefitOption.Option1)
            {
                if (term == 10)
                {
                    if (ppt == 5)
                    {
                        return Gtb_Option1_10_5(age);
                    }

                    if (ppt == 10)
                    {
                        return Gtb_Option1_10_10(age);
                    }
                }
                else if (term == 15)
                {
                    if (ppt == 5)
                    {
                        return Gtb_Option1_15_5(age);
                    }

                    if (ppt == 10)
                    {
                        return Gtb_Option1_15_10(age);
                    }

                    if (ppt == 15)
                    {
                        return Gtb_Option1_15_15(age);
                    }
                }
            }
            else if (option == SurvivalBenefitOption.Option2)
            {
                if (term == 10)
                {
                    if (ppt == 5)
                    {
                        return Gtb_Option2_10_5(age);
                    }

                    if (ppt == 10)
                    {
                        return Gtb_Option2_10_10(age);
                    }
                }
                else if (term == 15)
                {
                    if (ppt == 5)
                    {
                        return Gtb_Option2_15_5(age);
                    }

                    if (ppt == 10)
                    {
                        return Gtb_Option2_15_10(age);
                    }

                    if (ppt == 15)
                    {
                        return Gtb_Option2_15_15(age);
                    }
                }
            }
            else if (option == SurvivalBenefitOption.Option3)
            {
                if (term == 5)
                {
                    return Gtb_Option3_5_1(age);
                }

                if (term == 10)
                {
                    return Gtb_Option3_10_1(age);
                }

                if (term == 15)
                {
                    return Gtb_Option3_15_1(age);
                }
            }
            else if (option == SurvivalBenefitOption.Option4)
            {
                if (term == 5)
                {
                    return Gtb_Option4_5_1(age);
                }

                if (term == 10)
                {
                    return Gtb_Option4_10_1(age);
                }

                if (term == 15)
                {
                    return Gtb_Option4_15_1(age);
                }
            }

            return decimal.Zero;
        }


        

        /// <summary>
        /// Tables for options 1 and 2 with term 10 start at age 8. That matches Ppt's age + term ≤
        /// 80 only in part; here the lower bound comes from the table itself.
        /// </summary>
        private decimal Gtb_Option1_10_5(int age)
        {
            switch (age)
            {
                case 8:
                    return 2.0520m;
                case 9:
                    return 2.0414m;
                case 10:
                    return 2.0299m;
                case 11:
                    return 2.0183m;
                case 12:
                    return 2.0071m;
                case 13:
                    return 1.9969m;
                case 14:
                    return 1.9881m;
                case 15:
                    return 1.9809m;
                case 16:
                    return 1.9753m;
                case 17:
                    return 1.9713m;
                case 18:
                    return 1.9686m;
                case 19:
                    return 1.9669m;
                case 20:
                    return 1.9659m;
                case 21:
                    return 1.9652m;
                case 22:
                    return 1.9646m;
                case 23:
                    return 1.9637m;
                case 24:
                    return 1.9623m;
                case 25:
                    return 1.9603m;
                case 26:
                    return 1.9574m;
                case 27:
                    return 1.9535m;
                case 28:
                    return 1.9484m;
                case 29:
                    return 1.9420m;
                case 30:
                    return 1.9343m;
                case 31:
                    return 1.9252m;
                case 32:
                    return 1.9144m;
                case 33:
                    return 1.9020m;
                case 34:
                    return 1.8877m;
                case 35:
                    return 1.8713m;
                case 36:
                    return 1.8526m;
                case 37:
                    return 1.8312m;
                case 38:
                    return 1.8066m;
                case 39:
                    return 1.7784m;
                case 40:
                    return 1.7459m;
                case 41:
                    return 1.7084m;
                case 42:
                    return 1.6653m;
                case 43:
                    return 1.6157m;
                case 44:
                    return 1.5589m;
                case 45:
                    return 1.4944m;
                case 46:
                    return 1.4216m;
                case 47:
                    return 1.3404m;
                case 48:
                    return 1.2506m;
                case 49:
                    return 1.1524m;
                case 50:
                    return 1.0464m;
            }

            return decimal.Zero;
        }

        private decimal Gtb_Option1_10_10(int age)
        {
            switch (age)
            {
                case 8:
                    return 2.1512m;
                case 9:
                    return 2.1381m;
                case 10:
                    return 2.1235m;
                case 11:
                    return 2.1083m;
                case 12:
                    return 2.0934m;
                case 13:
                    return 2.0796m;
                case 14:
                    return 2.0676m;
                case 15:
                    return 2.0577m;
                case 16:
                    return 2.0499m;
                case 17:
                    return 2.0443m;
                case 18:
                    return 2.0406m;
                case 19:
                    return 2.0383m;
                case 20:
                    return 2.0372m;
                case 21:
                    return 2.0367m;
                case 22:
                    return 2.0365m;
                case 23:
                    return 2.0361m;
                case 24:
                    return 2.0354m;
                case 25:
                    return 2.0339m;
                case 26:
                    return 2.0315m;
                case 27:
                    return 2.0280m;
                case 28:
                    return 2.0233m;
                case 29:
                    return 2.0172m;
                case 30:
                    return 2.0095m;
                case 31:
                    return 2.0002m;
                case 32:
                    return 1.9893m;
                case 33:
                    return 1.9765m;
                case 34:
                    return 1.9618m;
                case 35:
                    return 1.9450m;
                case 36:
                    return 1.9260m;
                case 37:
                    return 1.9043m;
                case 38:
                    return 1.8798m;
                case 39:
                    return 1.8520m;
                case 40:
                    return 1.8202m;
                case 41:
                    return 1.7839m;
                case 42:
                    return 1.7422m;
                case 43:
                    return 1.6943m;
                case 44:
                    return 1.6394m;
                case 45:
                    return 1.5768m;
                case 46:
                    return 1.5060m;
                case 47:
                    return 1.4248m;
                case 48:
                    return 1.3280m;
                case 49:
                    return 1.2206m;
                case 50:
                    return 1.1032m;
            }

            return decimal.Zero;
        }

        private decimal Gtb_Option1_15_5(int age)
        {
            switch (age)
            {
                case 3:
                    return 2.9014m;
                case 4:
                    return 2.8958m;
                case 5:
                    return 2.8879m;
                case 6:
                    return 2.8785m;
                case 7:
                    return 2.8625m;
                case 8:
                    return 2.8438m;
                case 9:
                    return 2.8292m;
                case 10:
                    return 2.8138m;
                case 11:
                    return 2.7984m;
                case 12:
                    return 2.7836m;
                case 13:
                    return 2.7702m;
                case 14:
                    return 2.7585m;
                case 15:
                    return 2.7489m;
                case 16:
                    return 2.7413m;
                case 17:
                    return 2.7356m;
                case 18:
                    return 2.7314m;
                case 19:
                    return 2.7284m;
                case 20:
                    return 2.7260m;
                case 21:
                    return 2.7238m;
                case 22:
                    return 2.7214m;
                case 23:
                    return 2.7184m;
                case 24:
                    return 2.7144m;
                case 25:
                    return 2.7092m;
                case 26:
                    return 2.7025m;
                case 27:
                    return 2.6940m;
                case 28:
                    return 2.6836m;
                case 29:
                    return 2.6710m;
                case 30:
                    return 2.6561m;
                case 31:
                    return 2.6384m;
                case 32:
                    return 2.6178m;
                case 33:
                    return 2.5940m;
                case 34:
                    return 2.5663m;
                case 35:
                    return 2.5344m;
                case 36:
                    return 2.4977m;
                case 37:
                    return 2.4554m;
                case 38:
                    return 2.4069m;
                case 39:
                    return 2.3514m;
                case 40:
                    return 2.2881m;
                case 41:
                    return 2.2159m;
                case 42:
                    return 2.1341m;
                case 43:
                    return 2.0417m;
                case 44:
                    return 1.9378m;
                case 45:
                    return 1.8214m;
                case 46:
                    return 1.6917m;
                case 47:
                    return 1.5481m;
                case 48:
                    return 1.3900m;
                case 49:
                    return 1.2168m;
                case 50:
                    return 1.0280m;
            }

            return decimal.Zero;
        }

        private decimal Gtb_Option1_15_10(int age)
        {
            switch (age)
            {
                case 3:
                    return 4.1061m;
                case 4:
                    return 4.1003m;
                case 5:
                    return 4.0893m;
                case 6:
                    return 4.0745m;
                case 7:
                    return 4.0467m;
                case 8:
                    return 4.0132m;
                case 9:
                    return 3.9865m;
                case 10:
                    return 3.9579m;
                case 11:
                    return 3.9289m;
                case 12:
                    return 3.9011m;
                case 13:
                    return 3.8759m;
                case 14:
                    return 3.8542m;
                case 15:
                    return 3.8365m;
                case 16:
                    return 3.8228m;
                case 17:
                    return 3.8130m;
                case 18:
                    return 3.8063m;
                case 19:
                    return 3.8021m;
                case 20:
                    return 3.7996m;
                case 21:
                    return 3.7979m;
                case 22:
                    return 3.7963m;
                case 23:
                    return 3.7941m;
                case 24:
                    return 3.7908m;
                case 25:
                    return 3.7857m;
                case 26:
                    return 3.7785m;
                case 27:
                    return 3.7688m;
                case 28:
                    return 3.7564m;
                case 29:
                    return 3.7409m;
                case 30:
                    return 3.7221m;
                case 31:
                    return 3.6998m;
                case 32:
                    return 3.6737m;
                case 33:
                    return 3.6437m;
                case 34:
                    return 3.6092m;
                case 35:
                    return 3.5699m;
                case 36:
                    return 3.5251m;
                case 37:
                    return 3.4742m;
                case 38:
                    return 3.4165m;
                case 39:
                    return 3.3508m;
                case 40:
                    return 3.2762m;
                case 41:
                    return 3.1914m;
                case 42:
                    return 3.0952m;
                case 43:
                    return 2.9864m;
                case 44:
                    return 2.8640m;
                case 45:
                    return 2.7273m;
                case 46:
                    return 2.5762m;
                case 47:
                    return 2.4108m;
                case 48:
                    return 2.2320m;
                case 49:
                    return 2.0412m;
                case 50:
                    return 1.8400m;
            }

            return decimal.Zero;
        }

        private decimal Gtb_Option1_15_15(int age)
        {
            switch (age)
            {
                case 3:
                    return 5.7272m;
                case 4:
                    return 5.7109m;
                case 5:
                    return 5.6851m;
                case 6:
                    return 5.6526m;
                case 7:
                    return 5.5977m;
                case 8:
                    return 5.5340m;
                case 9:
                    return 5.4825m;
                case 10:
                    return 5.4287m;
                case 11:
                    return 5.3751m;
                case 12:
                    return 5.3245m;
                case 13:
                    return 5.2792m;
                case 14:
                    return 5.2405m;
                case 15:
                    return 5.2093m;
                case 16:
                    return 5.1854m;
                case 17:
                    return 5.1680m;
                case 18:
                    return 5.1561m;
                case 19:
                    return 5.1483m;
                case 20:
                    return 5.1431m;
                case 21:
                    return 5.1388m;
                case 22:
                    return 5.1342m;
                case 23:
                    return 5.1279m;
                case 24:
                    return 5.1189m;
                case 25:
                    return 5.1062m;
                case 26:
                    return 5.0891m;
                case 27:
                    return 5.0668m;
                case 28:
                    return 5.0389m;
                case 29:
                    return 5.0047m;
                case 30:
                    return 4.9638m;
                case 31:
                    return 4.9157m;
                case 32:
                    return 4.8598m;
                case 33:
                    return 4.7956m;
                case 34:
                    return 4.7219m;
                case 35:
                    return 4.6379m;
                case 36:
                    return 4.5420m;
                case 37:
                    return 4.4329m;
                case 38:
                    return 4.3087m;
                case 39:
                    return 4.1673m;
                case 40:
                    return 4.0068m;
                case 41:
                    return 3.8247m;
                case 42:
                    return 3.6190m;
                case 43:
                    return 3.3880m;
                case 44:
                    return 3.1302m;
                case 45:
                    return 2.8449m;
                case 46:
                    return 2.5324m;
                case 47:
                    return 2.1935m;
                case 48:
                    return 1.8301m;
                case 49:
                    return 1.4448m;
                case 50:
                    return 1.0405m;
            }

            return decimal.Zero;
        }


        private decimal Gtb_Option2_10_5(int age)
        {
            switch (age)
            {
                case 8:
                    return 2.0848m;
                case 9:
                    return 2.0742m;
                case 10:
                    return 2.0627m;
                case 11:
                    return 2.0511m;
                case 12:
                    return 2.0399m;
                case 13:
                    return 2.0297m;
                case 14:
                    return 2.0209m;
                case 15:
                    return 2.0137m;
                case 16:
                    return 2.0081m;
                case 17:
                    return 2.0041m;
                case 18:
                    return 2.0014m;
                case 19:
                    return 1.9997m;
                case 20:
                    return 1.9986m;
                case 21:
                    return 1.9980m;
                case 22:
                    return 1.9974m;
                case 23:
                    return 1.9965m;
                case 24:
                    return 1.9951m;
                case 25:
                    return 1.9931m;
                case 26:
                    return 1.9902m;
                case 27:
                    return 1.9862m;
                case 28:
                    return 1.9812m;
                case 29:
                    return 1.9748m;
                case 30:
                    return 1.9671m;
                case 31:
                    return 1.9580m;
                case 32:
                    return 1.9472m;
                case 33:
                    return 1.9348m;
                case 34:
                    return 1.9205m;
                case 35:
                    return 1.9041m;
                case 36:
                    return 1.8854m;
                case 37:
                    return 1.8640m;
                case 38:
                    return 1.8394m;
                case 39:
                    return 1.8112m;
                case 40:
                    return 1.7787m;
                case 41:
                    return 1.7412m;
                case 42:
                    return 1.6981m;
                case 43:
                    return 1.6485m;
                case 44:
                    return 1.5917m;
                case 45:
                    return 1.5272m;
                case 46:
                    return 1.4544m;
                case 47:
                    return 1.3732m;
                case 48:
                    return 1.2834m;
                case 49:
                    return 1.1852m;
                case 50:
                    return 1.0792m;
            }

            return decimal.Zero;
        }

        private decimal Gtb_Option2_10_10(int age)
        {
            switch (age)
            {
                case 8:
                    return 2.6454m;
                case 9:
                    return 2.6324m;
                case 10:
                    return 2.6178m;
                case 11:
                    return 2.6026m;
                case 12:
                    return 2.5878m;
                case 13:
                    return 2.5740m;
                case 14:
                    return 2.5620m;
                case 15:
                    return 2.5520m;
                case 16:
                    return 2.5443m;
                case 17:
                    return 2.5387m;
                case 18:
                    return 2.5350m;
                case 19:
                    return 2.5327m;
                case 20:
                    return 2.5316m;
                case 21:
                    return 2.5311m;
                case 22:
                    return 2.5309m;
                case 23:
                    return 2.5305m;
                case 24:
                    return 2.5298m;
                case 25:
                    return 2.5283m;
                case 26:
                    return 2.5259m;
                case 27:
                    return 2.5225m;
                case 28:
                    return 2.5178m;
                case 29:
                    return 2.5116m;
                case 30:
                    return 2.5040m;
                case 31:
                    return 2.4948m;
                case 32:
                    return 2.4838m;
                case 33:
                    return 2.4711m;
                case 34:
                    return 2.4564m;
                case 35:
                    return 2.4397m;
                case 36:
                    return 2.4206m;
                case 37:
                    return 2.3990m;
                case 38:
                    return 2.3746m;
                case 39:
                    return 2.3468m;
                case 40:
                    return 2.3151m;
                case 41:
                    return 2.2789m;
                case 42:
                    return 2.2373m;
                case 43:
                    return 2.1895m;
                case 44:
                    return 2.1347m;
                case 45:
                    return 2.0722m;
                case 46:
                    return 2.0016m;
                case 47:
                    return 1.9189m;
                case 48:
                    return 1.8221m;
                case 49:
                    return 1.7148m;
                case 50:
                    return 1.5973m;
            }

            return decimal.Zero;
        }

        private decimal Gtb_Option2_15_5(int age)
        {
            switch (age)
            {
                case 3:
                    return 3.0782m;
                case 4:
                    return 3.0727m;
                case 5:
                    return 3.0648m;
                case 6:
                    return 3.0553m;
                case 7:
                    return 3.0394m;
                case 8:
                    return 3.0206m;
                case 9:
                    return 3.0060m;
                case 10:
                    return 2.9907m;
                case 11:
                    return 2.9752m;
                case 12:
                    return 2.9604m;
                case 13:
                    return 2.9470m;
                case 14:
                    return 2.9353m;
                case 15:
                    return 2.9257m;
                case 16:
                    return 2.9182m;
                case 17:
                    return 2.9125m;
                case 18:
                    return 2.9083m;
                case 19:
                    return 2.9052m;
                case 20:
                    return 2.9028m;
                case 21:
                    return 2.9006m;
                case 22:
                    return 2.8982m;
                case 23:
                    return 2.8952m;
                case 24:
                    return 2.8912m;
                case 25:
                    return 2.8860m;
                case 26:
                    return 2.8793m;
                case 27:
                    return 2.8709m;
                case 28:
                    return 2.8605m;
                case 29:
                    return 2.8479m;
                case 30:
                    return 2.8329m;
                case 31:
                    return 2.8153m;
                case 32:
                    return 2.7947m;
                case 33:
                    return 2.7708m;
                case 34:
                    return 2.7431m;
                case 35:
                    return 2.7113m;
                case 36:
                    return 2.6745m;
                case 37:
                    return 2.6323m;
                case 38:
                    return 2.5838m;
                case 39:
                    return 2.5283m;
                case 40:
                    return 2.4649m;
                case 41:
                    return 2.3928m;
                case 42:
                    return 2.3110m;
                case 43:
                    return 2.2186m;
                case 44:
                    return 2.1146m;
                case 45:
                    return 1.9982m;
                case 46:
                    return 1.8686m;
                case 47:
                    return 1.7250m;
                case 48:
                    return 1.5668m;
                case 49:
                    return 1.3936m;
                case 50:
                    return 1.2049m;
            }

            return decimal.Zero;
        }

        private decimal Gtb_Option2_15_10(int age)
        {
            switch (age)
            {
                case 3:
                    return 4.5710m;
                case 4:
                    return 4.5652m;
                case 5:
                    return 4.5543m;
                case 6:
                    return 4.5395m;
                case 7:
                    return 4.5118m;
                case 8:
                    return 4.4784m;
                case 9:
                    return 4.4518m;
                case 10:
                    return 4.4232m;
                case 11:
                    return 4.3943m;
                case 12:
                    return 4.3666m;
                case 13:
                    return 4.3414m;
                case 14:
                    return 4.3197m;
                case 15:
                    return 4.3021m;
                case 16:
                    return 4.2885m;
                case 17:
                    return 4.2786m;
                case 18:
                    return 4.2719m;
                case 19:
                    return 4.2678m;
                case 20:
                    return 4.2653m;
                case 21:
                    return 4.2636m;
                case 22:
                    return 4.2621m;
                case 23:
                    return 4.2599m;
                case 24:
                    return 4.2566m;
                case 25:
                    return 4.2515m;
                case 26:
                    return 4.2444m;
                case 27:
                    return 4.2348m;
                case 28:
                    return 4.2224m;
                case 29:
                    return 4.2070m;
                case 30:
                    return 4.1883m;
                case 31:
                    return 4.1661m;
                case 32:
                    return 4.1402m;
                case 33:
                    return 4.1103m;
                case 34:
                    return 4.0760m;
                case 35:
                    return 4.0369m;
                case 36:
                    return 3.9923m;
                case 37:
                    return 3.9418m;
                case 38:
                    return 3.8843m;
                case 39:
                    return 3.8190m;
                case 40:
                    return 3.7447m;
                case 41:
                    return 3.6603m;
                case 42:
                    return 3.5645m;
                case 43:
                    return 3.4562m;
                case 44:
                    return 3.3343m;
                case 45:
                    return 3.1982m;
                case 46:
                    return 3.0477m;
                case 47:
                    return 2.8829m;
                case 48:
                    return 2.7048m;
                case 49:
                    return 2.5146m;
                case 50:
                    return 2.3141m;
            }

            return decimal.Zero;
        }

        private decimal Gtb_Option2_15_15(int age)
        {
            switch (age)
            {
                case 3:
                    return 4.8081m;
                case 4:
                    return 4.7920m;
                case 5:
                    return 4.7663m;
                case 6:
                    return 4.7339m;
                case 7:
                    return 4.6793m;
                case 8:
                    return 4.6157m;
                case 9:
                    return 4.5645m;
                case 10:
                    return 4.5107m;
                case 11:
                    return 4.4573m;
                case 12:
                    return 4.4069m;
                case 13:
                    return 4.3616m;
                case 14:
                    return 4.3231m;
                case 15:
                    return 4.2919m;
                case 16:
                    return 4.2681m;
                case 17:
                    return 4.2508m;
                case 18:
                    return 4.2389m;
                case 19:
                    return 4.2312m;
                case 20:
                    return 4.2260m;
                case 21:
                    return 4.2218m;
                case 22:
                    return 4.2172m;
                case 23:
                    return 4.2110m;
                case 24:
                    return 4.2020m;
                case 25:
                    return 4.1894m;
                case 26:
                    return 4.1724m;
                case 27:
                    return 4.1503m;
                case 28:
                    return 4.1225m;
                case 29:
                    return 4.0885m;
                case 30:
                    return 4.0478m;
                case 31:
                    return 4.0000m;
                case 32:
                    return 3.9444m;
                case 33:
                    return 3.8805m;
                case 34:
                    return 3.8072m;
                case 35:
                    return 3.7236m;
                case 36:
                    return 3.6283m;
                case 37:
                    return 3.5198m;
                case 38:
                    return 3.3962m;
                case 39:
                    return 3.2556m;
                case 40:
                    return 3.0958m;
                case 41:
                    return 2.9147m;
                case 42:
                    return 2.7100m;
                case 43:
                    return 2.4800m;
                case 44:
                    return 2.2234m;
                case 45:
                    return 1.9393m;
                case 46:
                    return 1.6281m;
                case 47:
                    return 1.2906m;
                case 48:
                    return 0.9287m;
                case 49:
                    return 0.5449m;
                case 50:
                    return 0.1421m;
            }

            return decimal.Zero;
        }


        /// <summary>
        /// Single premium tables run to the maximum entry age of 65 for terms 5 to 15, while option
        /// 4 tables stop at 40.
        /// </summary>
        private decimal Gtb_Option3_5_1(int age)
        {
            switch (age)
            {
                case 13:
                    return 0.1631m;
                case 14:
                    return 0.1630m;
                case 15:
                    return 0.1629m;
                case 16:
                    return 0.1628m;
                case 17:
                    return 0.1627m;
                case 18:
                    return 0.1627m;
                case 19:
                    return 0.1627m;
                case 20:
                    return 0.1627m;
                case 21:
                    return 0.1627m;
                case 22:
                    return 0.1627m;
                case 23:
                    return 0.1627m;
                case 24:
                    return 0.1627m;
                case 25:
                    return 0.1627m;
                case 26:
                    return 0.1627m;
                case 27:
                    return 0.1626m;
                case 28:
                    return 0.1626m;
                case 29:
                    return 0.1626m;
                case 30:
                    return 0.1626m;
                case 31:
                    return 0.1625m;
                case 32:
                    return 0.1625m;
                case 33:
                    return 0.1624m;
                case 34:
                    return 0.1623m;
                case 35:
                    return 0.1622m;
                case 36:
                    return 0.1621m;
                case 37:
                    return 0.1620m;
                case 38:
                    return 0.1619m;
                case 39:
                    return 0.1617m;
                case 40:
                    return 0.1615m;
                case 41:
                    return 0.1613m;
                case 42:
                    return 0.1611m;
                case 43:
                    return 0.1609m;
                case 44:
                    return 0.1606m;
                case 45:
                    return 0.1602m;
                case 46:
                    return 0.1598m;
                case 47:
                    return 0.1593m;
                case 48:
                    return 0.1588m;
                case 49:
                    return 0.1582m;
                case 50:
                    return 0.1575m;
                case 51:
                    return 0.1567m;
                case 52:
                    return 0.1559m;
                case 53:
                    return 0.1550m;
                case 54:
                    return 0.1541m;
                case 55:
                    return 0.1531m;
                case 56:
                    return 0.1521m;
                case 57:
                    return 0.1511m;
                case 58:
                    return 0.1501m;
                case 59:
                    return 0.1490m;
                case 60:
                    return 0.1478m;
                case 61:
                    return 0.1466m;
                case 62:
                    return 0.1452m;
                case 63:
                    return 0.1437m;
                case 64:
                    return 0.1419m;
                case 65:
                    return 0.1400m;
            }

            return decimal.Zero;
        }


        private decimal Gtb_Option3_10_1(int age)
        {
            switch (age)
            {
                case 8: return 0.3788m;
                case 9: return 0.3780m;
                case 10: return 0.3772m;
                case 11: return 0.3764m;
                case 12: return 0.3756m;
                case 13: return 0.3748m;
                case 14: return 0.3741m;
                case 15: return 0.3735m;
                case 16: return 0.3731m;
                case 17: return 0.3728m;
                case 18: return 0.3726m;
                case 19: return 0.3724m;
                case 20: return 0.3724m;
                case 21: return 0.3724m;
                case 22: return 0.3723m;
                case 23: return 0.3723m;
                case 24: return 0.3723m;
                case 25: return 0.3722m;
                case 26: return 0.3721m;
                case 27: return 0.3719m;
                case 28: return 0.3717m;
                case 29: return 0.3713m;
                case 30: return 0.3709m;
                case 31: return 0.3704m;
                case 32: return 0.3698m;
                case 33: return 0.3691m;
                case 34: return 0.3683m;
                case 35: return 0.3674m;
                case 36: return 0.3664m;
                case 37: return 0.3652m;
                case 38: return 0.3639m;
                case 39: return 0.3624m;
                case 40: return 0.3606m;
                case 41: return 0.3587m;
                case 42: return 0.3564m;
                case 43: return 0.3538m;
                case 44: return 0.3508m;
                case 45: return 0.3474m;
                case 46: return 0.3435m;
                case 47: return 0.3392m;
                case 48: return 0.3344m;
                case 49: return 0.3291m;
                case 50: return 0.3235m;
                case 51: return 0.3176m;
                case 52: return 0.3114m;
                case 53: return 0.3050m;
                case 54: return 0.2985m;
                case 55: return 0.2918m;
                case 56: return 0.2850m;
                case 57: return 0.2780m;
                case 58: return 0.2708m;
                case 59: return 0.2632m;
                case 60: return 0.2552m;
                case 61: return 0.2465m;
                case 62: return 0.2372m;
                case 63: return 0.2269m;
                case 64: return 0.2158m;
                case 65: return 0.2035m;
            }

            return decimal.Zero;
        }

        private decimal Gtb_Option3_15_1(int age)
        {
            switch (age)
            {
                case 3: return 0.9595m;
                case 4: return 0.9586m;
                case 5: return 0.9572m;
                case 6: return 0.9555m;
                case 7: return 0.9525m;
                case 8: return 0.9490m;
                case 9: return 0.9462m;
                case 10: return 0.9433m;
                case 11: return 0.9404m;
                case 12: return 0.9376m;
                case 13: return 0.9351m;
                case 14: return 0.9330m;
                case 15: return 0.9313m;
                case 16: return 0.9300m;
                case 17: return 0.9290m;
                case 18: return 0.9284m;
                case 19: return 0.9280m;
                case 20: return 0.9277m;
                case 21: return 0.9276m;
                case 22: return 0.9274m;
                case 23: return 0.9271m;
                case 24: return 0.9267m;
                case 25: return 0.9261m;
                case 26: return 0.9253m;
                case 27: return 0.9242m;
                case 28: return 0.9228m;
                case 29: return 0.9211m;
                case 30: return 0.9190m;
                case 31: return 0.9166m;
                case 32: return 0.9138m;
                case 33: return 0.9105m;
                case 34: return 0.9068m;
                case 35: return 0.9026m;
                case 36: return 0.8978m;
                case 37: return 0.8923m;
                case 38: return 0.8860m;
                case 39: return 0.8788m;
                case 40: return 0.8707m;
                case 41: return 0.8614m;
                case 42: return 0.8508m;
                case 43: return 0.8389m;
                case 44: return 0.8256m;
                case 45: return 0.8107m;
                case 46: return 0.7944m;
                case 47: return 0.7766m;
                case 48: return 0.7575m;
                case 49: return 0.7371m;
                case 50: return 0.7158m;
                case 51: return 0.6936m;
                case 52: return 0.6707m;
                case 53: return 0.6472m;
                case 54: return 0.6233m;
                case 55: return 0.5987m;
                case 56: return 0.5735m;
                case 57: return 0.5474m;
                case 58: return 0.5202m;
                case 59: return 0.4916m;
                case 60: return 0.4611m;
                case 61: return 0.4286m;
                case 62: return 0.3936m;
                case 63: return 0.3559m;
                case 64: return 0.3153m;
                case 65: return 0.2718m;
            }

            return decimal.Zero;
        }

        private decimal Gtb_Option4_5_1(int age)
        {
            switch (age)
            {
                case 13: return 0.3813m;
                case 14: return 0.3744m;
                case 15: return 0.3687m;
                case 16: return 0.3642m;
                case 17: return 0.3609m;
                case 18: return 0.3587m;
                case 19: return 0.3574m;
                case 20: return 0.3568m;
                case 21: return 0.3566m;
                case 22: return 0.3567m;
                case 23: return 0.3568m;
                case 24: return 0.3567m;
                case 25: return 0.3563m;
                case 26: return 0.3555m;
                case 27: return 0.3541m;
                case 28: return 0.3522m;
                case 29: return 0.3495m;
                case 30: return 0.3461m;
                case 31: return 0.3419m;
                case 32: return 0.3368m;
                case 33: return 0.3309m;
                case 34: return 0.3239m;
                case 35: return 0.3160m;
                case 36: return 0.3070m;
                case 37: return 0.2968m;
                case 38: return 0.2852m;
                case 39: return 0.2721m;
                case 40: return 0.2572m;
            }

            return decimal.Zero;
        }

        private decimal Gtb_Option4_10_1(int age)
        {
            switch (age)
            {
                case 8: return 0.6443m;
                case 9: return 0.6240m;
                case 10: return 0.6031m;
                case 11: return 0.5829m;
                case 12: return 0.5642m;
                case 13: return 0.5477m;
                case 14: return 0.5339m;
                case 15: return 0.5230m;
                case 16: return 0.5148m;
                case 17: return 0.5091m;
                case 18: return 0.5053m;
                case 19: return 0.5029m;
                case 20: return 0.5014m;
                case 21: return 0.5000m;
                case 22: return 0.4984m;
                case 23: return 0.4960m;
                case 24: return 0.4925m;
                case 25: return 0.4874m;
                case 26: return 0.4806m;
                case 27: return 0.4718m;
                case 28: return 0.4607m;
                case 29: return 0.4471m;
                case 30: return 0.4310m;
                case 31: return 0.4120m;
                case 32: return 0.3899m;
                case 33: return 0.3645m;
                case 34: return 0.3355m;
                case 35: return 0.3023m;
                case 36: return 0.2643m;
                case 37: return 0.2209m;
                case 38: return 0.1709m;
                case 39: return 0.1133m;
                case 40: return 0.0469m;
            }

            return decimal.Zero;
        }

        private decimal Gtb_Option4_15_1(int age)
        {
            switch (age)
            {
                case 3: return 2.1104m;
                case 4: return 2.0871m;
                case 5: return 2.0593m;
                case 6: return 2.0290m;
                case 7: return 1.9872m;
                case 8: return 1.9426m;
                case 9: return 1.9063m;
                case 10: return 1.8703m;
                case 11: return 1.8358m;
                case 12: return 1.8043m;
                case 13: return 1.7766m;
                case 14: return 1.7532m;
                case 15: return 1.7343m;
                case 16: return 1.7193m;
                case 17: return 1.7075m;
                case 18: return 1.6981m;
                case 19: return 1.6900m;
                case 20: return 1.6821m;
                case 21: return 1.6734m;
                case 22: return 1.6629m;
                case 23: return 1.6497m;
                case 24: return 1.6332m;
                case 25: return 1.6124m;
                case 26: return 1.5870m;
                case 27: return 1.5564m;
                case 28: return 1.5198m;
                case 29: return 1.4766m;
                case 30: return 1.4262m;
                case 31: return 1.3676m;
                case 32: return 1.2996m;
                case 33: return 1.2211m;
                case 34: return 1.1303m;
                case 35: return 1.0255m;
                case 36: return 0.9048m;
                case 37: return 0.7661m;
                case 38: return 0.6073m;
                case 39: return 0.4265m;
                case 40: return 0.2216m;
            }

            return decimal.Zero;
        }

        /// <summary>
        /// This is the flat GIB multiple of the annual premium. It does not depend on age.
        /// </summary>
        private decimal GibFactor(int term, int ppt, SurvivalBenefitOption survivalBenefitOption)
        {
            if (survivalBenefitOption == SurvivalBenefitOption.Option1)
            {
                if (term == 10)
                {
                    switch (ppt)
                    {
                        case 5: return 1.1m;
                        case 10: return 1.3m;
                    }
                }
                else if (term == 15)
                {
                    switch (ppt)
                    {
                        case 5: return 1.4m;
                        case 10: return 1.6m;
                        case 15: return 1.65m;
                    }
                }
            }
            else if (survivalBenefitOption == SurvivalBenefitOption.Option2)
            {
                if (term == 10)
                {
                    switch (ppt)
                    {
                        case 5: return 1.0m;
                        case 10: return 1.05m;
                    }
                }
                else if (term == 15)
                {
                    switch (ppt)
                    {
                        case 5: return 1.25m;
                        case 10: return 1.3m;
                        case 15: return 1.3m;
                    }
                }
            }
            else if (survivalBenefitOption == SurvivalBenefitOption.Option3)
            {
                if (term == 5)
                {
                    return 0.25m;
                }

                if (term == 10)
                {
                    return 0.18m;
                }

                if (term == 15)
                {
                    return 0.16m;
                }
            }
            else if (survivalBenefitOption == SurvivalBenefitOption.Option4)
            {
                if (term == 5)
                {
                    return 0.2m;
                }

                if (term == 10)
                {
                    return 0.15m;
                }

                if (term == 15)
                {
                    return 0.10m;
                }
            }


            return decimal.Zero;
        }

        private decimal Mbm_option1_10_5(int age)
        {
            switch (age)
            {
                case 13: return 6.4933m;
                case 14: return 6.4864m;
                case 15: return 6.4807m;
                case 16: return 6.4762m;
                case 17: return 6.4731m;
                case 18: return 6.4709m;
                case 19: return 6.4696m;
                case 20: return 6.4688m;
                case 21: return 6.4682m;
                case 22: return 6.4678m;
                case 23: return 6.4671m;
                case 24: return 6.4659m;
                case 25: return 6.4644m;
                case 26: return 6.4621m;
                case 27: return 6.4590m;
                case 28: return 6.4549m;
                case 29: return 6.4499m;
                case 30: return 6.4438m;
                case 31: return 6.4366m;
                case 32: return 6.4280m;
                case 33: return 6.4182m;
                case 34: return 6.4069m;
                case 35: return 6.3939m;
                case 36: return 6.3790m;
                case 37: return 6.3621m;
                case 38: return 6.3426m;
                case 39: return 6.3203m;
                case 40: return 6.2945m;
                case 41: return 6.2648m;
                case 42: return 6.2307m;
                case 43: return 6.1914m;
                case 44: return 6.1464m;
                case 45: return 6.0953m;
                case 46: return 6.0377m;
                case 47: return 5.9733m;
                case 48: return 5.9022m;
                case 49: return 5.8244m;
                case 50: return 5.7405m;
            }

            return decimal.Zero;
        }

        private decimal Mbm_option1_10_10(int age)
        {
            switch (age)
            {
                case 13: return 11.3731m;
                case 14: return 11.3660m;
                case 15: return 11.3660m;
                case 16: return 11.3555m;
                case 17: return 11.3522m;
                case 18: return 11.3500m;
                case 19: return 11.3487m;
                case 20: return 11.3480m;
                case 21: return 11.3477m;
                case 22: return 11.3476m;
                case 23: return 11.3474m;
                case 24: return 11.3470m;
                case 25: return 11.3461m;
                case 26: return 11.3446m;
                case 27: return 11.3426m;
                case 28: return 11.3398m;
                case 29: return 11.3362m;
                case 30: return 11.3316m;
                case 31: return 11.3261m;
                case 32: return 11.3197m;
                case 33: return 11.3121m;
                case 34: return 11.3034m;
                case 35: return 11.2934m;
                case 36: return 11.2822m;
                case 37: return 11.2694m;
                case 38: return 11.2549m;
                case 39: return 11.2384m;
                case 40: return 11.2196m;
                case 41: return 11.1981m;
                case 42: return 11.1734m;
                case 43: return 11.1451m;
                case 44: return 11.1126m;
                case 45: return 11.0755m;
                case 46: return 11.0336m;
                case 47: return 10.9855m;
                case 48: return 10.9282m;
                case 49: return 10.8647m;
                case 50: return 10.7952m;
            }

            return decimal.Zero;
        }

        private decimal Mbm_option1_15_5(int age)
        {
            switch (age)
            {
                case 3: return 8.5493m;
                case 4: return 8.5449m;
                case 5: return 8.5386m;
                case 6: return 8.5312m;
                case 7: return 8.5185m;
                case 8: return 8.5037m;
                case 9: return 8.4921m;
                case 10: return 8.4799m;
                case 11: return 8.4677m;
                case 12: return 8.4560m;
                case 13: return 8.4454m;
                case 14: return 8.4361m;
                case 15: return 8.4285m;
                case 16: return 8.4225m;
                case 17: return 8.4180m;
                case 18: return 8.4147m;
                case 19: return 8.4123m;
                case 20: return 8.4104m;
                case 21: return 8.4087m;
                case 22: return 8.4068m;
                case 23: return 8.4044m;
                case 24: return 8.4012m;
                case 25: return 8.3971m;
                case 26: return 8.3918m;
                case 27: return 8.3850m;
                case 28: return 8.3768m;
                case 29: return 8.3668m;
                case 30: return 8.3550m;
                case 31: return 8.3410m;
                case 32: return 8.3247m;
                case 33: return 8.3058m;
                case 34: return 8.2839m;
                case 35: return 8.2586m;
                case 36: return 8.2296m;
                case 37: return 8.1961m;
                case 38: return 8.1576m;
                case 39: return 8.1137m;
                case 40: return 8.0635m;
                case 41: return 8.0063m;
                case 42: return 7.9416m;
                case 43: return 7.8684m;
                case 44: return 7.7861m;
                case 45: return 7.6939m;
                case 46: return 7.5911m;
                case 47: return 7.4774m;
                case 48: return 7.3522m;
                case 49: return 7.2150m;
                case 50: return 7.0654m;
            }

            return decimal.Zero;
        }

        private decimal Mbm_option1_15_10(int age)
        {
            switch (age)
            {
                case 3: return 14.9131m;
                case 4: return 14.9097m;
                case 5: return 14.9032m;
                case 6: return 14.8944m;
                case 7: return 14.8779m;
                case 8: return 14.8581m;
                case 9: return 14.8423m;
                case 10: return 14.8254m;
                case 11: return 14.8082m;
                case 12: return 14.7918m;
                case 13: return 14.7768m;
                case 14: return 14.7640m;
                case 15: return 14.7535m;
                case 16: return 14.7454m;
                case 17: return 14.7396m;
                case 18: return 14.7357m;
                case 19: return 14.7332m;
                case 20: return 14.7317m;
                case 21: return 14.7307m;
                case 22: return 14.7297m;
                case 23: return 14.7284m;
                case 24: return 14.7265m;
                case 25: return 14.7235m;
                case 26: return 14.7192m;
                case 27: return 14.7135m;
                case 28: return 14.7061m;
                case 29: return 14.6969m;
                case 30: return 14.6858m;
                case 31: return 14.6726m;
                case 32: return 14.6572m;
                case 33: return 14.6394m;
                case 34: return 14.6190m;
                case 35: return 14.5957m;
                case 36: return 14.5692m;
                case 37: return 14.5391m;
                case 38: return 14.5049m;
                case 39: return 14.4660m;
                case 40: return 14.4219m;
                case 41: return 14.3717m;
                case 42: return 14.3148m;
                case 43: return 14.2504m;
                case 44: return 14.1779m;
                case 45: return 14.0970m;
                case 46: return 14.0076m;
                case 47: return 13.9097m;
                case 48: return 13.8038m;
                case 49: return 13.6909m;
                case 50: return 13.5718m;
            }

            return decimal.Zero;
        }

        private decimal Mbm_option1_15_15(int age)
        {
            switch (age)
            {
                case 3: return 19.5199m;
                case 4: return 19.5127m;
                case 5: return 19.5012m;
                case 6: return 19.4869m;
                case 7: return 19.4626m;
                case 8: return 19.4344m;
                case 9: return 19.4116m;
                case 10: return 19.3878m;
                case 11: return 19.3641m;
                case 12: return 19.3418m;
                case 13: return 19.3217m;
                case 14: return 19.3046m;
                case 15: return 19.2908m;
                case 16: return 19.2802m;
                case 17: return 19.2725m;
                case 18: return 19.2673m;
                case 19: return 19.2638m;
                case 20: return 19.2615m;
                case 21: return 19.2596m;
                case 22: return 19.2576m;
                case 23: return 19.2548m;
                case 24: return 19.2508m;
                case 25: return 19.2452m;
                case 26: return 19.2376m;
                case 27: return 19.2278m;
                case 28: return 19.2154m;
                case 29: return 19.2003m;
                case 30: return 19.1822m;
                case 31: return 19.1609m;
                case 32: return 19.1362m;
                case 33: return 19.1078m;
                case 34: return 19.0752m;
                case 35: return 19.0381m;
                case 36: return 18.9957m;
                case 37: return 18.9474m;
                case 38: return 18.8925m;
                case 39: return 18.8299m;
                case 40: return 18.7589m;
                case 41: return 18.6784m;
                case 42: return 18.5874m;
                case 43: return 18.4852m;
                case 44: return 18.3712m;
                case 45: return 18.2450m;
                case 46: return 18.1068m;
                case 47: return 17.9569m;
                case 48: return 17.7962m;
                case 49: return 17.6258m;
                case 50: return 17.4469m;
            }

            return decimal.Zero;
        }

        private decimal Mbm_option2_10_5(int age)
        {
            switch (age)
            {
                case 13: return 6.4933m;
                case 14: return 6.4864m;
                case 15: return 6.4807m;
                case 16: return 6.4762m;
                case 17: return 6.4731m;
                case 18: return 6.4709m;
                case 19: return 6.4696m;
                case 20: return 6.4687m;
                case 21: return 6.4682m;
                case 22: return 6.4678m;
                case 23: return 6.4671m;
                case 24: return 6.4659m;
                case 25: return 6.4644m;
                case 26: return 6.4621m;
                case 27: return 6.4589m;
                case 28: return 6.4549m;
                case 29: return 6.4499m;
                case 30: return 6.4438m;
                case 31: return 6.4366m;
                case 32: return 6.4280m;
                case 33: return 6.4182m;
                case 34: return 6.4069m;
                case 35: return 6.3939m;
                case 36: return 6.3791m;
                case 37: return 6.3621m;
                case 38: return 6.3426m;
                case 39: return 6.3203m;
                case 40: return 6.2945m;
                case 41: return 6.2648m;
                case 42: return 6.2307m;
                case 43: return 6.1914m;
                case 44: return 6.1464m;
                case 45: return 6.0953m;
                case 46: return 6.0377m;
                case 47: return 5.9733m;
                case 48: return 5.9022m;
                case 49: return 5.8244m;
                case 50: return 5.7405m;
            }

            return decimal.Zero;
        }

        private decimal Mbm_option2_10_10(int age)
        {
            switch (age)
            {
                case 13: return 11.3627m;
                case 14: return 11.3556m;
                case 15: return 11.3497m;
                case 16: return 11.3451m;
                case 17: return 11.3418m;
                case 18: return 11.3396m;
                case 19: return 11.3382m;
                case 20: return 11.3376m;
                case 21: return 11.3373m;
                case 22: return 11.3372m;
                case 23: return 11.3369m;
                case 24: return 11.3365m;
                case 25: return 11.3356m;
                case 26: return 11.3342m;
                case 27: return 11.3322m;
                case 28: return 11.3294m;
                case 29: return 11.3258m;
                case 30: return 11.3213m;
                case 31: return 11.3158m;
                case 32: return 11.3093m;
                case 33: return 11.3018m;
                case 34: return 11.2931m;
                case 35: return 11.2832m;
                case 36: return 11.2719m;
                case 37: return 11.2591m;
                case 38: return 11.2447m;
                case 39: return 11.2282m;
                case 40: return 11.2095m;
                case 41: return 11.1880m;
                case 42: return 11.1634m;
                case 43: return 11.1351m;
                case 44: return 11.1027m;
                case 45: return 11.0657m;
                case 46: return 11.0239m;
                case 47: return 10.9749m;
                case 48: return 10.9176m;
                case 49: return 10.8541m;
                case 50: return 10.7846m;
            }

            return decimal.Zero;
        }

        private decimal Mbm_option2_15_5(int age)
        {
            switch (age)
            {
                case 3: return 8.5453m;
                case 4: return 8.5409m;
                case 5: return 8.5347m;
                case 6: return 8.5271m;
                case 7: return 8.5145m;
                case 8: return 8.4996m;
                case 9: return 8.4881m;
                case 10: return 8.4760m;
                case 11: return 8.4637m;
                case 12: return 8.4520m;
                case 13: return 8.4413m;
                case 14: return 8.4321m;
                case 15: return 8.4245m;
                case 16: return 8.4185m;
                case 17: return 8.4140m;
                case 18: return 8.4107m;
                case 19: return 8.4082m;
                case 20: return 8.4063m;
                case 21: return 8.4046m;
                case 22: return 8.4027m;
                case 23: return 8.4003m;
                case 24: return 8.3971m;
                case 25: return 8.3930m;
                case 26: return 8.3877m;
                case 27: return 8.3811m;
                case 28: return 8.3728m;
                case 29: return 8.3628m;
                case 30: return 8.3510m;
                case 31: return 8.3370m;
                case 32: return 8.3207m;
                case 33: return 8.3018m;
                case 34: return 8.2798m;
                case 35: return 8.2546m;
                case 36: return 8.2255m;
                case 37: return 8.1921m;
                case 38: return 8.1537m;
                case 39: return 8.1097m;
                case 40: return 8.0595m;
                case 41: return 8.0024m;
                case 42: return 7.9376m;
                case 43: return 7.8644m;
                case 44: return 7.7820m;
                case 45: return 7.6898m;
                case 46: return 7.5872m;
                case 47: return 7.4734m;
                case 48: return 7.3481m;
                case 49: return 7.2109m;
                case 50: return 7.0614m;
            }

            return decimal.Zero;
        }

        private decimal Mbm_option2_15_10(int age)
        {
            switch (age)
            {
                case 3: return 14.8874m;
                case 4: return 14.8839m;
                case 5: return 14.8775m;
                case 6: return 14.8687m;
                case 7: return 14.8523m;
                case 8: return 14.8326m;
                case 9: return 14.8168m;
                case 10: return 14.7999m;
                case 11: return 14.7828m;
                case 12: return 14.7664m;
                case 13: return 14.7515m;
                case 14: return 14.7386m;
                case 15: return 14.7282m;
                case 16: return 14.7202m;
                case 17: return 14.7143m;
                case 18: return 14.7103m;
                case 19: return 14.7079m;
                case 20: return 14.7064m;
                case 21: return 14.7054m;
                case 22: return 14.7045m;
                case 23: return 14.7032m;
                case 24: return 14.7013m;
                case 25: return 14.6983m;
                case 26: return 14.6941m;
                case 27: return 14.6884m;
                case 28: return 14.6810m;
                case 29: return 14.6719m;
                case 30: return 14.6608m;
                case 31: return 14.6477m;
                case 32: return 14.6324m;
                case 33: return 14.6147m;
                case 34: return 14.5944m;
                case 35: return 14.5712m;
                case 36: return 14.5448m;
                case 37: return 14.5149m;
                case 38: return 14.4809m;
                case 39: return 14.4423m;
                case 40: return 14.3983m;
                case 41: return 14.3483m;
                case 42: return 14.2916m;
                case 43: return 14.2275m;
                case 44: return 14.1554m;
                case 45: return 14.0748m;
                case 46: return 13.9857m;
                case 47: return 13.8882m;
                case 48: return 13.7828m;
                case 49: return 13.6702m;
                case 50: return 13.5515m;
            }

            return decimal.Zero;
        }

        private decimal Mbm_option2_15_15(int age)
        {
            switch (age)
            {
                case 3: return 19.4756m;
                case 4: return 19.4685m;
                case 5: return 19.4571m;
                case 6: return 19.4428m;
                case 7: return 19.4186m;
                case 8: return 19.3905m;
                case 9: return 19.3679m;
                case 10: return 19.3441m;
                case 11: return 19.3205m;
                case 12: return 19.2982m;
                case 13: return 19.2781m;
                case 14: return 19.2611m;
                case 15: return 19.2473m;
                case 16: return 19.2368m;
                case 17: return 19.2291m;
                case 18: return 19.2239m;
                case 19: return 19.2205m;
                case 20: return 19.2182m;
                case 21: return 19.2163m;
                case 22: return 19.2143m;
                case 23: return 19.2115m;
                case 24: return 19.2075m;
                case 25: return 19.2020m;
                case 26: return 19.1944m;
                case 27: return 19.1847m;
                case 28: return 19.1724m;
                case 29: return 19.1573m;
                case 30: return 19.1393m;
                case 31: return 19.1182m;
                case 32: return 19.0936m;
                case 33: return 19.0653m;
                case 34: return 19.0329m;
                case 35: return 18.9959m;
                case 36: return 18.9538m;
                case 37: return 18.9058m;
                case 38: return 18.8511m;
                case 39: return 18.7889m;
                case 40: return 18.7183m;
                case 41: return 18.6382m;
                case 42: return 18.5476m;
                case 43: return 18.4459m;
                case 44: return 18.3324m;
                case 45: return 18.2067m;
                case 46: return 18.0691m;
                case 47: return 17.9198m;
                case 48: return 17.7598m;
                case 49: return 17.5900m;
                case 50: return 17.4118m;
            }

            return decimal.Zero;
        }

        private decimal Mbm_option3_5(int age)
        {
            switch (age)
            {
                case 13: return 1.2455m;
                case 14: return 1.2454m;
                case 15: return 1.2453m;
                case 16: return 1.2452m;
                case 17: return 1.2452m;
                case 18: return 1.2452m;
                case 19: return 1.2452m;
                case 20: return 1.2452m;
                case 21: return 1.2452m;
                case 22: return 1.2452m;
                case 23: return 1.2452m;
                case 24: return 1.2452m;
                case 25: return 1.2452m;
                case 26: return 1.2452m;
                case 27: return 1.2451m;
                case 28: return 1.2451m;
                case 29: return 1.2451m;
                case 30: return 1.2451m;
                case 31: return 1.2450m;
                case 32: return 1.2450m;
                case 33: return 1.2449m;
                case 34: return 1.2448m;
                case 35: return 1.2448m;
                case 36: return 1.2447m;
                case 37: return 1.2446m;
                case 38: return 1.2445m;
                case 39: return 1.2444m;
                case 40: return 1.2442m;
                case 41: return 1.2440m;
                case 42: return 1.2439m;
                case 43: return 1.2437m;
                case 44: return 1.2435m;
                case 45: return 1.2432m;
                case 46: return 1.2429m;
                case 47: return 1.2425m;
                case 48: return 1.2421m;
                case 49: return 1.2416m;
                case 50: return 1.2410m;
                case 51: return 1.2404m;
                case 52: return 1.2398m;
                case 53: return 1.2391m;
                case 54: return 1.2383m;
                case 55: return 1.2375m;
                case 56: return 1.2368m;
                case 57: return 1.2360m;
                case 58: return 1.2352m;
                case 59: return 1.2343m;
                case 60: return 1.2333m;
                case 61: return 1.2324m;
                case 62: return 1.2313m;
                case 63: return 1.2301m;
                case 64: return 1.2287m;
                case 65: return 1.2272m;
            }

            return decimal.Zero;
        }

        /// <summary>
        /// Unlike the 4-place tables, these values have 7 places. SaOnMaturity rounds the product
        /// back to 4 places.
        /// </summary>
        private decimal Mbm_option3_10(int age)
        {
            switch (age)
            {
                case 8: return 1.6284597m;
                case 9: return 1.6279707m;
                case 10: return 1.6275795m;
                case 11: return 1.6270905m;
                case 12: return 1.6266015m;
                case 13: return 1.6261125m;
                case 14: return 1.6257213m;
                case 15: return 1.6254279m;
                case 16: return 1.6251345m;
                case 17: return 1.6250367m;
                case 18: return 1.6248411m;
                case 19: return 1.6247433m;
                case 20: return 1.6247433m;
                case 21: return 1.6247433m;
                case 22: return 1.6247433m;
                case 23: return 1.6247433m;
                case 24: return 1.6247433m;
                case 25: return 1.6246455m;
                case 26: return 1.6246455m;
                case 27: return 1.6243521m;
                case 28: return 1.6242543m;
                case 29: return 1.6240587m;
                case 30: return 1.6237653m; // midway between ages 29 and 31
                case 31: return 1.6234719m;
                case 32: return 1.6231785m;
                case 33: return 1.6227873m;
                case 34: return 1.6222983m;
                case 35: return 1.6218093m;
                case 36: return 1.6212225m;
                case 37: return 1.6205379m;
                case 38: return 1.6196577m;
                case 39: return 1.6187775m;
                case 40: return 1.6177017m;
                case 41: return 1.6166259m;
                case 42: return 1.6152567m;
                case 43: return 1.6136919m;
                case 44: return 1.6119315m;
                case 45: return 1.6098778m;
                case 46: return 1.6076284m;
                case 47: return 1.6050856m;
                case 48: return 1.6021516m;
                case 49: return 1.5991198m;
                case 50: return 1.5957946m;
                case 51: return 1.5922738m;
                case 52: return 1.5885575m;
                case 53: return 1.5848411m;
                case 54: return 1.5810269m;
                case 55: return 1.5770171m;
                case 56: return 1.5730073m;
                case 57: return 1.5688998m;
                case 58: return 1.5645966m;
                case 59: return 1.5600978m;
                case 60: return 1.5554034m;
                case 61: return 1.55022m;
                case 62: return 1.5447433m;
                case 63: return 1.5385819m;
                case 64: return 1.5320293m;
                case 65: return 1.5247922m;
            }

            return decimal.Zero;
        }

        private decimal Mbm_option3_15(int age)
        {
            switch (age)
            {
                case 3: return 2.0715892m;
                case 4: return 2.0711980m;
                case 5: return 2.0706112m;
                case 6: return 2.0698289m;
                case 7: return 2.0684597m;
                case 8: return 2.0668949m;
                case 9: return 2.0657213m;
                case 10: return 2.0643521m;
                case 11: return 2.0630807m;
                case 12: return 2.0619071m;
                case 13: return 2.0608313m;
                case 14: return 2.0598533m;
                case 15: return 2.0590709m;
                case 16: return 2.0584841m;
                case 17: return 2.0580929m;
                case 18: return 2.0577995m;
                case 19: return 2.0577017m;
                case 20: return 2.0575061m;
                case 21: return 2.0575061m;
                case 22: return 2.0574083m;
                case 23: return 2.0573105m;
                case 24: return 2.0571149m;
                case 25: return 2.0568215m;
                case 26: return 2.0565281m;
                case 27: return 2.0560391m;
                case 28: return 2.0553545m;
                case 29: return 2.0545721m;
                case 30: return 2.0536919m;
                case 31: return 2.0526161m;
                case 32: return 2.0514425m;
                case 33: return 2.0498778m;
                case 34: return 2.0483130m;
                case 35: return 2.0463570m;
                case 36: return 2.0443032m;
                case 37: return 2.0418582m;
                case 38: return 2.0391198m;
                case 39: return 2.0358924m;
                case 40: return 2.0322738m;
                case 41: return 2.0281663m;
                case 42: return 2.0234719m;
                case 43: return 2.0181907m;
                case 44: return 2.0124205m;
                case 45: return 2.0057702m;
                case 46: return 1.9986308m;
                case 47: return 1.9907090m;
                case 48: return 1.9822005m;
                case 49: return 1.9732029m;
                case 50: return 1.9638142m;
                case 51: return 1.9540342m;
                case 52: return 1.9437653m;
                case 53: return 1.9334963m;
                case 54: return 1.9229340m;
                case 55: return 1.9119804m;
                case 56: return 1.9009291m;
                case 57: return 1.8892910m;
                case 58: return 1.8772616m;
                case 59: return 1.8646455m;
                case 60: return 1.8510513m;
                case 61: return 1.8367726m;
                case 62: return 1.8213203m;
                case 63: return 1.8045966m;
                case 64: return 1.7866993m;
                case 65: return 1.7674328m;
            }

            return decimal.Zero;
        }

        private decimal Mbm_option4_5(int age)
        {
            switch (age)
            {
                case 13: return 1.1950122m;
                case 14: return 1.1896333m;
                case 15: return 1.1851345m;
                case 16: return 1.1815159m;
                case 17: return 1.1788753m;
                case 18: return 1.1771149m;
                case 19: return 1.1761369m;
                case 20: return 1.1756479m;
                case 21: return 1.1754523m;
                case 22: return 1.1756479m;
                case 23: return 1.1756479m;
                case 24: return 1.1756479m;
                case 25: return 1.1751589m;
                case 26: return 1.1745721m;
                case 27: return 1.1734963m;
                case 28: return 1.1720293m;
                case 29: return 1.1698778m;
                case 30: return 1.1672372m;
                case 31: return 1.1638142m;
                case 32: return 1.1598044m;
                case 33: return 1.1551100m;
                case 34: return 1.1496333m;
                case 35: return 1.1432763m;
                case 36: return 1.1362347m;
                case 37: return 1.1281174m;
                case 38: return 1.1189242m;
                case 39: return 1.1084597m;
                case 40: return 1.0967237m;
            }

            return decimal.Zero;
        }

        private decimal Mbm_option4_10(int age)
        {
            switch (age)
            {
                case 8: return 1.5515892m;
                case 9: return 1.5395599m;
                case 10: return 1.5272372m;
                case 11: return 1.5153056m;
                case 12: return 1.5041565m;
                case 13: return 1.4943765m;
                case 14: return 1.4862592m;
                case 15: return 1.4798044m;
                case 16: return 1.4750122m;
                case 17: return 1.4715892m;
                case 18: return 1.4693399m;
                case 19: return 1.4678729m;
                case 20: return 1.4669927m;
                case 21: return 1.4662103m;
                case 22: return 1.4653301m;
                case 23: return 1.4637653m;
                case 24: return 1.4618093m;
                case 25: return 1.4586797m;
                case 26: return 1.4546699m;
                case 27: return 1.4494866m;
                case 28: return 1.4429340m;
                case 29: return 1.4349144m;
                case 30: return 1.4254279m;
                case 31: return 1.4140831m;
                case 32: return 1.4009780m;
                case 33: return 1.3860147m;
                case 34: return 1.3688020m;
                case 35: return 1.3492421m;
                case 36: return 1.3267482m;
                case 37: return 1.3010269m;
                case 38: return 1.2713936m;
                case 39: return 1.2372616m;
                case 40: return 1.1980440m;
            }

            return decimal.Zero;
        }

        private decimal Mbm_option4_15(int age)
        {
            switch (age)
            {
                case 3: return 1.962934m;
                case 4: return 1.9525672m;
                case 5: return 1.9403423m;
                case 6: return 1.9269438m;
                case 7: return 1.9083619m;
                case 8: return 1.8887042m;
                case 9: return 1.8726650m;
                case 10: return 1.8567237m;
                case 11: return 1.8414670m;
                case 12: return 1.8274817m;
                case 13: return 1.8152567m;
                case 14: return 1.8048900m;
                case 15: return 1.7965770m;
                case 16: return 1.7899267m;
                case 17: return 1.7847433m;
                case 18: return 1.7806357m;
                case 19: return 1.7770171m;
                case 20: return 1.7734963m;
                case 21: return 1.7695844m;
                case 22: return 1.7649878m;
                case 23: return 1.7592176m;
                case 24: return 1.7518826m;
                case 25: return 1.7426895m;
                case 26: return 1.7314425m;
                case 27: return 1.7179462m;
                case 28: return 1.7017115m;
                case 29: return 1.6826406m;
                case 30: return 1.6603423m;
                case 31: return 1.6344254m;
                case 32: return 1.6043032m;
                case 33: return 1.5695844m;
                case 34: return 1.5293888m;
                case 35: return 1.4831296m;
                case 36: return 1.4297311m;
                case 37: return 1.3683130m;
                case 38: return 1.2980929m;
                case 39: return 1.2180929m;
                case 40: return 1.1275306m;
            }

            return decimal.Zero;
        }
    }
}
