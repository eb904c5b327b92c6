/*
 * Defines a family health plan on top of LicPlan: fixed entry ages, one term that runs to maturity
 * age 80, yearly or half-yearly modes, and no loan, surrender or bonus values. The premium is
 * built member by member. Each covered member's rate comes from an age, gender and member-type
 * table, is passed through the base premium calculation on a one-member copy of the policy, and is
 * adjusted by a rebate that depends on the member's initial daily benefit (SA / 100). Benefit
 * amounts for hospital days, ICU, day care, other surgery and major surgery grow with completed
 * policy years from that same daily benefit. IsMemberWithRiderValid ties each member's daily
 * benefit to the holder's or spouse's and limits riders to those two.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan904 : LicPlan, IHealth
    {
        /// <summary>
        /// Filled on first read of Validator and reused after that.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;

        public LicPlan904(IBasicPremiumService basicPremiumService,
                                IBonusService bonusService,
                                IFabService fabService,
                                ISurrenderService surrenderService,
                                IRiderService riderService,
                                ILoyaltyService loyaltyService,
                                ISurrenderGsvService surrenderGsvService,
                                ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService,
                   bonusService,
                   fabService,
                   surrenderService,
                   riderService,
                   loyaltyService,
                   surrenderGsvService,
                   surrenderGsvBonusService)
        { }

        /// <summary>
        /// The plan id also serves as PremiumRateType below.
        /// </summary>
        public override int Id => 904;
        public override string No => "904";
        public override string Name => "Jeevan Arogya";
        public override DateTime StartDate => new DateTime(2013, 11, 16);

        /// <summary>
        /// Entry ages 18 to 65 also bound Term: outside this range Term returns an empty list.
        /// </summary>
        public override int MinEntryAge => 18;
        public override int MaxEntryAge => 65;
        /// <summary>
        /// 15 equals MaturityAge 80 minus MaxEntryAge 65, so the oldest entrant still gets the
        /// shortest allowed term.
        /// </summary>
        public override int MinTerm()
        {
            return 15;
        }

        /// <summary>
        /// 62 equals MaturityAge 80 minus MinEntryAge 18, the longest term Term can produce.
        /// </summary>
        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 62;
        }

        /// <summary>
        /// An SA of 100000 gives an initial daily benefit of 1000 through InitialDailyBenefit, the
        /// lowest IDB the member validation accepts.
        /// </summary>
        public override int MinSa(PolicyDetail policyDetail)
        {
            return 100000;
        }

        /// <summary>
        /// An SA of 400000 gives an IDB of 4000, the highest the member validation and HcbRebate
        /// deal with.
        /// </summary>
        public override int MaxSa(PolicyDetail policyDetail)
        {
            return 400000;
        }

        public override int MaturityAge()
        {
            return 80;
        }

        protected override string BonusType => string.Empty;
        protected override string FabType => string.Empty;
        public override int PremiumRateType => Id;

        /// <summary>
        /// Only yearly and half-yearly modes are offered, whatever the ppt.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode> { Core.Mode.Yly, Core.Mode.Hly };
        }

        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return Helpers.ServiceTax.FullServiceTax(policyDetail, dueDate, calculationOn);
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.ModeRebate.TwoOne(policyDetail, calculationOn);
        }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        /// <summary>
        /// Steps of 100000 in SA make the IDB move in steps of 1000, which matches IdbMultipleOf.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 100000;
        }

        protected override string SurrenderTable => string.Empty;

        /// <summary>
        /// Loans are refused for every policy and date, and the loan factor below is zero to match.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return false;
        }

        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        /// <summary>
        /// Both riders are optional: neither is added automatically nor built in. IsRiderAvailable
        /// and IsMemberWithRiderValid further restrict them to the holder and joint holder.
        /// </summary>
        protected override IList<Core.NavigationEntities.RiderApplicable> GetRiders()
        {
            return new List<Core.NavigationEntities.RiderApplicable>
            {
                new Core.NavigationEntities.RiderApplicable
                {
                    // RiderService comes from the base class through the constructor's
                    // riderService.
                    Rider = RiderService.FindRiderById(Constants.TermRiderNewId),
                    AutoAdd = false,
                    Inbuilt = false
                },
                new Core.NavigationEntities.RiderApplicable
                {
                    Rider = RiderService.FindRiderById(Constants.DabRiderId),
                    AutoAdd = false,
                    Inbuilt = false
                }
            };
        }

        /// <summary>
        /// Creates the validator on first access and caches it in _validator, so later reads return
        /// the same instance.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator => _validator ?? (_validator = new LicPlan904Validator());

        public override IList<NavigationEntities.MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return new List<NavigationEntities.MaturityBreakupRecord>();
        }

        /// <summary>
        /// Holder, term, mode and SA are the only fields marked required for this plan.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord {Field = Field.Holder, Required = true},
                new RequiredFieldRecord {Field = Field.Term, Required = true},
                new RequiredFieldRecord {Field = Field.Mode, Required = true},
                new RequiredFieldRecord {Field = Field.Sa, Required = true}
            };
        }

        /// <summary>
        /// Returns at most one term, the years left until MaturityAge. For example, age 30 gives
        /// [50], and age 66 gives an empty list.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            var term = new List<int>();
            if (policyDetail.Age >= MinEntryAge && policyDetail.Age <= MaxEntryAge)
            {
                term.Add(MaturityAge() - policyDetail.Age);
            }
            return term;
        }

        /// <summary>
        /// Premiums are paid for the whole term: the single ppt equals the term, provided the term
        /// is at least MinTerm and age + term does not pass MaturityAge. For example, age 40 with
        /// term 40 gives [40], and age 40 with term 45 gives an empty list.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var ppt = new List<int>();
            if (MinTerm() <= term && (age + term) <= MaturityAge())
            {
                ppt.Add(term);
            }
            return ppt;
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Commission.Rate2575(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Commission.Bonus40(policyDetail, calculationOn);
        }

        /// <summary>
        /// No earlier date is suggested: the commencement date is returned unchanged.
        /// </summary>
        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return policyDetail.Doc;
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return Helpers.BackDating.BackDateMonthImmediate(newDoc, oldDoc);
        }

        private IList<string> _highlights = null;

        protected override IList<string> GetHighlights()
        {
            return new List<string>
            {
                "Covers extended family: self + spouse + kids + parents/In-law",
                "Hospital Cash Benefit",
                "Major Surgical Benefit for 140 listed surgeries",
                "Day care procedure benefit for 140 more listed surgeries",
                "Other surgical benefit for all other surgical procedures",
                "Full entitlement paid irrespective of actual expenses",
                "50% Advance MSB available under Quick Cash Facility",
                "No Claim Benefit / Increasing Health Cover",
                "Term/Accident insurance riders for Principal Insured & spouse"
            };
        }

        public override string HighlightsImage => "familystate.png";

        /// <summary>
        /// Sums a premium for each covered member and returns the total. When policyDetail is null,
        /// the loop and the rounding are skipped and 0 is returned.
        /// </summary>
        public override decimal PremiumWithoutRider(PolicyDetail policyDetail, DateTime calculationOn, decimal rate, bool round = true)
        {
            decimal basicPremium = rate;
            decimal hcbPremium = 0;
            if (policyDetail != null)
            {
                foreach (var member in policyDetail.Members)
                {
                    // Both ages use NearBirthday false. The age at Doc picks the rate, and the age
                    // at calculationOn decides whether the member is still covered.
                    var ageAtPolicyStart = TalsaRo.Core.Helpers.Helper.Age(NearBirthday, member.Member.Dob, policyDetail.Doc);
                    var ageAtCalculation = TalsaRo.Core.Helpers.Helper.Age(NearBirthday, member.Member.Dob, calculationOn);
                    // Members of a type IsBenefitAllowed rejects, or past their age limit at
                    // calculationOn, add nothing to the total.
                    if (IsBenefitAllowed(member.MemberType, ageAtCalculation, ageAtPolicyStart, policyDetail.Term))
                    {
                        // The rate is looked up by the age at the policy start, so a member's rate
                        // does not change as they grow older. The table value is divided by 100
                        // before it goes to the base calculation.
                        basicPremium = BasicRate(ageAtPolicyStart, member.MemberType, member.Member.Gender) / 100;
                        // A one-member copy with no riders and the member's own SA lets the base
                        // premium logic price this member alone.
                        var policyDetailCopy = policyDetail.Copy(false);
                        policyDetailCopy.Members.Clear();
                        policyDetailCopy.Members.Add(member);
                        policyDetailCopy.Riders.Clear();
                        policyDetailCopy.Sa = member.Sa;
                        // Passes the commencement date rather than calculationOn and asks for no
                        // rounding, so rounding happens only once, on the summed total.
                        var memberPremium = base.PremiumWithoutRider(policyDetailCopy, policyDetail.Doc, basicPremium, false);
                        var rebate = HcbRebate(member.MemberType, member.Sa);
                        // Spreads the yearly rebate over the months in the mode. For example, a
                        // holder with SA 300000 has IDB 3000 and a rebate of -1000. If
                        // MonthsInMode returns 12, the whole -1000 is added; if it returns 6, -500
                        // is added.
                        memberPremium += rebate / 12 * TalsaRo.Core.Helpers.Helper.MonthsInMode(policyDetailCopy.Mode);
                        hcbPremium += memberPremium;
                    }
                }
                // Clamps the total at zero, since the rebates are negative. When round is set,
                // Math.Round on a decimal uses banker's rounding to a whole number.
                hcbPremium = round ? Math.Max(0, Math.Round(hcbPremium)) : Math.Max(0, hcbPremium);
            }
            return hcbPremium;
        }

        /// <summary>
        /// Every age in this plan, for premium rates, benefit checks and validation, is computed
        /// with NearBirthday false.
        /// </summary>
        public override bool NearBirthday => false;

        /// <summary>
        /// Holder rates depend on gender and children share one table. Every other member type,
        /// including JointHolder and Parent, falls through to the Others tables by gender.
        /// </summary>
        private decimal BasicRate(int age, MemberType memberType, Gender gender)
        {
            decimal basicRate = decimal.Zero;
            if (MemberType.Holder == memberType)
            {
                if (gender == Gender.Male)
                {
                    basicRate = BasicRateHolderMale(age);
                }
                else
                {
                    basicRate = BasicRateHolderFemale(age);
                }
            }
            else if (MemberType.Child == memberType)
            {
                basicRate = BasicRateChild(age);
            }
            else
            {
                if (gender == Gender.Male)
                {
                    basicRate = BasicRateOthersMale(age);
                }
                else
                {
                    basicRate = BasicRateOthersFemale(age);
                }
            }
            return basicRate;
        }

        /// <summary>
        /// Holder male rates for whole ages 18 to 75. Any other age returns zero, so the member is
        /// priced from a zero rate.
        /// </summary>
        private decimal BasicRateHolderMale(int age)
        {
            switch (age)
            {
                case 18:
                    return 1866.25M;
                case 19:
                    return 1895.8M;
                case 20:
                    return 1922.65M;
                case 21:
                    return 1948.9M;
                case 22:
                    return 1976.85M;
                case 23:
                    return 2005.75M;
                case 24:
                    return 2036.85M;
                case 25:
                    return 2066.1M;
                case 26:
                    return 2094.15M;
                case 27:
                    return 2124.7M;
                case 28:
                    return 2159.85M;
                case 29:
                    return 2199.75M;
                case 30:
                    return 2242.9M;
                case 31:
                    return 2286.4M;
                case 32:
                    return 2331.25M;
                case 33:
                    return 2376.75M;
                case 34:
                    return 2424.4M;
                case 35:
                    return 2475.85M;
                case 36:
                    return 2530.75M;
                case 37:
                    return 2591.10M;
                case 38:
                    return 2656.1M;
                case 39:
                    return 2725.45M;
                case 40:
                    return 2799.7M;
                case 41:
                    return 2878.7M;
                case 42:
                    return 2962.55M;
                case 43:
                    return 3051.3M;
                case 44:
                    return 3139.75M;
                case 45:
                    return 3229.75M;
                case 46:
                    return 3324.65M;
                case 47:
                    return 3428.4M;
                case 48:
                    return 3538.75M;
                case 49:
                    return 3651.6M;
                case 50:
                    return 3768.0M;
                case 51:
                    return 3881.85M;
                case 52:
                    return 4001.50M;
                case 53:
                    return 4127.45M;
                case 54:
                    return 4254.6M;
                case 55:
                    return 4383.85M;
                case 56:
                    return 4509.40M;
                case 57:
                    return 4647.95M;
                case 58:
                    return 4769.7M;
                case 59:
                    return 4897.05M;
                case 60:
                    return 5027.5M;
                case 61:
                    return 5159.6M;
                case 62:
                    return 5285.85M;
                case 63:
                    return 5398.4M;
                case 64:
                    return 5538.3M;
                case 65:
                    return 5686.8M;
                case 66:
                    return 5852.65M;
                case 67:
                    return 6001.20M;
                case 68:
                    return 6155.85M;
                case 69:
                    return 6331.1M;
                case 70:
                    return 6473.65M;
                case 71:
                    return 6621.35M;
                case 72:
                    return 6741.95M;
                case 73:
                    return 6964.7M;
                case 74:
                    return 7270.0M;
                case 75:
                    return 7764.9M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Holder female rates for whole ages 18 to 75. Any other age returns zero.
        /// </summary>
        private decimal BasicRateHolderFemale(int age)
        {
            switch (age)
            {
                case 18:
                    return 1672.15M;
                case 19:
                    return 1698.3M;
                case 20:
                    return 1723.65M;
                case 21:
                    return 1750.0M;
                case 22:
                    return 1778.75M;
                case 23:
                    return 1807.15M;
                case 24:
                    return 1835.75M;
                case 25:
                    return 1864.95M;
                case 26:
                    return 1898.65M;
                case 27:
                    return 1934.05M;
                case 28:
                    return 1969.70M;
                case 29:
                    return 2005.50M;
                case 30:
                    return 2044.50M;
                case 31:
                    return 2084.70M;
                case 32:
                    return 2127.75M;
                case 33:
                    return 2172.35M;
                case 34:
                    return 2219.90M;
                case 35:
                    return 2269.15M;
                case 36:
                    return 2320.45M;
                case 37:
                    return 2373.15M;
                case 38:
                    return 2427.85M;
                case 39:
                    return 2480.85M;
                case 40:
                    return 2538.65M;
                case 41:
                    return 2597.15M;
                case 42:
                    return 2654.85M;
                case 43:
                    return 2706.9M;
                case 44:
                    return 2758.25M;
                case 45:
                    return 2812.95M;
                case 46:
                    return 2870.40M;
                case 47:
                    return 2933.10M;
                case 48:
                    return 2995.65M;
                case 49:
                    return 3067.30M;
                case 50:
                    return 3134.70M;
                case 51:
                    return 3202.00M;
                case 52:
                    return 3261.10M;
                case 53:
                    return 3315.80M;
                case 54:
                    return 3378.15M;
                case 55:
                    return 3442.60M;
                case 56:
                    return 3516.75M;
                case 57:
                    return 3592.35M;
                case 58:
                    return 3671.40M;
                case 59:
                    return 3744.45M;
                case 60:
                    return 3818.60M;
                case 61:
                    return 3903.65M;
                case 62:
                    return 3979.70M;
                case 63:
                    return 4053.45M;
                case 64:
                    return 4099.10M;
                case 65:
                    return 4167.95M;
                case 66:
                    return 4241.25M;
                case 67:
                    return 4314.85M;
                case 68:
                    return 4390.20M;
                case 69:
                    return 4455.15M;
                case 70:
                    return 4555.75M;
                case 71:
                    return 4646.30M;
                case 72:
                    return 4796.65M;
                case 73:
                    return 4997.15M;
                case 74:
                    return 5283.80M;
                case 75:
                    return 5583.65M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Child rates for ages 0 to 17. Age 18 or over returns zero, which matches the child entry
        /// limit of under 18 enforced in IsMemberWithRiderValid.
        /// </summary>
        private decimal BasicRateChild(int age)
        {
            switch (age)
            {
                case 0:
                    return 792M;
                case 1:
                    return 792M;
                case 2:
                    return 792M;
                case 3:
                    return 792.5M;
                case 4:
                    return 793.4M;
                case 5:
                    return 794.75M;
                case 6:
                    return 796.7M;
                case 7:
                    return 799.25M;
                case 8:
                    return 802.6M;
                case 9:
                    return 806.9M;
                case 10:
                    return 812.35M;
                case 11:
                    return 819.35M;
                case 12:
                    return 828.15M;
                case 13:
                    return 839.15M;
                case 14:
                    return 853.05M;
                case 15:
                    return 870.75M;
                case 16:
                    return 893.85M;
                case 17:
                    return 924.20M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Male rates for non-holder adults, ages 18 to 75. Any other age returns zero.
        /// </summary>
        private decimal BasicRateOthersMale(int age)
        {
            switch (age)
            {
                case 18:
                    return 1532.5M;
                case 19:
                    return 1563.65M;
                case 20:
                    return 1592.15M;
                case 21:
                    return 1620.05M;
                case 22:
                    return 1649.65M;
                case 23:
                    return 1680.25M;
                case 24:
                    return 1713.0M;
                case 25:
                    return 1743.90M;
                case 26:
                    return 1773.65M;
                case 27:
                    return 1805.90M;
                case 28:
                    return 1842.7M;
                case 29:
                    return 1884.3M;
                case 30:
                    return 1929.05M;
                case 31:
                    return 1974.25M;
                case 32:
                    return 2020.7M;
                case 33:
                    return 2067.85M;
                case 34:
                    return 2117.1M;
                case 35:
                    return 2170.15M;
                case 36:
                    return 2226.65M;
                case 37:
                    return 2288.55M;
                case 38:
                    return 2355.1M;
                case 39:
                    return 2425.95M;
                case 40:
                    return 2501.7M;
                case 41:
                    return 2582.15M;
                case 42:
                    return 2667.45M;
                case 43:
                    return 2757.55M;
                case 44:
                    return 2847.35M;
                case 45:
                    return 2938.6M;
                case 46:
                    return 3034.75M;
                case 47:
                    return 3139.70M;
                case 48:
                    return 3251.15M;
                case 49:
                    return 3365.05M;
                case 50:
                    return 3482.40M;
                case 51:
                    return 3597.20M;
                case 52:
                    return 3717.65M;
                case 53:
                    return 3844.3M;
                case 54:
                    return 3972.10M;
                case 55:
                    return 4101.85M;
                case 56:
                    return 4227.80M;
                case 57:
                    return 4366.65M;
                case 58:
                    return 4488.45M;
                case 59:
                    return 4615.70M;
                case 60:
                    return 4745.80M;
                case 61:
                    return 4877.35M;
                case 62:
                    return 5002.7M;
                case 63:
                    return 5114.10M;
                case 64:
                    return 5252.40M;
                case 65:
                    return 5398.95M;
                case 66:
                    return 5562.30M;
                case 67:
                    return 5707.55M;
                case 68:
                    return 5858.10M;
                case 69:
                    return 6028.30M;
                case 70:
                    return 6164.45M;
                case 71:
                    return 6303.95M;
                case 72:
                    return 6414.0M;
                case 73:
                    return 6622.5M;
                case 74:
                    return 6908.1M;
                case 75:
                    return 7374.0M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Female rates for non-holder adults, ages 18 to 75. Any other age returns zero.
        /// </summary>
        private decimal BasicRateOthersFemale(int age)
        {
            switch (age)
            {
                case 18:
                    return 1338.35M;
                case 19:
                    return 1366.15M;
                case 20:
                    return 1393.15M;
                case 21:
                    return 1421.15M;
                case 22:
                    return 1451.6M;
                case 23:
                    return 1481.65M;
                case 24:
                    return 1511.9M;
                case 25:
                    return 1542.75M;
                case 26:
                    return 1578.15M;
                case 27:
                    return 1615.2M;
                case 28:
                    return 1652.5M;
                case 29:
                    return 1690.05M;
                case 30:
                    return 1730.65M;
                case 31:
                    return 1772.5M;
                case 32:
                    return 1817.2M;
                case 33:
                    return 1863.45M;
                case 34:
                    return 1912.6M;
                case 35:
                    return 1963.45M;
                case 36:
                    return 2016.35M;
                case 37:
                    return 2070.6M;
                case 38:
                    return 2126.85M;
                case 39:
                    return 2181.35M;
                case 40:
                    return 2240.6M;
                case 41:
                    return 2300.60M;
                case 42:
                    return 2359.70M;
                case 43:
                    return 2413.15M;
                case 44:
                    return 2465.80M;
                case 45:
                    return 2521.85M;
                case 46:
                    return 2580.50M;
                case 47:
                    return 2644.35M;
                case 48:
                    return 2708.05M;
                case 49:
                    return 2780.75M;
                case 50:
                    return 2849.10M;
                case 51:
                    return 2917.30M;
                case 52:
                    return 2977.25M;
                case 53:
                    return 3032.70M;
                case 54:
                    return 3095.65M;
                case 55:
                    return 3160.65M;
                case 56:
                    return 3235.15M;
                case 57:
                    return 3311.05M;
                case 58:
                    return 3390.15M;
                case 59:
                    return 3463.10M;
                case 60:
                    return 3536.90M;
                case 61:
                    return 3621.35M;
                case 62:
                    return 3696.55M;
                case 63:
                    return 3769.15M;
                case 64:
                    return 3813.20M;
                case 65:
                    return 3880.10M;
                case 66:
                    return 3950.9M;
                case 67:
                    return 4021.20M;
                case 68:
                    return 4092.45M;
                case 69:
                    return 4152.3M;
                case 70:
                    return 4246.55M;
                case 71:
                    return 4328.95M;
                case 72:
                    return 4468.65M;
                case 73:
                    return 4655.0M;
                case 74:
                    return 4921.95M;
                case 75:
                    return 5192.7M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Returns a yearly premium adjustment, negative or zero, chosen by IDB band. The holder
        /// gets twice the amount other members get. An IDB of 1000, or any value other than 2000,
        /// 3000 or 4000, gives 0.
        /// </summary>
        private decimal HcbRebate(MemberType memberType, long sa)
        {
            decimal rebate = decimal.Zero;
            // The match below is exact. An SA of 250000 gives IDB 2500, which matches no band and
            // gets no rebate.
            var idb = InitialDailyBenefit(sa);
            if (idb == 2000)
            {
                if (memberType == MemberType.Holder)
                {
                    rebate = -500.0M;
                }
                else
                {
                    rebate = -250.0M;
                }
            }
            else if (idb == 3000)
            {
                if (memberType == MemberType.Holder)
                {
                    rebate = -1000.0M;
                }
                else
                {
                    rebate = -500.0M;
                }
            }
            else if (idb == 4000)
            {
                if (memberType == MemberType.Holder)
                {
                    rebate = -1500.0M;
                }
                else
                {
                    rebate = -750.0M;
                }
            }
            return rebate;
        }

        /// <summary>
        /// Long division truncates toward zero, so 150050 gives 1500. Every benefit amount and IDB
        /// check in this class goes through this method.
        /// </summary>
        public virtual int InitialDailyBenefit(long sa)
        {
            return (int)(sa / 100);
        }

        /// <summary>
        /// The plan's own status rule is used by RiskCover and AccidentRiskCover. AdbAmount and
        /// MsbAmount call policyDetail.Status instead.
        /// </summary>
        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Status.OnlyOneMonth(policyDetail, calculationOn);
        }

        public override DateTime PolicyExpiryDate(PolicyDetail policyDetail)
        {
            return policyDetail.MaturityDate;
        }

        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return false;
        }

        public override long GuaranteedSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return 0L;
        }

        /// <summary>
        /// Term + 1 puts the special surrender value's start year after the last policy year, and
        /// SsvCalculation returns 0 anyway.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return policyDetail.Term + 1;
        }

        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return 0L;
        }

        /// <summary>
        /// Premium2Sa and Maturity2Sa below return 0 with a zero out value, so this plan offers no
        /// reverse calculation from premium or maturity amount.
        /// </summary>
        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            return policyDetail.Sa;
        }

        public virtual int IdbMultipleOf => 1000;

        /// <summary>
        /// The cover comes only from riders. Outside the Doc to MaturityDate window, or when the
        /// status is Lapsed or Paidup, it is 0.
        /// </summary>
        public override long RiskCover(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long cover = 0;
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.MaturityDate)
            {
                return 0;
            }
            else
            {
                var status = Status(policyDetail, calculationOn);
                if (status == PolicyStatus.Lapsed || status == PolicyStatus.Paidup)
                {
                    cover = 0;
                }
                else
                {
                    foreach (var rider in policyDetail.Riders)
                    {
                        // A rider counts only before its own term, in years from Doc, has run out.
                        // For example, with a 20-year rider term the rider adds nothing from the
                        // 20th anniversary on.
                        if (calculationOn >= policyDetail.Doc && calculationOn < TalsaRo.Core.Helpers.Helper.AddYears(policyDetail.Doc, rider.Term))
                        {
                            cover += rider.Rider.RiskCover(policyDetail, rider.Member, calculationOn);
                        }
                    }
                }
            }
            return cover;
        }

        /// <summary>
        /// Starts from normalRiskCover when the caller passes one; 0 means "compute it", so
        /// RiskCover is called in that case.
        /// </summary>
        public override long AccidentRiskCover(PolicyDetail policyDetail, DateTime calculationOn, long normalRiskCover)
        {
            var risk = 0L;
            if (normalRiskCover != 0)
            {
                risk = normalRiskCover;
            }
            else
            {
                risk = RiskCover(policyDetail, calculationOn);
            }
            var status = Status(policyDetail, calculationOn);
            if (status != PolicyStatus.Lapsed && status != PolicyStatus.Paidup)
            {
                foreach (var rider in policyDetail.Riders)
                {
                    // Only the holder's DAB rider adds its SA, and only the first such rider is
                    // checked. The loop stops there even when that rider's term has ended.
                    if (rider.Rider.Id == Constants.DabRiderId && rider.Member == policyDetail.Holder)
                    {
                        if (calculationOn >= policyDetail.Doc && calculationOn < TalsaRo.Core.Helpers.Helper.AddYears(policyDetail.Doc, rider.Term))
                        {
                            risk += rider.Sa;
                        }
                        break;
                    }
                }
            }
            return risk;
        }

        public override long Premium2Sa(PolicyDetail policyDetail, decimal premium, out decimal newPremium)
        {
            newPremium = decimal.Zero;
            return 0;
        }

        public override long Maturity2Sa(PolicyDetail policyDetail, long maturity, out long newMaturity)
        {
            newMaturity = 0;
            return 0;
        }

        /// <summary>
        /// Returns a benefit amount for one member, using their type and SA from the policy's
        /// member list. A member not found keeps type Others and SA 0, which IsBenefitAllowed
        /// rejects, so the result is 0.
        /// </summary>
        public virtual int AdbAmount(IdbType idbType, IdbAllowance idbAllowance, PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            int adb = 0;
            var yearsCompleted = policyDetail.YearsCompleted(calculationOn);
            // The age limit is checked at the last policy anniversary on or before calculationOn,
            // not at calculationOn itself.
            var docPrevious = policyDetail.Doc.AddYears(yearsCompleted);
            var ageAtCalculation = TalsaRo.Core.Helpers.Helper.Age(NearBirthday, member.Dob, docPrevious);
            var ageAtPolicyStart = TalsaRo.Core.Helpers.Helper.Age(NearBirthday, member.Dob, policyDetail.Doc);
            MemberType memberType = MemberType.Others;
            var sa = 0L;
            foreach (var m in policyDetail.Members)
            {
                if (member == m.Member)
                {
                    memberType = m.MemberType;
                    sa = m.Sa;
                    break;
                }
            }
            decimal adbMultiplier = 0;
            // The window ends just before MaturityDate: on the maturity date itself the amount is
            // already 0.
            if (calculationOn >= policyDetail.Doc && calculationOn < policyDetail.MaturityDate)
            {
                var status = policyDetail.Status(calculationOn);
                if (status != PolicyStatus.Lapsed && status != PolicyStatus.Paidup && IsBenefitAllowed(memberType, ageAtCalculation, ageAtPolicyStart, policyDetail.Term))
                {
                    // The daily amount rises 5% of the IDB for each completed year, up to 50%
                    // after 10 years. A further 5% is added for every full 3 years, since
                    // yearsCompleted / 3 is integer division. For example, IDB 2000 with 4 years
                    // gives 1.2 × 2000 + 1 × 0.05 × 2000 = 2500.
                    adbMultiplier = (1 + Math.Min(0.5M, 0.05M * yearsCompleted)) * InitialDailyBenefit(sa);
                    adbMultiplier += (yearsCompleted / 3) * 0.05M * InitialDailyBenefit(sa);
                    if (idbType == IdbType.NonIcu)
                    {
                        if (idbAllowance == IdbAllowance.Daily)
                        {
                            adb = (int)adbMultiplier;
                        }
                        else if (idbAllowance == IdbAllowance.Yearly)
                        {
                            if (yearsCompleted == 0)
                            {
                                // The yearly limit is 30 days' amount in the first policy year and
                                // 90 days' after that. With 2500 a day this gives 75000, then
                                // 225000.
                                adb = (int)(adbMultiplier * 30);
                            }
                            else
                            {
                                adb = (int)(adbMultiplier * 90);
                            }
                        }
                    }
                    else if (idbType == IdbType.Icu)
                    {
                        if (idbAllowance == IdbAllowance.Daily)
                        {
                            adb = (int)adbMultiplier;
                        }
                        else if (idbAllowance == IdbAllowance.Yearly)
                        {
                            if (yearsCompleted == 0)
                            {
                                adb = (int)(adbMultiplier * 15);
                            }
                            else
                            {
                                adb = (int)(adbMultiplier * 45);
                            }
                        }
                        // ICU amounts are double the non-ICU daily rate, with 15 or 45 days a
                        // year. For example, 2500 a day gives 5000 daily and 2 × 45 × 2500 =
                        // 225000 yearly after the first year.
                        adb *= 2;
                    }
                    else if (idbType == IdbType.Dcpb)
                    {
                        if (idbAllowance == IdbAllowance.Daily)
                        {
                            // The cast applies before the multiplication, so the daily amount is
                            // truncated first: 2500.7 gives 2500 × 5 = 12500.
                            adb = (int)adbMultiplier * 5;
                        }
                        else if (idbAllowance == IdbAllowance.Yearly)
                        {
                            // This yearly amount is 15 times the daily multiplier, whatever the
                            // policy year.
                            adb = (int)(adbMultiplier * 15);
                        }
                    }
                    else if (idbType == IdbType.Osb)
                    {
                        if (idbAllowance == IdbAllowance.Daily)
                        {
                            adb = (int)adbMultiplier * 2;
                        }
                        else if (idbAllowance == IdbAllowance.Yearly)
                        {
                            if (yearsCompleted == 0)
                            {
                                // The yearly amount is twice the multiplier times 15 days in the
                                // first policy year and times 45 days later. For example, 2500
                                // gives 75000, then 225000.
                                adb = (int)(adbMultiplier * 2 * 15);
                            }
                            else
                            {
                                adb = (int)(adbMultiplier * 2 * 45);
                            }
                        }
                    }
                }
            }
            return adb;
        }

        /// <summary>
        /// Uses the same member lookup, date window, status check and benefit check as AdbAmount,
        /// so an unknown member or an expired benefit gives 0.
        /// </summary>
        public virtual int MsbAmount(MsbType msbType, PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            int msb = 0;
            var yearsCompleted = policyDetail.YearsCompleted(calculationOn);
            var docPrevious = policyDetail.Doc.AddYears(yearsCompleted);
            var ageAtCalculation = TalsaRo.Core.Helpers.Helper.Age(NearBirthday, member.Dob, docPrevious);
            var ageAtPolicyStart = TalsaRo.Core.Helpers.Helper.Age(NearBirthday, member.Dob, policyDetail.Doc);
            MemberType memberType = MemberType.Others;
            var sa = 0L;
            foreach (var mem in policyDetail.Members)
            {
                if (member == mem.Member)
                {
                    memberType = mem.MemberType;
                    sa = mem.Sa;
                    break;
                }
            }
            if (calculationOn >= policyDetail.Doc && calculationOn < policyDetail.MaturityDate)
            {
                var status = policyDetail.Status(calculationOn);
                if (status != PolicyStatus.Lapsed && status != PolicyStatus.Paidup && IsBenefitAllowed(memberType, ageAtCalculation, ageAtPolicyStart, policyDetail.Term))
                {
                    // The same growing daily amount as in AdbAmount, times 100. At year 0 with IDB
                    // 2000 this is 200000, which equals Msb(2000).
                    var idbMultiplier = ((1 + Math.Min(0.5M, 0.05M * yearsCompleted)) * InitialDailyBenefit(sa) + (yearsCompleted / 3) * 0.05M * InitialDailyBenefit(sa)) * 100;

                    if (msbType == MsbType.Msb100)
                    {
                        msb = (int)idbMultiplier;
                    }
                    else if (msbType == MsbType.Msb60)
                    {
                        // The reduced types take a share of the full amount. From 200000, Msb60
                        // gives 120000, Msb40 gives 80000 and Msb20 gives 40000.
                        msb = (int)(idbMultiplier * 0.6M);
                    }
                    else if (msbType == MsbType.Msb40)
                    {
                        msb = (int)(idbMultiplier * 0.4M);
                    }
                    else if (msbType == MsbType.Msb20)
                    {
                        msb = (int)(idbMultiplier * 0.2M);
                    }
                }
            }
            return msb;
        }

        /// <summary>
        /// Cover lasts while the age is below the earlier of age 80 and the age at which the term
        /// ends; for children the cap is 25. For example, a holder entering at 40 with term 40 is
        /// covered below 80, and a child entering at 5 with term 40 below 25. Any other member type
        /// is never allowed.
        /// </summary>
        private bool IsBenefitAllowed(MemberType memberType, int age, int ageAtDoc, int term)
        {
            var allowed = false;
            if (memberType == MemberType.Holder || memberType == MemberType.JointHolder || memberType == MemberType.Parent)
            {
                if (age < Math.Min(80, ageAtDoc + term))
                {
                    allowed = true;
                }
            }
            else if (memberType == MemberType.Child)
            {
                if (age < Math.Min(25, ageAtDoc + term))
                {
                    allowed = true;
                }
            }
            return allowed;
        }

        /// <summary>
        /// These four types are the only ones IsBenefitAllowed accepts.
        /// </summary>
        public virtual IList<MemberType> MemberTypes()
        {
            return new List<MemberType> { MemberType.Holder, MemberType.JointHolder, MemberType.Parent, MemberType.Child };
        }

        /// <summary>
        /// Gives the full surgical amount for an IDB before any yearly increase, the same ×100
        /// factor MsbAmount applies.
        /// </summary>
        public virtual int Msb(int idb)
        {
            return idb * 100;
        }

        /// <summary>
        /// Riders are offered only to the holder and the joint holder, and availability is judged
        /// at the commencement date. Every other member type gets false without the rider being
        /// consulted.
        /// </summary>
        public virtual bool IsRiderAvailable(PolicyDetail policyDetail, PolicyMember policyMember, TalsaRo.Core.Entities.Riders.IRider rider)
        {
            var available = false;
            if (policyMember.MemberType == MemberType.Holder || policyMember.MemberType == MemberType.JointHolder)
            {
                available = rider.IsAvailable(policyDetail, policyMember.Member, policyDetail.Doc);
            }
            return available;
        }

        /// <summary>
        /// Throws an Exception with a message on the first rule broken, and otherwise returns true.
        /// Member types not handled below, such as Others, pass with no checks.
        /// </summary>
        public virtual bool IsMemberWithRiderValid(PolicyDetail policyDetail, PolicyMember policyMember, IList<RiderDetail> riderDetails)
        {
            var ageAtPolicyStart = TalsaRo.Core.Helpers.Helper.Age(NearBirthday, policyMember.Member.Dob, policyDetail.Doc);
            if (policyMember.MemberType == MemberType.Holder || policyMember.MemberType == MemberType.JointHolder)
            {
                // Entry at 65 is accepted here, as MaxEntryAge and the rate tables allow
                // 65.
                if (ageAtPolicyStart < 18 || ageAtPolicyStart > 65)
                {
                    throw new Exception("Age at entry for PI/Spouse must be between 18-65");
                }
                var idb = InitialDailyBenefit(policyMember.Sa);
                if (policyMember.MemberType == MemberType.Holder)
                {
                    if (idb < 1000 || idb > 4000)
                    {
                        throw new Exception("Idb must be between 1000 - 4000");
                    }
                }
                else if (policyMember.MemberType == MemberType.JointHolder)
                {
                    // A spouse is checked against the holder's IDB. When the policy has no holder,
                    // MemberIdb returns 0, so any spouse IDB of 1000 or more fails here.
                    var idbPi = MemberIdb(policyDetail, MemberType.Holder);
                    if (idb > idbPi)
                    {
                        throw new Exception("Spouse IDB must be <= PI IDB");
                    }
                    if (idb < 1000 || idb > 4000)
                    {
                        throw new Exception("Spouse Idb must be between 1000 - 4000");
                    }
                }
                // Term Rider Validations for PI/Spouse
                var termRiderSa = 0L;
                foreach (var rider in riderDetails)
                {
                    if (rider.Rider.Id == Constants.TermRiderNewId)
                    {
                        termRiderSa = rider.Sa;
                        // For example, a member SA of 300000 allows a term rider SA from 100000 to
                        // 300000.
                        if (rider.Sa < 100000 || rider.Sa > policyMember.Sa)
                        {
                            throw new Exception("Term Rider Sa must be >= 100000 and <= MSB SA");
                        }
                        break;
                    }
                }
                // DAB Rider Validations for PI/Spouse
                foreach (var rider in riderDetails)
                {
                    if (rider.Rider.Id == Constants.DabRiderId)
                    {
                        // When no term rider is present, termRiderSa stays 0, so any DAB rider
                        // fails this check.
                        if (rider.Sa < 25000 || rider.Sa > termRiderSa)
                        {
                            throw new Exception("DAB Sa must be >= 25000 and <= Term Rider SA");
                        }
                        break;
                    }
                }
            }
            else if (policyMember.MemberType == MemberType.Parent)
            {
                // Both ends are exclusive, so entry at exactly 18 or 75 is refused.
                if (ageAtPolicyStart <= 18 || ageAtPolicyStart >= 75)
                {
                    throw new Exception("Age at entry for Parent / Parent-In-Law must be between 18-75");
                }
                var idbPi = MemberIdb(policyDetail, MemberType.Holder);
                var idbSpouse = MemberIdb(policyDetail, MemberType.JointHolder);
                // A spouse's IDB caps parents and children; without a spouse, the holder's IDB is
                // used. For example, holder 4000 and spouse 3000 make a parent IDB of 4000 fail.
                if (idbSpouse <= 0)
                {
                    idbSpouse = idbPi;
                }
                var idb = InitialDailyBenefit(policyMember.Sa);
                if (idb > idbSpouse)
                {
                    throw new Exception("Parent IDB must be <= Spouse / PI IDB");
                }
                if (idb < 1000 || idb > 4000)
                {
                    throw new Exception("Spouse Idb must be between 1000 - 4000");
                }
                // Parents may not take riders at all: any rider detail passed in throws.
                if (riderDetails.Count > 0)
                {
                    throw new Exception("Riders Not allowed for Parent / Parent-I-Law");
                }
            }
            else if (policyMember.MemberType == MemberType.Child)
            {
                // Age at entry is checked in months at the lower end and in years at the upper
                // end, so a child must be over 3 months and under 18 at Doc.
                if ((TalsaRo.Core.Helpers.Helper.AgeInMonths(NearBirthday, policyMember.Member.Dob, policyDetail.Doc) <= 3) || (ageAtPolicyStart >= 18))
                {
                    throw new Exception("Age at entry for child must be between 3 Months - 17 Years");
                }
                var idbPi = MemberIdb(policyDetail, MemberType.Holder);
                var idbSpouse = MemberIdb(policyDetail, MemberType.JointHolder);
                if (idbSpouse <= 0)
                {
                    idbSpouse = idbPi;
                }
                var idb = InitialDailyBenefit(policyMember.Sa);
                if (idb > idbSpouse)
                {
                    throw new Exception("Child IDB must be <= Spouse / PI IDB");
                }
                if (idb < 1000 || idb > 4000)
                {
                    throw new Exception("Spouse Idb must be between 1000 - 4000");
                }
                if (riderDetails.Count > 0)
                {
                    throw new Exception("Riders Not allowed for Child");
                }

            }
            return true;
        }

        /// <summary>
        /// Returns the IDB of the first member of the given type, or 0 when there is none. The
        /// checks above rely on that 0.
        /// </summary>
        private int MemberIdb(PolicyDetail policyDetail, MemberType memberType)
        {
            var idb = 0;
            foreach (var member in policyDetail.Members)
            {
                if (memberType == member.MemberType)
                {
                    idb = InitialDailyBenefit(member.Sa);
                    break;
                }
            }
            return idb;
        }

        public override IList<NavigationEntities.CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }
    }
}
