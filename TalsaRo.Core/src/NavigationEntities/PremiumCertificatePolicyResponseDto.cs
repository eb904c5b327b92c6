/*
 * Describes a JSON object for Newtonsoft.Json. Each JsonProperty attribute names the key that a
 * property is read from and written to, so the attribute string decides binding, not the C# name.
 * Every property with a concrete type (string, DateTimeOffset? or bool?) carries
 * NullValueHandling.Ignore, and every property typed object takes whatever JSON value arrives. On
 * reading, an object property gets a boxed primitive such as a string, long, double or bool for a
 * scalar, and a JObject or JArray for nested data, so callers check its runtime type before using
 * it. Nothing in the class computes, validates or relates one field to another.
 */
using System;
using Newtonsoft.Json;
// ReSharper disable InconsistentNaming
// ReSharper disable UnusedAutoPropertyAccessor.Global
// ReSharper disable UnusedAutoPropertyAccessor.Local

namespace TalsaRo.Core.NavigationEntities
{
    /// <summary>
    /// A plain mutable holder with a public parameterless constructor, so Newtonsoft can create it
    /// and set properties one key at a time. Under default settings, JSON keys with no matching
    /// attribute are dropped, and missing keys leave the property at its default.
    /// </summary>
    public class PremiumCertificatePolicyResponseDto
    {
        /// <summary>
        /// Key matching tries the exact name first and then ignores letter case, so "PolicyNumber"
        /// in JSON still binds here. With Ignore, a JSON null is skipped on read and a null value
        /// is left out on write, unlike the object properties, which are written as null.
        /// </summary>
        [JsonProperty("policyNumber", NullValueHandling = NullValueHandling.Ignore)]
        public string PolicyNumber { get; set; }

        /// <summary>
        /// Typed object, so ISO-style date text may already arrive as a DateTime under Newtonsoft's
        /// default date parsing and stay a string otherwise. Read it through its runtime type.
        /// </summary>
        [JsonProperty("transactionDate")]
        public object TransactionDate { get; set; }

        [JsonProperty("transactionTime")]
        public object TransactionTime { get; set; }

        [JsonProperty("relationType")]
        public object RelationType { get; set; }

        /// <summary>
        /// plan, planName, planShortDesc and planDetails are four independent keys; filling one
        /// leaves the others untouched.
        /// </summary>
        [JsonProperty("planName")]
        public object PlanName { get; set; }

        [JsonProperty("planShortDesc")]
        public object PlanShortDesc { get; set; }

        [JsonProperty("paymentEligDuration")]
        public object PaymentEligDuration { get; set; }

        [JsonProperty("mode")]
        public object Mode { get; set; }

        /// <summary>
        /// A JSON whole number lands here as a boxed long and a fraction as a boxed double, so
        /// casting straight to int throws InvalidCastException.
        /// </summary>
        [JsonProperty("noOfDues")]
        public object NoOfDues { get; set; }

        /// <summary>
        /// Held as text: a numeric JSON value is converted to its string form on read, so
        /// arithmetic needs parsing first. A null is skipped as with PolicyNumber.
        /// </summary>
        [JsonProperty("premium", NullValueHandling = NullValueHandling.Ignore)]
        public string Premium { get; set; }

        [JsonProperty("discountablePremium")]
        public object DiscountablePremium { get; set; }

        [JsonProperty("roi")]
        public object Roi { get; set; }

        /// <summary>
        /// The serializer parses the JSON date text into a DateTimeOffset and keeps its offset.
        /// Text that can't be parsed throws during deserialization rather than leaving null, while
        /// a JSON null or a missing key leaves null.
        /// </summary>
        [JsonProperty("commenceDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? CommenceDate { get; set; }

        [JsonProperty("nameOfAssured")]
        public object NameOfAssured { get; set; }

        /// <summary>
        /// If the JSON carries a list here, it arrives as a JArray rather than a typed collection,
        /// so callers walk its tokens themselves.
        /// </summary>
        [JsonProperty("dueDates")]
        public object DueDates { get; set; }

        [JsonProperty("cessDueDates")]
        public object CessDueDates { get; set; }

        [JsonProperty("agencyCode")]
        public object AgencyCode { get; set; }

        [JsonProperty("developmentOfficerCode")]
        public object DevelopmentOfficerCode { get; set; }

        [JsonProperty("plan")]
        public object Plan { get; set; }

        [JsonProperty("policyTerm")]
        public object PolicyTerm { get; set; }

        [JsonProperty("firstUnpaidPremiumDate")]
        public object FirstUnpaidPremiumDate { get; set; }

        [JsonProperty("dueUpto")]
        public object DueUpto { get; set; }

        [JsonProperty("noOfInstalment")]
        public object NoOfInstalment { get; set; }

        [JsonProperty("fyrPremium")]
        public object FyrPremium { get; set; }

        [JsonProperty("subPremium")]
        public object SubPremium { get; set; }

        [JsonProperty("serviceTax")]
        public object ServiceTax { get; set; }

        [JsonProperty("cessServiceTax")]
        public object CessServiceTax { get; set; }

        [JsonProperty("educationCess")]
        public object EducationCess { get; set; }

        [JsonProperty("cdCharge")]
        public object CdCharge { get; set; }

        [JsonProperty("premiumInterest")]
        public object PremiumInterest { get; set; }

        /// <summary>
        /// Independent of totalAmt, grandTotalAmount and totalAmountPayable further down; each key
        /// binds to its own property, and none is derived from another.
        /// </summary>
        [JsonProperty("totalAmount")]
        public object TotalAmount { get; set; }

        [JsonProperty("nextFup")]
        public object NextFup { get; set; }

        [JsonProperty("serviceBranch")]
        public object ServiceBranch { get; set; }

        [JsonProperty("receiptNo")]
        public object ReceiptNo { get; set; }

        /// <summary>
        /// Same null handling as PolicyNumber: a JSON null never overwrites it, and a null value
        /// isn't written.
        /// </summary>
        [JsonProperty("shortName", NullValueHandling = NullValueHandling.Ignore)]
        public string ShortName { get; set; }

        [JsonProperty("fullName")]
        public object FullName { get; set; }

        [JsonProperty("address1")]
        public object Address1 { get; set; }

        [JsonProperty("address2")]
        public object Address2 { get; set; }

        [JsonProperty("address3")]
        public object Address3 { get; set; }

        [JsonProperty("pin")]
        public object Pin { get; set; }

        [JsonProperty("dataCentre")]
        public object DataCentre { get; set; }

        [JsonProperty("fundType")]
        public object FundType { get; set; }

        [JsonProperty("addlPremium")]
        public object AddlPremium { get; set; }

        [JsonProperty("sumAssured")]
        public object SumAssured { get; set; }

        [JsonProperty("topupYearIndicator")]
        public object TopupYearIndicator { get; set; }

        [JsonProperty("policyStatus")]
        public object PolicyStatus { get; set; }

        [JsonProperty("dob")]
        public object Dob { get; set; }

        [JsonProperty("ageAtEntry")]
        public object AgeAtEntry { get; set; }

        [JsonProperty("paymentTime")]
        public object PaymentTime { get; set; }

        /// <summary>
        /// A nested JSON object here becomes a JObject, read by key rather than through typed
        /// properties.
        /// </summary>
        [JsonProperty("planDetails")]
        public object PlanDetails { get; set; }

        /// <summary>
        /// The C# name differs in letter case from the key revivalROIDetails; only the attribute
        /// string matters for binding.
        /// </summary>
        [JsonProperty("revivalROIDetails")]
        public object RevivalRoiDetails { get; set; }

        [JsonProperty("totalAmt")]
        public object TotalAmt { get; set; }

        /// <summary>
        /// Has three states: true, false, or null when the key was missing or null. Test HasValue
        /// or compare with true rather than reading .Value, which throws when null.
        /// </summary>
        [JsonProperty("eligible", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Eligible { get; set; }

        /// <summary>
        /// Null when absent, as with Eligible, so a missing key is not the same as false.
        /// </summary>
        [JsonProperty("lateFeeRequired", NullValueHandling = NullValueHandling.Ignore)]
        public bool? LateFeeRequired { get; set; }

        [JsonProperty("issueDate")]
        public object IssueDate { get; set; }

        [JsonProperty("receivedDate")]
        public object ReceivedDate { get; set; }

        [JsonProperty("collectingBranch")]
        public object CollectingBranch { get; set; }

        [JsonProperty("emailServicingBranch")]
        public object EmailServicingBranch { get; set; }

        [JsonProperty("refCode")]
        public object RefCode { get; set; }

        [JsonProperty("dueTo")]
        public object DueTo { get; set; }

        [JsonProperty("dueFrom")]
        public object DueFrom { get; set; }

        [JsonProperty("recordId")]
        public object RecordId { get; set; }

        [JsonProperty("multiplyFactor")]
        public object MultiplyFactor { get; set; }

        [JsonProperty("lateFee")]
        public object LateFee { get; set; }

        [JsonProperty("premiumPayingTerm")]
        public object PremiumPayingTerm { get; set; }

        [JsonProperty("policyBenefits")]
        public object PolicyBenefits { get; set; }

        [JsonProperty("lateFeeWaiver")]
        public object LateFeeWaiver { get; set; }

        [JsonProperty("discount")]
        public object Discount { get; set; }

        [JsonProperty("dueAmount")]
        public object DueAmount { get; set; }

        [JsonProperty("gracePeriodExtension")]
        public object GracePeriodExtension { get; set; }

        [JsonProperty("notEligibleCode")]
        public object NotEligibleCode { get; set; }

        [JsonProperty("taxExemption", NullValueHandling = NullValueHandling.Ignore)]
        public bool? TaxExemption { get; set; }

        /// <summary>
        /// Separate from statusShortDesc, errorStatus and policyStatus; each is bound from its own
        /// key.
        /// </summary>
        [JsonProperty("status")]
        public object Status { get; set; }

        [JsonProperty("maxTopupLimit")]
        public object MaxTopupLimit { get; set; }

        [JsonProperty("pastTopup")]
        public object PastTopup { get; set; }

        [JsonProperty("age")]
        public object Age { get; set; }

        [JsonProperty("eserviceEligible", NullValueHandling = NullValueHandling.Ignore)]
        public bool? EserviceEligible { get; set; }

        [JsonProperty("policyUlip", NullValueHandling = NullValueHandling.Ignore)]
        public bool? PolicyUlip { get; set; }

        [JsonProperty("noOfUnits")]
        public object NoOfUnits { get; set; }

        [JsonProperty("transactionReferenceNo")]
        public object TransactionReferenceNo { get; set; }

        [JsonProperty("bankReferenceNo")]
        public object BankReferenceNo { get; set; }

        [JsonProperty("branchEmail")]
        public object BranchEmail { get; set; }

        [JsonProperty("dateOfLastPayment")]
        public object DateOfLastPayment { get; set; }

        [JsonProperty("dateOfMaturity")]
        public object DateOfMaturity { get; set; }

        [JsonProperty("premierServiceTag")]
        public object PremierServiceTag { get; set; }

        [JsonProperty("year")]
        public object Year { get; set; }

        /// <summary>
        /// This key and policytype further down differ only by letter case. Exact matching comes
        /// first, so each binds to its own property, and a payload carrying one spelling fills just
        /// that one.
        /// </summary>
        [JsonProperty("policyType")]
        public object PolicyType { get; set; }

        [JsonProperty("statusShortDesc")]
        public object StatusShortDesc { get; set; }

        [JsonProperty("txType")]
        public object TxType { get; set; }

        [JsonProperty("notionalFup")]
        public object NotionalFup { get; set; }

        [JsonProperty("nav")]
        public object Nav { get; set; }

        [JsonProperty("altChannelId")]
        public object AltChannelId { get; set; }

        [JsonProperty("altChannelAllowed")]
        public object AltChannelAllowed { get; set; }

        [JsonProperty("riderPolicy", NullValueHandling = NullValueHandling.Ignore)]
        public bool? RiderPolicy { get; set; }

        [JsonProperty("minorChild", NullValueHandling = NullValueHandling.Ignore)]
        public bool? MinorChild { get; set; }

        [JsonProperty("fundTypeDesc")]
        public object FundTypeDesc { get; set; }

        [JsonProperty("accountingBookCode")]
        public object AccountingBookCode { get; set; }

        [JsonProperty("brokenPeriodLoanInterestDue")]
        public object BrokenPeriodLoanInterestDue { get; set; }

        [JsonProperty("brokenPeriodLoanInterestDueDate")]
        public object BrokenPeriodLoanInterestDueDate { get; set; }

        [JsonProperty("confirmationId")]
        public object ConfirmationId { get; set; }

        [JsonProperty("dateOfLoan")]
        public object DateOfLoan { get; set; }

        /// <summary>
        /// Error details arrive inside the same object as the data, alongside errorMessage and
        /// errorCode. Nothing here throws or flags an error, so a caller inspects these fields
        /// itself.
        /// </summary>
        [JsonProperty("errorStatus")]
        public object ErrorStatus { get; set; }

        [JsonProperty("errorMessage")]
        public object ErrorMessage { get; set; }

        [JsonProperty("fuliDate")]
        public object FuliDate { get; set; }

        [JsonProperty("grandTotalAmount")]
        public object GrandTotalAmount { get; set; }

        [JsonProperty("lastUpdateDate")]
        public object LastUpdateDate { get; set; }

        [JsonProperty("loanInterest")]
        public object LoanInterest { get; set; }

        [JsonProperty("loanInterestDueFrom")]
        public object LoanInterestDueFrom { get; set; }

        [JsonProperty("loanInterestDueTo")]
        public object LoanInterestDueTo { get; set; }

        /// <summary>
        /// loanOS and loanOutstanding are separate keys with separate properties; neither fills the
        /// other.
        /// </summary>
        [JsonProperty("loanOS")]
        public object LoanOs { get; set; }

        [JsonProperty("loanOutstanding")]
        public object LoanOutstanding { get; set; }

        [JsonProperty("loanRepaid")]
        public object LoanRepaid { get; set; }

        [JsonProperty("loanStatus")]
        public object LoanStatus { get; set; }

        [JsonProperty("servicingBranch")]
        public object ServicingBranch { get; set; }

        [JsonProperty("loanTibcoBuffer")]
        public object LoanTibcoBuffer { get; set; }

        [JsonProperty("referenceId")]
        public object ReferenceId { get; set; }

        /// <summary>
        /// As with the other bool? properties, absence and false stay distinguishable: this is
        /// false only when the JSON says false.
        /// </summary>
        [JsonProperty("payedPolicy", NullValueHandling = NullValueHandling.Ignore)]
        public bool? PayedPolicy { get; set; }

        [JsonProperty("advancePayedPolicy", NullValueHandling = NullValueHandling.Ignore)]
        public bool? AdvancePayedPolicy { get; set; }

        [JsonProperty("paymentOption")]
        public object PaymentOption { get; set; }

        [JsonProperty("paymentMethod")]
        public object PaymentMethod { get; set; }

        [JsonProperty("lastAccountDate")]
        public object LastAccountDate { get; set; }

        [JsonProperty("totalAmountPayable")]
        public object TotalAmountPayable { get; set; }

        /// <summary>
        /// Distinct from signatureData further down; both are kept as sent.
        /// </summary>
        [JsonProperty("signature")]
        public object Signature { get; set; }

        [JsonProperty("noBonusYears")]
        public object NoBonusYears { get; set; }

        [JsonProperty("bonusInfo")]
        public object BonusInfo { get; set; }

        [JsonProperty("gstPolicyInfo")]
        public object GstPolicyInfo { get; set; }

        [JsonProperty("stateCessPolicyInfo")]
        public object StateCessPolicyInfo { get; set; }

        [JsonProperty("spotRevival")]
        public object SpotRevival { get; set; }

        /// <summary>
        /// The C# names PolicyType and Policytype also differ only in case, which C# allows, so
        /// both properties coexist.
        /// </summary>
        [JsonProperty("policytype")]
        public object Policytype { get; set; }

        /// <summary>
        /// In this class it is unrelated to the spotRevival object above; setting one leaves the
        /// other untouched.
        /// </summary>
        [JsonProperty("isSpotRevivalAllowed", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsSpotRevivalAllowed { get; set; }

        [JsonProperty("discountApplicable", NullValueHandling = NullValueHandling.Ignore)]
        public bool? DiscountApplicable { get; set; }

        /// <summary>
        /// Binds from the key exactly as spelled in the attribute, apart from letter case.
        /// </summary>
        [JsonProperty("advancePaymetEligible", NullValueHandling = NullValueHandling.Ignore)]
        public bool? AdvancePaymetEligible { get; set; }

        /// <summary>
        /// Whatever JSON shape arrives is kept, so serializing the object again writes it back out,
        /// for example a JArray as the same array.
        /// </summary>
        [JsonProperty("selectedAdvancedDues")]
        public object SelectedAdvancedDues { get; set; }

        [JsonProperty("premiumDueList")]
        public object PremiumDueList { get; set; }

        [JsonProperty("signatureData")]
        public object SignatureData { get; set; }

        [JsonProperty("maturitySumAssured")]
        public object MaturitySumAssured { get; set; }

        [JsonProperty("paymentType")]
        public object PaymentType { get; set; }

        [JsonProperty("yearsBetween")]
        public object YearsBetween { get; set; }

        [JsonProperty("termCompleted")]
        public object TermCompleted { get; set; }

        [JsonProperty("maturityComplete")]
        public object MaturityComplete { get; set; }

        /// <summary>
        /// No unit or range is imposed: a JSON 5 arrives as a boxed long, and 0.05 as a boxed
        /// double.
        /// </summary>
        [JsonProperty("discountPercent")]
        public object DiscountPercent { get; set; }

        [JsonProperty("isBetweenDate")]
        public object IsBetweenDate { get; set; }

        [JsonProperty("errorCode")]
        public object ErrorCode { get; set; }

        [JsonProperty("fundValue")]
        public object FundValue { get; set; }

        [JsonProperty("gstInNumber")]
        public object GstInNumber { get; set; }

        /// <summary>
        /// Adding another key needs only another attributed property, since unmatched JSON keys are
        /// otherwise discarded.
        /// </summary>
        [JsonProperty("fyEndDate")]
        public object FyEndDate { get; set; }

    }
}
