/*
 * Defines a 20-year money-back plan with a 15-year premium term by overriding the base plan's
 * hooks. It sets fixed limits: entry age 14 to 50, maturity by age 70, and a minimum Sa of 50000
 * in multiples of 5000. SurvivalAmount pays a quarter of Sa on the 4th, 8th, 12th and 15th
 * anniversaries and adds bonus plus FAB at maturity, and ReturnSchedule calls it once for each of
 * those dates. PaidupValue and GsvCalculation both restart their counts after the survival payment
 * anniversaries, and RiskCoverCalculation adds to the base cover in five-year steps.
 * LicPlan107Validator, returned by Validator, checks a PolicyDetail against the same limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities.Plans.Common;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using Constants = TalsaRo.Core.Constants;
using PermanentDisability = TalsaRo.Core.Helpers.PermanentDisability;
using static TalsaRo.Core.Helpers.Helper;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Class for Jeevan Surabhi under LIC
    /// Plan No 107
    /// </summary>
    public class LicPlan107 : LicPlan, IMoneyback
    {
        #region Constructor(s)
        public LicPlan107(IBasicPremiumService basicPremiumService, 
                          IBonusService bonusService,
                          IFabService fabService,
                          ISurrenderService surrenderService, 
                          IRiderService riderService,
                          ILoyaltyService loyaltyService,
                          ISurrenderGsvService surrenderGsvService,
                          ISurrenderGsvBonusService surrenderGsvBonusService)
        : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }
        #endregion

        #region Id & No
        public override int Id { get { return 107; } }

        public override string No { get { return "107"; } }
        #endregion

        #region Name
        public override string Name => "Jeevan Surabhi (20 Yrs)";
        #endregion

        #region Start Date
        /// <summary>
        /// PLAN NAME       DATE OF COMMENCEMENT
        ///Jeevan Surabhi( 107,133)       7 Nov 92
        /// </summary>
        public override DateTime StartDate => new DateTime(1992, 11, 7);
        #endregion

        #region Min, Max Entry Age and Term ( Value in years )
        /// <summary>
        /// The lower bound of 14 is checked against age last birthday in the validator; with term
        /// fixed at 20 and maturity age 70, 50 is also the highest age for which Ppt returns a
        /// term.
        /// </summary>
        public override int MinEntryAge => 14;

        public override int MaxEntryAge => 50;

        /// <summary>
        /// Minimum term
        /// </summary>
        public override int MinTerm()
        {
            // MinTerm and MaxTerm both return 20, so the term has exactly one valid value, and Ppt
            // compares against MinTerm only.
            return 20;
        }

        /// <summary>
        /// Maximum term
        /// </summary>
        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 20;
        }
        #endregion

        #region SA
        /// <summary>
        /// Minimum SA
        /// </summary>
        public override int MinSa(PolicyDetail policyDetail)
        {
            // The validator compares Sa against this bound; combined with SaMultipleOf, the
            // smallest accepted Sa is 50000 and the next is 55000.
            return 50000;
        }
        /// <summary>
        /// Maximum sa
        /// </summary>
        public override int MaxSa(PolicyDetail policyDetail)
        {
            // int.MaxValue leaves the upper bound effectively open, so SAWithinRange only enforces
            // the minimum.
            return int.MaxValue;
        }
        #endregion

        #region Maturity
        /// <summary>
        ///  Policy matures on either of the following 
        /// date whichever is the earlier ;
        /// maturity date of 70 years.
        /// </summary>
        public override int MaturityAge()
        {
            // Ppt checks age plus term against this value, so entry age 50 with term 20 reaches
            // exactly 70 and still qualifies.
            return 70;
        }      
        #endregion

        #region Bonus Type, Fab Type
        /// <summary>
        /// Bonus Type
        /// </summary>
        protected override string BonusType => "JSP";

        /// <summary>
        /// FAB Type
        /// </summary>
        protected override string FabType => "JSP";
        #endregion

        #region Premium Rate Type
        public override int PremiumRateType 
        {
            // The rate type reuses the plan Id, so it is always 107.
            get { return  Id; }
        }
        #endregion
        
        #region Ppt
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            // Validation Check
            var ppt = new List<int>();
            // Returns a single premium paying term of 15 only when the term is at least 20 and age
            // plus term does not pass 70; otherwise the list is empty. For example age 45 with
            // term 20 gives [15], while age 51 with term 20 gives an empty list; accumulationTerm
            // and survivalBenefitOption do not affect the result.
            if (MinTerm() <= term && age + term <= MaturityAge())
            {
                ppt.Add(15);
            }
            return ppt;
        }
        #endregion
        #region Mode
        public override IList<Mode> Mode(int ppt)
        {
            // The same six modes are returned whatever ppt is passed.
            return new List<Mode> { Core.Mode.Yly, Core.Mode.Hly,Core.Mode.Qly, Core.Mode.Mly, Core.Mode.MlyECS, Core.Mode.SSS };
        }
        #endregion

        #region Service Tax
        /// <summary>
        /// Service Tax Rate
        /// </summary>
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            // No service tax is applied for any due date or calculation date.
            return decimal.Zero;
        }
        #endregion

        #region Rebate
        /// <summary>
        /// Calculates Rebate
        /// For Mode
        /// </summary>
        /// <param name="policyDetail">Detail of policy</param>
        /// <param name="calculationOn">date on which policy detail to be obtained</param>
        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.ModeRebate.Common(policyDetail, calculationOn);
        }


        /// <summary>
        /// Calculate Rebate
        /// For Sa
        /// </summary>
        /// <param name="policyDetail">Detail of policy</param>
        /// <param name="calculationOn">date on which policy detail to be obtained</param>
        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.SaRebate.Common(policyDetail, calculationOn);
        }
        #endregion
        #region SAMultipleOf
        /// <summary>
        /// Sum Assured must be in a multiple of 5000
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 5000;
        }
        #endregion

        #region Surrender Table
        /// <summary>
        /// Surrender Value Table reference no 
        /// </summary>
        protected override string SurrenderTable => @"1";
        #endregion

        #region Loan
        /// <summary>
        /// Loan allowed after 3 years
        /// </summary>
        /// <param name="policyDetail">Detail of policy</param>
        /// <param name="calculationOn">date on which policy detail to be obtained</param>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // A loan becomes available once three full policy years are completed at
            // calculationOn; for example 2 completed years returns false and 3 returns true.
            return policyDetail.YearsCompleted(calculationOn) >= 3 ;
        }
        #endregion

        #region Rider
        /// <summary>
        /// Add DAB. No option to remove
        /// </summary>
        /// <returns>List of Riders</returns>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>() {
                new RiderApplicable{
                    // The rider is looked up through RiderService on every call and is flagged as
                    // auto-added but not inbuilt.
                    Rider = RiderService.FindRiderById(Constants.DabRiderId),
                    AutoAdd = true,
                    Inbuilt = false
                }
            };
        }
       
        #endregion
       
        #region Validation
        /// <summary>
        /// A new validator instance is created on each read of this property.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator => new LicPlan107Validator();        
        #endregion

        #region Maturity Breakup
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            // The maturity breakup uses the shared endowment routine, passing this plan instance
            // along with the policy.
            return TalsaRo.Core.Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }
        #endregion
         
        #region SurvivalAmount
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Status is taken at calculationOn; for lapsed, paid-up and extended claim concession
            // policies the amount is zero whatever the date.
            PolicyStatus status = policyDetail.Status(calculationOn);
            decimal survivalAmount = 0;
            decimal multiple = decimal.Zero;
            // A quarter of Sa is due only on the exact 4th, 8th, 12th and 15th policy
            // anniversaries; on any other date multiple stays zero. For example Sa 100000 on Doc
            // plus 8 years gives 25000.
            if (calculationOn == Helper.AddYears(policyDetail.Doc, 4)
                || calculationOn == Helper.AddYears(policyDetail.Doc, 8)
                || calculationOn == Helper.AddYears(policyDetail.Doc, 12)
                || calculationOn == Helper.AddYears(policyDetail.Doc, 15))
            {
                multiple = 0.25M;
            }
            switch (status)
            {
                case PolicyStatus.Lapsed:
                case PolicyStatus.Paidup:
                case PolicyStatus.ExtendedClaimConcession:
                    survivalAmount = 0;
                    break;
                default:
                    survivalAmount = policyDetail.Sa * multiple;
                    // At maturity, vested bonus and FAB are added to the survival part; unless the
                    // maturity date matches one of the four anniversaries that part is zero, so
                    // the maturity payment is bonus plus FAB only.
                    if (calculationOn == policyDetail.MaturityDate)
                    {
                        survivalAmount = survivalAmount + VestedBonus(policyDetail, calculationOn) + FabAmount(policyDetail, calculationOn);
                    }
                    break;
            }

            // Math.Round on a decimal rounds a midpoint to the even neighbour, so 12.5 becomes 12
            // and 13.5 becomes 14.
            return (int)Math.Round(survivalAmount);
        }
        #endregion
        
        #region ReturnSchedule
        /// <summary>
        /// Builds five entries in date order: anniversaries 4, 8 and 12 from the loop, then 15,
        /// then the maturity date, each priced by SurvivalAmount at its own date.
        /// </summary>
        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
      {
            var returnSchedule = new List<PaymentRecord>();
            DateTime calculationOn = policyDetail.Fup;
            try
            {
                // Fup is temporarily set to MaxFupPossible, so the status, bonus and FAB read
                // inside SurvivalAmount are worked out with that Fup instead of the actual one;
                // the original value was saved in calculationOn first.
                policyDetail.Fup = policyDetail.MaxFupPossible;
                for (int i = 1; i < 4; i++)
                {                    
                    // i times 4 gives years 4, 8 and 12; the 15th anniversary breaks the four-year
                    // step, so it is added separately below.
                    DateTime dueDate = Helpers.Helper.AddYears(policyDetail.Doc, i*4);                                       
                    returnSchedule.Add(new PaymentRecord()
                                       {
                                            Date = dueDate,
                                            Amount = SurvivalAmount(policyDetail, dueDate)
                                       }
                                       );
                }
                returnSchedule.Add(new PaymentRecord()
                                   {
                                       Date = Helpers.Helper.AddYears(policyDetail.Doc, 15),
                                       Amount = SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 15))
                                   }
                                   );
                returnSchedule.Add(new PaymentRecord()
                {
                    Date = policyDetail.MaturityDate,
                    Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate)
                }
                    );
            }
            finally
            {
                // Restoring Fup in finally leaves the caller's PolicyDetail unchanged even if a
                // SurvivalAmount call throws.
                policyDetail.Fup = calculationOn;
            }
            
            return returnSchedule;

        }
        #endregion

        #region VestingAge
        public override int VestingAge => 18;
        #endregion

        #region VestingDate
        public override DateTime VestingDate(PolicyDetail policyDetail)
        {
            return TalsaRo.Core.Entities.Plans.Common.VestingDate.Common(policyDetail);
        }
        #endregion

        #region Paidup
        /// <summary>
        /// Paidup value table
        /// </summary>
        /// <param name="policyDetail">Details of policy</param>
        /// <param name="calculationOn">Date on which calculation is to be performed</param>
        /// <param name="includeFractionYear">
        /// Include fraction year for calculation
        /// For eg, Suppose Maturity Value is to be calculated for the date 05 Sep 2009 then 4 years 
        /// (01 Sep 2007 to 1 Sep 2011) formula will be used for calculation if flag is set to true. Otherwise 3 years formula will be used.
        /// </param>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {           
            // The table index is the number of whole policy years from Doc to Fup.
            int policyYears = Helper.Age(false, policyDetail.Doc, policyDetail.Fup);
            decimal paidupValue = 0;
            // The paid-up factor climbs by 11% of Sa per year and drops back after each survival
            // payment anniversary. Years 2 and 3 give 22% and 33%, year 5 restarts at 11%, and
            // year 13 starts a 12% per year run. For example, Fup 6 years after Doc on Sa 200000
            // gives 44000.
            switch (policyYears)
            {                
                case 2:
                    paidupValue = policyDetail.Sa * 0.220M;
                    break;
                case 3:
                    paidupValue = policyDetail.Sa * 0.330M;
                    break;
                case 4:
                    // At the 4th, 8th and 12th year counts, 33% is kept only when calculationOn is
                    // before Fup; on or after Fup the table value is zero.
                    if (calculationOn < policyDetail.Fup)
                    {
                        paidupValue = policyDetail.Sa * 0.330M;
                    }
                    else
                    {
                        paidupValue = 0;
                    }
                    break;
                case 5:
                    paidupValue = policyDetail.Sa * 0.110M;
                    break;
                case 6:
                    paidupValue = policyDetail.Sa * 0.220M;
                    break;
                case 7:
                    paidupValue = policyDetail.Sa * 0.330M;
                    break;
                case 8:
                    if (calculationOn < policyDetail.Fup)
                    {
                        paidupValue = policyDetail.Sa * 0.330M;
                    }
                    else
                    {
                        paidupValue = 0;
                    }
                    break;
                case 9:
                    paidupValue = policyDetail.Sa * 0.110M;
                    break;
                case 10:
                    paidupValue = policyDetail.Sa * 0.220M;
                    break;
                case 11:
                    paidupValue = policyDetail.Sa * 0.330M;
                    break;
                case 12:
                    if (calculationOn < policyDetail.Fup)
                    {
                        paidupValue = policyDetail.Sa * 0.330M;
                    }
                    else
                    {
                        paidupValue = 0;
                    }
                    break;
                case 13:
                    paidupValue = policyDetail.Sa * 0.120M;
                    break;
                case 14:
                    paidupValue = policyDetail.Sa * 0.240M;
                    break;
                // Year counts not listed above, including 15 onward, give 24% when calculationOn
                // is before Fup and zero otherwise.
                default:
                    if (calculationOn < policyDetail.Fup)
                    {
                        paidupValue = policyDetail.Sa * 0.240M;
                    }
                    else
                    {
                        paidupValue = 0;
                    }
                    break;
            }

            // Adds a monthly accrual for the part-year since the last anniversary. Up to year
            // 12 the rate is 110 per 1000 Sa per year, or 9.1666 per month, and 120 per year after
            // that. For example, 3 months on Sa 100000 adds round(2750) = 2750.
            if (includeFractionYear)
            {
                // The last anniversary is Doc plus policyYears, and the months are counted from it
                // to Fup, so a Fup that falls on an anniversary adds nothing.
                DateTime lastAnniversary = policyDetail.Doc.AddYears(policyYears);
                int noOfMonthsOfPolicyLastVisit = AgeInMonths(false, lastAnniversary, policyDetail.Fup);
                if (policyYears <= 12)
                {
                    paidupValue += Math.Round((9.166666666666666666666666667m) * noOfMonthsOfPolicyLastVisit * policyDetail.Sa/1000m);
                }
                else
                {
                    paidupValue += Math.Round((10m) * noOfMonthsOfPolicyLastVisit * policyDetail.Sa / 1000m);
                }
            }

            // The table value is truncated to long and passed to MinPaidupValue with Sa, Doc and
            // the years completed at calculationOn, and that call produces the returned figure.
            return MinPaidupValue((long)paidupValue, policyDetail.Sa, policyDetail.Doc,
                                  policyDetail.YearsCompleted(calculationOn));
        }
        #endregion
        #region GsvCalculation
        protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            bool checkMaturitySurvivalBenefit = true;            
            // The basic premium excludes riders and is priced as at Doc; totalPremInOneYear turns
            // it into a yearly total for the policy's mode.
            decimal basicPremiumOnly = this.PremiumWithoutRider(policyDetail, policyDetail.Doc, decimal.Zero, true);
            decimal totalPremInOneYear = Helper.AnnualPremium(basicPremiumOnly, policyDetail.Mode);                         
            int completedPremiumYear = policyDetail.YearsCompleted(policyDetail.Fup);
            int noOfInstallments = policyDetail.NoOfPremiumPaid;
            // For paid of term gsv is calculated differently
            decimal gsv;            
            // Only installments paid since the latest of the 4th, 8th, 12th or 15th premium year
            // are counted, so the completed years at Fup choose how many years' installments to
            // subtract. For example, if InstallmentInMode returns 1 for the mode, 10 completed
            // years with 10 premiums paid leaves 2 installments.
            if (completedPremiumYear >= 15)
            {
                noOfInstallments = noOfInstallments - (Helper.InstallmentInMode(policyDetail.Mode)*15);
                checkMaturitySurvivalBenefit = false;
            }
            else if (completedPremiumYear >= 12)
            {
                noOfInstallments = noOfInstallments - (Helper.InstallmentInMode(policyDetail.Mode)*12);
                checkMaturitySurvivalBenefit = false;
            }
            else if (completedPremiumYear >= 8)
            {
                noOfInstallments = noOfInstallments - (Helper.InstallmentInMode(policyDetail.Mode)*8);
                checkMaturitySurvivalBenefit = false;
            }
            else if (completedPremiumYear >= 4)
            {
                noOfInstallments = noOfInstallments - (Helper.InstallmentInMode(policyDetail.Mode)*4);
                checkMaturitySurvivalBenefit = false;
            }
            // Before 4 completed years nothing is subtracted by count, and one year's premium is
            // deducted from the total instead. For example, 3 installments of 5000 with an annual
            // total of 5000 give 10000.
            if (checkMaturitySurvivalBenefit)
            {
                gsv = (basicPremiumOnly * noOfInstallments) - totalPremInOneYear;                
            }
            else
            {
                gsv = basicPremiumOnly * noOfInstallments;
            }
           
            // The value is 30% of the counted premiums plus the cash value of vested bonus.
            // Continuing the example, 10000 gives 3000 plus the bonus cash value, which is rounded
            // and cast to int before widening to long.
            return (int)Math.Round(gsv * 0.3M + VestedBonusCashValue(policyDetail, calculationOn, includeFractionYear));
        }
        #endregion

        #region Required Fields
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            // Holder, mode and Sa are the only fields marked required for this plan.
            return new List<RequiredFieldRecord>()
            {
                new RequiredFieldRecord() {Field = Field.Holder, Required = true},
                new RequiredFieldRecord() {Field = Field.Mode, Required = true},
                new RequiredFieldRecord() {Field = Field.Sa, Required = true},
            };
        }
        #endregion

        public override DateTime EndDate => new DateTime(2013, 12, 21);

        #region Highlights
        protected override IList<string> GetHighlights()
        {
            return new List<string>()
                {
                    "This plan is an improved version of Money-back Plan.",
                    "Term is 20 years but Premium is to be paid upto 15 years only.",
                    "In case of death of the policyholder before maturity, accrued Bonus is also paid to the nominee.",
                    "The Survival Benefit already padi will not be deducted from the death claim amount.",
                    "The risk cover increases by 50% of the sum assured once in every 5 years.",
                    "Regular increase in life risk cover is available without payment of extra premium and without undergoing other formalities like medical exam or special medical report etc.",
                    "The survival Benefit is a source of revenue for investment in high interest yielding investments."
                };
        }

        public override string HighlightsImage => "moneybackstate.png";
        #endregion

        #region Backdating
        /// <summary>
        /// Suggest Back date
        /// </summary>
        /// <param name="policyDetail">Detail of policy</param>
        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            // Both back-dating members delegate to BackDating helpers and add no plan-specific
            // rule.
            return BackDating.SuggestedDateLeanMonth(policyDetail);
        }

        /// <summary>
        /// Back date requested for month
        /// </summary>
        /// <param name="newDoc">New Date</param>
        /// <param name="oldDoc">Old Date</param>
        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        }
        #endregion

        #region Commission
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Commission rates come from shared helpers, and this plan adds no rule of its own.
            return Commission.Rate15106(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Bonus40(policyDetail, calculationOn);
        }


        #endregion

        #region RiskCover
        /// <summary>
        /// The risk cover increases by 50% of the sum assured once in every 5 years
        /// Regular increase in life risk cover is available without payment of extra premium and
        /// without undergoing other formalities like medical exam or special medical report etc.
        /// </summary>
        /// <param name="policyDetail">Detail of policy</param>
        /// <param name="calculationOn">date on which policy detail to be obtained</param>
        protected override long RiskCoverCalculation(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Extra cover is added on top of the base cover only for in-force, fully paid-up and
            // extended claim concession statuses; other statuses return the base value unchanged.
            long riskCover = base.RiskCoverCalculation(policyDetail, calculationOn);
            int completedYear = policyDetail.YearsCompleted(calculationOn);
            switch (policyDetail.Status(calculationOn))
            {
                case PolicyStatus.Inforce:
                case PolicyStatus.FullyPaidup:
                case PolicyStatus.ExtendedClaimConcession:
                    // Completed years 6 to 10 add half of Sa, 11 to 15 add all of Sa, and 16 to 20
                    // add one and a half times Sa; years up to 5 add nothing. For example, Sa
                    // 100000 at 12 completed years adds 100000.
                    if (completedYear >= 6 && completedYear <= 10)
                    {
                        riskCover += (long)(policyDetail.Sa * 0.5);
                    }
                    else if (completedYear >= 11 && completedYear <= 15)
                    {
                        riskCover += policyDetail.Sa;
                    }
                    else if (completedYear >= 16 && completedYear <= 20)
                    {
                        riskCover += (long)(policyDetail.Sa * 1.5M);
                    }
                    break;
            }

            return riskCover;
        }
        #endregion

        #region CashFlow
        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // The permanent disability cash flow uses the general helper without plan-specific
            // changes.
            return PermanentDisability.General(policyDetail, calculationOn);
        }
        #endregion
    }
}
