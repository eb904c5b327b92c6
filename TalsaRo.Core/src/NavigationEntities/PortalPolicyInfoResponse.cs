/*
 * Describes the shape of a policy-information response as plain settable properties with no logic.
 * PortalPolicyInfoResponseDto is the root: it holds status fields, one PortalResultInfoList entry,
 * and nested policy, person, address, agent and nominee objects, and the policy object in turn
 * nests bonus totals. Nothing here validates, converts or initialises values, so every
 * reference-typed member and every nullable number stays null until a caller or serializer assigns
 * it. Most dates and money amounts are kept as strings, so their format is whatever the producer
 * supplies, and any arithmetic on them needs parsing elsewhere.
 */
using System.Collections.Generic;

namespace TalsaRo.Core.NavigationEntities
{
    /// <summary>
    /// Agent details nested in the root response; the numeric codes are nullable, so a missing
    /// value stays distinguishable from zero.
    /// </summary>
    public class PortalPolicyInfoResponseAgentDto
    {
        public string AgencyCode { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string AgentName { get; set; }
        public string BirthDate { get; set; }
        public int? Category { get; set; }
        public string City { get; set; }
        public int? DisabilityCode { get; set; }
        /// <summary>
        /// EnteredDate is a nullable long rather than a string like BirthDate, so it is carried as
        /// a number with no date conversion here.
        /// </summary>
        public long? EnteredDate { get; set; }
        public string ItaxPanNo { get; set; }
        public int? CccupationCode { get; set; }
        /// <summary>
        /// Pin is int? here, whereas the policy object's Pin is a string, so copying between them
        /// needs a conversion.
        /// </summary>
        public int? Pin { get; set; }
        public int? QualificationCode { get; set; }
        public string Sex { get; set; }
    }

    /// <summary>
    /// Bonus totals nested under the policy object as nullable whole numbers; MessageCode travels
    /// alongside them as text.
    /// </summary>
    public class PortalPolicyInfoResponseBonusInfoDto
    {
        public int? TotalRevBonus { get; set; }
        public int? TotalInterimBonus { get; set; }
        public int? TotalFAB { get; set; }
        public int? TotalGuaranty { get; set; }
        public int? TotalLoyalty { get; set; }
        public string MessageCode { get; set; }
    }

    /// <summary>
    /// Root of the response. Nested objects are not created by default, so Policy, Person, Address,
    /// Agent and Nominees must each be null-checked before use.
    /// </summary>
    public class PortalPolicyInfoResponseDto
    {
        public string ConfirmationId { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Holds a single PortalResultInfoList entry, unlike PortalPolicyRegisterResponseDto, which
        /// carries a list of them.
        /// </summary>
        public PortalResultInfoList ResultInfoList { get; set; }
        /// <summary>
        /// Count is a non-nullable int, so an absent count reads as 0.
        /// </summary>
        public int Count { get; set; }
        public PortalPolicyInfoResponsePolicyDto Policy { get; set; }
        public PortalPolicyInfoResponsePersonDto Person { get; set; }
        public PortalPolicyInfoResponseAddressDto Address { get; set; }
        public PortalPolicyInfoResponseAgentDto Agent { get; set; }
        /// <summary>
        /// No initializer, so an unset list is null rather than empty; null-check it before
        /// iterating.
        /// </summary>
        public List<PortalPolicyInfoResponseNomineeDto> Nominees { get; set; }
        public string PolicyContact { get; set; }
        public string PolicyExtra { get; set; }
        public string PolicyAnnuity { get; set; }
    }

    /// <summary>
    /// One nominee entry; NomineeShare and NomineeAge are nullable ints, while the dates stay as
    /// strings.
    /// </summary>
    public class PortalPolicyInfoResponseNomineeDto
    {
        public int? PolicyNo { get; set; }
        public int? NomineeAge { get; set; }
        public string NomineeDob { get; set; }
        public int? NomineeId { get; set; }
        public string NomineeName { get; set; }
        public string NomineeRegistrationDate { get; set; }
        public string NomineeRelation { get; set; }
        public int? NomineeShare { get; set; }
        public string NomineeStatus { get; set; }        
    }

    public class PortalPolicyInfoResponsePersonDto
    {       
        /// <summary>
        /// PolicyNo is int? here, while the policy object uses a string PolicyNumber and the
        /// register item a non-nullable int, so matching a policy across these types needs
        /// conversion.
        /// </summary>
        public int? PolicyNo { get; set; }
        public string BirthDate { get; set; }
        public string FullName { get; set; }
        public string Sex { get; set; }
        public string ShortName { get; set; }
        /// <summary>
        /// Age is a string here but an int? for nominees and for AgeAtEntry, so it cannot be
        /// compared numerically without parsing.
        /// </summary>
        public string Age { get; set; }
        public string ProfileMobileNo { get; set; }
        public string ProfileEmail { get; set; }
    }

    /// <summary>
    /// A flat bag of policy, premium, loan and payment fields. Nearly all amounts are strings, so
    /// summing Premium and ServiceTax, for example, requires parsing both first.
    /// </summary>
    public class PortalPolicyInfoResponsePolicyDto
    {
        public string PolicyNumber { get; set; }
        public string TransactionDate { get; set; }
        public string TransactionTime { get; set; }
        public string TelationType { get; set; }
        public string PlanName { get; set; }
        public string PlanShortDesc { get; set; }
        public string PaymentEligDuration { get; set; }
        public string Mode { get; set; }
        public int? NoOfDues { get; set; }
        public string Premium { get; set; }
        public string Roi { get; set; }
        public string CommenceDate { get; set; }
        public string NameOfAssured { get; set; }
        public string DueDates { get; set; }
        public string AgencyCode { get; set; }
        public string DevelopmentOfficerCode { get; set; }
        public string Plan { get; set; }
        public string PolicyTerm { get; set; }
        public string FirstUnpaidPremiumDate { get; set; }
        public string DueUpto { get; set; }
        public string NoOfInstalment { get; set; }
        public string FyrPremium { get; set; }
        public string SubPremium { get; set; }
        public string ServiceTax { get; set; }
        public string EducationCess { get; set; }
        public string CdCharge { get; set; }
        public string PremiumInterest { get; set; }
        public string TotalAmount { get; set; }
        public string NextFup { get; set; }
        public string ServiceBranch { get; set; }
        public string ReceiptNo { get; set; }
        public string ShortName { get; set; }
        public string FullName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Pin { get; set; }
        public string DataCentre { get; set; }
        public string FundType { get; set; }
        public string AddlPremium { get; set; }
        public string SumAssured { get; set; }
        public string TopupYearIndicator { get; set; }
        public string PolicyStatus { get; set; }
        public string Dob { get; set; }
        public int? AgeAtEntry { get; set; }
        public string PaymentTime { get; set; }
        public string PlanDetails { get; set; }
        public string RevivalROIDetails { get; set; }
        /// <summary>
        /// TotalAmt is a separate property from TotalAmount and GrandTotalAmount, and nothing here
        /// keeps them in step.
        /// </summary>
        public string TotalAmt { get; set; }
        /// <summary>
        /// Flags such as Eligible are bool?, giving three states: true, false, and null when the
        /// value was never supplied.
        /// </summary>
        public bool? Eligible { get; set; }
        public bool? LateFeeRequired { get; set; }
        public string IssueDate { get; set; }
        public string ReceivedDate { get; set; }
        public string CollectingBranch { get; set; }
        public string EmailServicingBranch { get; set; }
        public string RefCode { get; set; }
        public string DueTo { get; set; }
        public string DueFrom { get; set; }
        public string RecordId { get; set; }
        public string MultiplyFactor { get; set; }
        public string LateFee { get; set; }
        public int? PremiumPayingTerm { get; set; }
        public string PolicyBenefits { get; set; }
        public string LateFeeWaiver { get; set; }
        public string Discount { get; set; }
        public string DueAmount { get; set; }
        public string GracePeriodExtension { get; set; }
        public string NotEligibleCode { get; set; }
        public bool? TaxExemption { get; set; }
        public string Status { get; set; }
        public string MaxTopupLimit { get; set; }
        public string PastTopup { get; set; }
        public string Age { get; set; }
        public bool? EserviceEligible { get; set; }
        public bool? PolicyUlip { get; set; }
        public string NoOfUnits { get; set; }
        public string TransactionReferenceNo { get; set; }
        public string BankReferenceNo { get; set; }
        public string BranchEmail { get; set; }
        public string DateOfLastPayment { get; set; }
        public string DateOfMaturity { get; set; }
        public string PremierServiceTag { get; set; }
        public string Year { get; set; }
        public string PolicyType { get; set; }
        public string StatusShortDesc { get; set; }
        public string TxType { get; set; }
        public string NotionalFup { get; set; }
        public string Nav { get; set; }
        public string AltChannelId { get; set; }
        public bool? RiderPolicy { get; set; }
        public bool? MinorChild { get; set; }
        public string FundTypeDesc { get; set; }
        public string BrokenPeriodLoanInterestDue { get; set; }
        public string BrokenPeriodLoanInterestDueDate { get; set; }
        /// <summary>
        /// This value is independent of the root response's ConfirmationId, and no code here copies
        /// one to the other.
        /// </summary>
        public string ConfirmationId { get; set; }
        public string DateOfLoan { get; set; }
        public string ErrorStatus { get; set; }
        public string ErrorMessage { get; set; }
        public string FuliDate { get; set; }
        public string GrandTotalAmount { get; set; }
        public string LastUpdateDate { get; set; }
        public string LoanInterest { get; set; }
        public string LoanInterestDueFrom { get; set; }
        public string LoanInterestDueTo { get; set; }
        public string LoanOS { get; set; }
        /// <summary>
        /// LoanOutstanding and LoanOS are separate properties with no link between them in this
        /// code.
        /// </summary>
        public string LoanOutstanding { get; set; }
        public string LoanRepaid { get; set; }
        public string LoanStatus { get; set; }
        public string ServicingBranch { get; set; }
        public string LoanTibcoBuffer { get; set; }
        public string ReferenceId { get; set; }
        public bool? PayedPolicy { get; set; }
        public string PaymentOption { get; set; }
        public string PaymentMethod { get; set; }
        public string LastAccountDate { get; set; }
        public string TotalAmountPayable { get; set; }
        public string Signature { get; set; }
        public int? NoBonusYears { get; set; }
        /// <summary>
        /// Nested bonus totals; null unless assigned, so check it before reading its fields.
        /// </summary>
        public PortalPolicyInfoResponseBonusInfoDto BonusInfo { get; set; }
        public string GstPolicyInfo { get; set; }
        public string SpotRevival { get; set; }
        public bool? IsSpotRevivalAllowed { get; set; }
    }
}
