/*
 * Declares the full contract for one plan. It covers eligibility fields, age and term rules,
 * premium and tax figures, bonus and guaranteed amounts, risk cover, surrender and loan values,
 * commission, back-dating, annuity and medical-report queries. Nearly every method takes the
 * PolicyDetail it works on, so one plan object can answer for any policy passed to it.
 * Date-dependent results take an explicit calculationOn, so the caller fixes the valuation date.
 * Several members invert others: Premium2Sa, PremiumWithTax2Sa and Maturity2Sa work back to Sa and
 * return the adjusted input through an out parameter.
 */
using TalsaRo.Core.Entities.Rules;
using System;
using System.Collections.Generic;

namespace TalsaRo.Core.Entities
{
    public interface IPlan
    {
        int Id { get; }

        string No { get; }

        string Name { get; }

        string FullName { get; }

        DateTime StartDate { get; }

        DateTime ApplicableFrom { get; }

        DateTime EndDate { get; }

        bool MaleAllowed { get; }

        bool FemaleAllowed { get; }

        int MinEntryAge { get; }

        int MaxEntryAge { get; }

        /// <summary>
        /// Age and AgeLastBirthday are declared separately, so both values are available for one
        /// policy and date whatever this flag holds.
        /// </summary>
        bool NearBirthday { get; }

        ITExemptionType ITExemptionType { get; }

        /// <summary>
        /// Each age method is evaluated as of calculationOn, not a date stored on the policy.
        /// </summary>
        int Age(PolicyDetail policyDetail, DateTime calculationOn);

        int AgeLastBirthday(PolicyDetail policyDetail, DateTime calculationOn);

        int ProposerAge(PolicyDetail policyDetail, DateTime calculationOn);

        int HolderAge(PolicyDetail policyDetail, DateTime calculationOn);

        int JointHolderAge(PolicyDetail policyDetail, DateTime calculationOn);

        /// <summary>
        /// Term, Ppt and AccumulationTerm return lists of allowed values for a policy.
        /// </summary>
        IList<int> Term(PolicyDetail policyDetail);

        bool IsTermValid(PolicyDetail policyDetail, int term);

        IList<int> Ppt(PolicyDetail policyDetail);

        /// <summary>
        /// TermPpt needs only an age and Mode only a ppt, so both can be queried before a complete
        /// PolicyDetail exists.
        /// </summary>
        IList<NavigationEntities.TermPpt> TermPpt(int age);

        IList<int> AccumulationTerm(PolicyDetail policyDetail);

        IList<Mode> Mode(int ppt);

        /// <summary>
        /// includeServiceTax decides whether each listed mode premium carries tax.
        /// </summary>
        IList<NavigationEntities.ModePremium> ModeWithPremium(PolicyDetail policyDetail, DateTime calculationOn, bool includeServiceTax);

        decimal PremiumRate(PolicyDetail policyDetail, DateTime calculationOn);

        /// <summary>
        /// rate is optional with default 0, letting a caller pass a rate it already holds, such as
        /// one from PremiumRate.
        /// </summary>
        decimal Premium(PolicyDetail policyDetail, DateTime calculationOn, decimal rate = 0);

        /// <summary>
        /// round, true by default, controls rounding of the returned figure.
        /// </summary>
        decimal PremiumWithoutRider(PolicyDetail policyDetail, DateTime calculationOn, decimal rate = 0, bool round = true);

        /// <summary>
        /// dueDate and calculationOn are separate, so the tax can depend on the instalment's due
        /// date apart from the valuation date.
        /// </summary>
        decimal PremiumWithServiceTax(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn, decimal premium);

        /// <summary>
        /// Takes premium first and needs both dates, matching PremiumWithServiceTax.
        /// </summary>
        decimal ServiceTax(decimal premium, PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn);

        decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn);

        /// <summary>
        /// Depends only on mode and the given date, not on a policy.
        /// </summary>
        DateTime FupAfterGracePeriod(Mode mode, DateTime fup);

        DateTime PolicyExpiryDate(PolicyDetail policyDetail);

        decimal MinPremium(Mode mode, DateTime calculationOn);

        bool IsJointHolderRequired(PolicyDetail policyDetail);

        int MinTerm();

        int MaxTerm(PolicyDetail policyDetail);

        /// <summary>
        /// MinSa, MaxSa and SaMultipleOf together give the range and step of Sa for a policy.
        /// </summary>
        int MinSa(PolicyDetail policyDetail);

        int MaxSa(PolicyDetail policyDetail);

        int MaturityAge();

        int SaMultipleOf(PolicyDetail policyDetail);

        DateTime MinDocAllowed(PolicyDetail policyDetail);

        /// <summary>
        /// Msa has its own bounds in MinMsa and MaxMsa; Msa2Sa maps a given msa value back to Sa.
        /// </summary>
        long Msa(PolicyDetail policyDetail);

        long Msa2Sa(PolicyDetail policyDetail, long msa);

        long MinMsa(PolicyDetail policyDetail);

        long MaxMsa(PolicyDetail policyDetail);

        PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn);

        /// <summary>
        /// Riders, RequiredFields and Validator are per-plan properties, not per-policy.
        /// </summary>
        IList<NavigationEntities.RiderApplicable> Riders { get; }

        IList<RequiredFieldRecord> RequiredFields { get; }

        EntityValidatorBase<PolicyDetail> Validator { get; }

        IList<string> PresentationRemark(PolicyDetail policyDetail);

        int PremiumRateType { get; }

        bool IsBonusApplicable { get; }

        /// <summary>
        /// Signals whether BonusRateAfterPPT applies in addition to BonusRate.
        /// </summary>
        bool IsDifferentBonusRateAfterPptApplicable { get; }

        long BonusAmount(PolicyDetail policyDetail, DateTime calculationOn);

        long VestedBonus(PolicyDetail policyDetail, DateTime calculationOn);

        decimal BonusRate(PolicyDetail policyDetail, DateTime calculationOn);

        decimal BonusRateAfterPPT(PolicyDetail policyDetail, DateTime calculationOn);

        long FabAmount(PolicyDetail policyDetail, DateTime calculationOn);

        long InterimBonusAmount(PolicyDetail policyDetail, DateTime calculationOn);

        /// <summary>
        /// includeFractionYear decides whether a part year counts in the amount.
        /// </summary>
        long GaAmount(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear);

        /// <summary>
        /// The death flag here and in LaRate selects between two rate cases for the same policy and
        /// date.
        /// </summary>
        long LaAmount(PolicyDetail policyDetail, DateTime calculationOn, bool death);

        bool IsGaApplicable { get; }

        decimal GaRate(PolicyDetail policyDetail, DateTime calculation);

        decimal LaRate(PolicyDetail policyDetail, DateTime calculation, bool death);

        int LaDuration(PolicyDetail policyDetail, DateTime calculationOn);

        int LaApplicableAfterYears(PolicyDetail policyDetail);

        /// <summary>
        /// withoutrider and withoutServiceTax each leave a component out of the returned
        /// PaymentRecord amounts.
        /// </summary>
        IList<PaymentRecord> PaymentSchedule(PolicyDetail policyDetail, bool withoutrider, bool withoutServiceTax);

        IList<DateTime> PaymentCalender(PolicyDetail policyDetail);

        IList<NavigationEntities.LoyaltyBasedOnRecord> LoyaltyBasedOnAllowed { get; }

        IList<string> Highlights { get; }

        string HighlightsImage { get; }

        DateTime RiskStartDate(PolicyDetail policyDetail);

        int VestingAge { get; }

        DateTime VestingDate(PolicyDetail policyDetail);

        long RiskCover(PolicyDetail policyDetail, DateTime calculationOn);

        /// <summary>
        /// Takes a normalRiskCover computed by the caller rather than deriving it.
        /// </summary>
        long AccidentRiskCover(PolicyDetail policyDetail, DateTime calculationOn, long normalRiskCover);

        long RiskCoverAfterMaturity(PolicyDetail policyDetail, DateTime calculationOn);

        long RiskCoverBeforeRiskDate(PolicyDetail policyDetail, DateTime calculationOn);

        IList<NavigationEntities.CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn);

        IList<NavigationEntities.CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn);

        /// <summary>
        /// Takes a separate start date for the disability as well as the valuation date.
        /// </summary>
        long PermanentDisabilityRiskCover(PolicyDetail policyDetail, DateTime permanentDisabilityStartDate, DateTime calculationOn);

        long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn);

        IList<NavigationEntities.MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail);

        IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail);

        long SurvivalBenefitPaid(PolicyDetail policyDetail, DateTime calculationOn);

        long SurvivalAmountAsPerInstallment(PolicyDetail policyDetail, DateTime calculationOn);

        /// <summary>
        /// PaidupValue and the surrender-value variants carrying includeFractionYear let the caller
        /// choose part-year handling.
        /// </summary>
        long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear);

        long SurrenderValue(PolicyDetail policyDetail, DateTime calculationOn);

        long GuaranteedSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear);

        long SpecialSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear);

        long LoanAmount(PolicyDetail policyDetail, DateTime calculationOn);

        decimal GaAmountCashValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear);

        decimal VestedBonusCashValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear);

        decimal LoanInterestRate(PolicyDetail policyDetail, DateTime calculationOn);

        decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn);

        decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn);

        /// <summary>
        /// The three commission-amount methods take the premium as input rather than computing it.
        /// </summary>
        decimal CommissionAmount(PolicyDetail policyDetail, decimal premium, DateTime calculationOn);

        decimal BonusCommissionAmount(PolicyDetail policyDetail, decimal premium, DateTime calculationOn);

        decimal BonusWithCommissionAmount(PolicyDetail policyDetail, decimal premium, DateTime calculationOn);

        DateTime MaxBackDatingAllowed(PolicyDetail policyDetail);

        DateTime SuggestBackDate(PolicyDetail policyDetail);

        decimal BackDatingInterestRate();

        /// <summary>
        /// Takes both dates, the mode and the old premium without a PolicyDetail; BackDateMonth
        /// takes the same pair of dates.
        /// </summary>
        decimal BackDatingInterstAmount(DateTime newDoc, DateTime oldDoc, Mode mode, decimal oldPremium);

        int BackDateMonth(DateTime newDoc, DateTime oldDoc);

        decimal PremiumWithTax2Premium(PolicyDetail policyDetail, DateTime calculationOn, decimal premium);

        long Premium2Sa(PolicyDetail policyDetail, decimal premium, out decimal newPremium);

        long PremiumWithTax2Sa(PolicyDetail policyDetail, decimal premium, out decimal newPremium);

        long Maturity2Sa(PolicyDetail policyDetail, long maturity, out long newMaturity);

        /// <summary>
        /// deductCommutation decides whether commutation is taken off the annuity.
        /// </summary>
        decimal Annuity(PolicyDetail policyDetail, DateTime calculationOn , bool deductCommutation);

        decimal AnnuityRate(PolicyDetail policyDetail);

        long Nco(PolicyDetail policyDetail);

        IList<AnnuityOption> AnnuityOptions { get; }

        IList<Mode> AnnuityModes { get; }

        DateTime GuaranteedAnnuityUpto(PolicyDetail policyDetail);

        long AnnuityPurchasePrice(PolicyDetail policyDetail);

        decimal CommutationPercentage { get; }

        long CommutationAmount(PolicyDetail policyDetail, DateTime calculationOn);

        DateTime AnnuityStartDate(PolicyDetail policyDetail);

        decimal AnnuityPurchasePriceForInterest(PolicyDetail policyDetail);

        /// <summary>
        /// Lists of allowed instalment counts and modes; IsMaturityInstallmentsAvailable tells
        /// whether these apply at all.
        /// </summary>
        IList<int> MaturityInstallments(PolicyDetail policyDetail);

        IList<Mode> MaturityInstallmentModes(PolicyDetail policyDetail);

        bool IsMaturityInstallmentsAvailable { get; }

        MedicalType MedicalType { get; }

        IList<NavigationEntities.SucRecord> Suc(PolicyDetail policyDetail);

        /// <summary>
        /// Both medical-report methods take a decimal suc and pair each Member with its
        /// MedicalReport list.
        /// </summary>
        IList<Tuple<Member, List<MedicalReport>>> NmgMedicalReport(PolicyDetail policyDetail, decimal suc);

        IList<Tuple<Member, List<MedicalReport>>> NmsMedicalReport(PolicyDetail policyDetail, decimal suc);
    }
}
