/*
 * Holds one insurance policy's inputs (plan, Doc, Term, Ppt, Mode, Sa, premium, Fup and option
 * values) with its members, riders and top-ups or withdrawals, and derives dates, ages, counts,
 * tax and amounts from them, mostly by delegating to the IPlan in Plan. People are kept as
 * PolicyMember entries tagged with a MemberType, and riders are RiderDetail entries that must
 * point at one of those members. Changing Term, Ppt or Sa clears every rider, and setting Mode
 * zeroes rider premiums, so scalar fields must be set before riders are added. Age and
 * MaturityAmount are cached in fields. Copy and CopyForNavigation produce either a new
 * PolicyDetail or a flat PolicyDetailRecord.
 */
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Entities
{
    public class PolicyDetail : BaseEntity
    {
        private IList<TopupWithdrawal> _topupWithdrawals;
        /// <summary>
        /// Entries for Holder, JointHolder, Proposer and Others share one list, so lookups by type
        /// return the first match.
        /// </summary>
        private List<PolicyMember> _members = new List<PolicyMember>();
        private DateTime _doc;
        private IPlan _plan;
        private int _term;
        private int _ppt;
        /// <summary>
        /// Zero means "not set"; the AccumulationTerm getter then falls back to Ppt or Term.
        /// </summary>
        private int _accumulationTerm;
        private Mode _mode;
        private long _sa;
        private decimal _premium;
        private DateTime _fup;
        private LoyaltyBasedOn _loyaltyBasedOn;
        private decimal _laRate;
        private AnnuityOption _annuityOption;
        private Mode _annuityMode;
        /// <summary>
        /// Cached result of Plan.Age; zero means it has not been computed yet, so Doc, Plan and
        /// AddMember reset it to 0 to force a recompute.
        /// </summary>
        private int _age;
        private decimal _futureBonusRate;
        private decimal _bonusRate;
        private decimal _bonusStepRate;
        private decimal _bonusRateAfterPpt;
        private bool _excludeLaInMaturity;
        private IEntityValidator<PolicyDetail> _validator;
        private bool _roundOffForTax;
        /// <summary>
        /// Created on first read of Riders; code that must not create it reads this field directly
        /// and checks for null.
        /// </summary>
        private IList<RiderDetail> _riders;
        private int _childAge;
        /// <summary>
        /// Cached result of MaturityAmount; zero means it has not been computed yet.
        /// </summary>
        private long _maturityAmount;
        private int _installment;
        private Mode _installmentMode;
        private SurvivalBenefitOption _survivalBenefitOption;
        private FundType _fundType;
        private decimal _nav;
        private decimal _annualReturn;
        private DateTime _calculationOn;
        private CancerCoverOption _cancerCoverOption;
        private int _payPremiumForYears;
        private bool _keralaCess;

        public PolicyDetail()
            : this(null)
        {
        }

        public PolicyDetail(object key)
            : base(key)
        {
        }


        /// <summary>
        /// Resolved from the MvvmCross container on first access, then reused for the life of this
        /// instance.
        /// </summary>
        public IEntityValidator<PolicyDetail> Validator
        {
            get { return _validator ?? (_validator = Mvx.Resolve<IEntityValidator<PolicyDetail>>()); }
        }

        public IList<PolicyMember> Members
        {
            get { return _members; }
        }

        /// <summary>
        /// Setting null removes the holder entry along with that member's riders; any other value
        /// goes through AddMember, which checks the name and replaces the previous holder.
        /// </summary>
        public Member Holder
        {
            get { return GetMember(MemberType.Holder); }
            set
            {
                if (value == null)
                    RemoveMember(MemberType.Holder);
                else
                    AddMember(MemberType.Holder, value);
            }
        }
        public Member JointHolder
        {
            get { return GetMember(MemberType.JointHolder); }
            set
            {
                if (value == null)
                    RemoveMember(MemberType.JointHolder);
                else
                    AddMember(MemberType.JointHolder, value);
            }
        }
        public Member Proposer
        {
            get { return GetMember(MemberType.Proposer); }
            set
            {
                if (value == null)
                    RemoveMember(MemberType.Proposer);
                else
                    AddMember(MemberType.Proposer, value);
            }
        }
        /// <summary>
        /// Only entries of type Others, sorted by member name, returning the Member objects rather
        /// than the PolicyMember wrappers.
        /// </summary>
        public List<Member> OtherHolders
        {
            get
            {
                return _members.Where(m => m.MemberType == MemberType.Others).OrderBy(m => m.Member.Name).Select(m => m.Member).ToList();
            }
        }

        /// <summary>
        /// With a plan set, the age comes from the plan's own rule for that role at Doc, and Others
        /// yields 0; without a plan, it is the plain age at Doc from the member's Dob. If no member
        /// of that type exists, the result is 0 either way.
        /// </summary>
        private int MemberAge(MemberType type)
        {
            Member member = GetMember(type);
            if (member != null)
            {
                if (_plan != null)
                {
                    switch (type)
                    {
                        case MemberType.Holder:
                            return _plan.HolderAge(this, _doc);
                        case MemberType.JointHolder:
                            return _plan.JointHolderAge(this, _doc);
                        case MemberType.Proposer:
                            return _plan.ProposerAge(this, _doc);
                        default:
                            return 0;
                    }
                }
                return Helper.Age(false, member.Dob, _doc);

            }
            return 0;

        }
        public int HolderAge
        {
            get { return MemberAge(MemberType.Holder); }
        }
        public int JointHolderAge
        {
            get { return MemberAge(MemberType.JointHolder); }
        }
        public int ProposerAge
        {
            get { return MemberAge(MemberType.Proposer); }
        }
        // Holder's birth date; validators key age messages on both spellings.
        public DateTime HolderDob => Holder?.Dob ?? DateTime.MinValue;
        public DateTime HolederDob => HolderDob;
        /// <summary>
        /// Needs Plan to be set; the amount is the plan's annuity at the plan's own annuity start
        /// date.
        /// </summary>
        public decimal Annuity => Plan.Annuity(this, Plan.AnnuityStartDate(this), false);
        public DateTime Doc
        {
            get { return _doc; }
            set
            {
                _doc = value;
                _age = 0;
            }
        }
        public IPlan Plan
        {
            get { return _plan; }
            set
            {
                _plan = value;
                _age = 0;
            }
        }
        /// <summary>
        /// Assigning the same value does nothing; a different value clears every rider, because a
        /// rider's term and ppt were chosen against the old value.
        /// </summary>
        public int Term
        {
            get { return _term; }
            set
            {
                if (_term != value)
                {
                    _term = value;
                    RemoveAllRiders();
                }
            }
        }
        public int Ppt
        {
            get { return _ppt; }
            set
            {
                if (_ppt != value)
                {
                    _ppt = value;
                    RemoveAllRiders();
                }
            }
        }
        /// <summary>
        /// Zero means premiums run for the full Ppt; see MaxFupPossibleAsPerStopPremium.
        /// </summary>
        public int PayPremiumForYears
        {
            get { return _payPremiumForYears; }
            set
            {
                if (_payPremiumForYears != value)
                {
                    _payPremiumForYears = value;
                }
            }
        }
        /// <summary>
        /// Falls back in order: explicit value, then Ppt when it exceeds 1, then Term. Example:
        /// explicit 0, Ppt 10, Term 20 gives 10; explicit 0, Ppt 1, Term 20 gives 20.
        /// </summary>
        public int AccumulationTerm
        {
            get
            {
                if (_accumulationTerm > 0)
                    return _accumulationTerm;
                else if ((_ppt) > 1)
                    return _ppt;
                else
                    return _term;
            }
            set
            {
                if (_accumulationTerm != value)
                {
                    _accumulationTerm = value;
                }
            }
        }
        /// <summary>
        /// Each assignment, even of the same value, zeroes every rider's premium so riders are
        /// priced again for the new mode.
        /// </summary>
        public Mode Mode
        {
            get { return _mode; }
            set
            {
                _mode = value;
                RemovePremiumFromRider();
            }
        }
        /// <summary>
        /// Reads and writes the same _mode field as Mode, with the same effect on rider premiums.
        /// </summary>
        public Mode PlanMode
        {
            get { return _mode; }
            set
            {
                _mode = value;
                RemovePremiumFromRider();
            }
        }
        /// <summary>
        /// As with Term, only a changed value clears the riders.
        /// </summary>
        public long Sa
        {
            get { return _sa; }
            set
            {
                if (_sa != value)
                {
                    _sa = value;
                    RemoveAllRiders();
                }
            }
        }
        public SurvivalBenefitOption SurvivalBenefitOption
        {
            get { return _survivalBenefitOption; }
            set { _survivalBenefitOption = value; }
        }
        public FundType FundType
        {
            get { return _fundType; }
            set { _fundType = value; }
        }
        public decimal Nav
        {
            get { return _nav; }
            set { _nav = value; }
        }
        public decimal AnnualReturn
        {
            get { return _annualReturn; }
            set { _annualReturn = value; }
        }
        public decimal Premium
        {
            get { return _premium; }
            set { _premium = value; }
        }
        public CancerCoverOption CancerCoverOption
        {
            get { return _cancerCoverOption; }
            set { _cancerCoverOption = value; }
        }
        /// <summary>
        /// The plan computes tax on the base premium, with Doc passed as both date arguments;
        /// without a plan the result is 0.
        /// </summary>
        public decimal ServiceTax
        {
            get
            {
                decimal serviceTax = 0;
                if (Plan != null)
                {
                    serviceTax = Plan.ServiceTax(_premium, this, _doc, _doc);
                }
                return serviceTax;
            }
        }
        /// <summary>
        /// Base premium plus the same tax that ServiceTax returns; it is 0 when there is no plan,
        /// not the bare premium.
        /// </summary>
        public decimal PremiumWithTax
        {
            get
            {
                decimal premiumWithTax = 0;
                if (Plan != null)
                {
                    decimal serviceTax = Plan.ServiceTax(_premium, this, _doc, _doc);
                    premiumWithTax = _premium + serviceTax;
                }
                return premiumWithTax;
            }
        }
        /// <summary>
        /// Computed once and cached while non-zero. It needs _plan to be set.
        /// </summary>
        public long MaturityAmount
        {
            get
            {
                if ((_maturityAmount) == 0)
                {
                    // The plan works from the current Fup, so Fup is moved to MaxFupPossible to
                    // price the policy as if every premium were paid. The finally block puts the
                    // caller's Fup back even when SurvivalAmount throws.
                    DateTime originalFup = Fup;
                    try
                    {
                        _fup = MaxFupPossible;
                        _maturityAmount = _plan.SurvivalAmount(this, MaturityDate);
                    }
                    finally
                    {
                        Fup = originalFup;
                    }
                }
                return _maturityAmount;
            }
        }
        public DateTime Fup
        {
            get { return _fup; }
            set { _fup = value; }
        }

        public DateTime CalculationOn
        {
            get { return _calculationOn; }
            set { _calculationOn = value; }
        }
        public LoyaltyBasedOn LoyaltyBasedOn
        {
            get { return _loyaltyBasedOn; }
            set { _loyaltyBasedOn = value; }
        }
        public decimal LaRate
        {
            get { return _laRate; }
            set { _laRate = value; }
        }
        public AnnuityOption AnnuityOption
        {
            get { return _annuityOption; }
            set { _annuityOption = value; }
        }
        public Mode AnnuityMode
        {
            get { return _annuityMode; }
            set { _annuityMode = value; }
        }
        public decimal BonusRate
        {
            get { return _bonusRate; }
            set { _bonusRate = value; }
        }
        public decimal BonusStepRate
        {
            get { return _bonusStepRate; }
            set { _bonusStepRate = value; }
        }
        public decimal BonusRateAfterPpt
        {
            get { return _bonusRateAfterPpt; }
            set { _bonusRateAfterPpt = value; }
        }

        public int ChildAge
        {
            get { return _childAge; }
            set { _childAge = value; }
        }
        public int Installment
        {
            get { return _installment; }
            set { _installment = value; }
        }
        public Mode InstallmentMode
        {
            get { return _installmentMode; }
            set { _installmentMode = value; }
        }
        public bool KeralaCess
        {
            get { return _keralaCess; }
            set { _keralaCess = value; }
        }



        /// <summary>
        /// Cached in _age only while a plan and a real Doc exist; otherwise _age is forced back to
        /// 0. A plan age of 0 is never treated as cached and is recomputed on each read.
        /// </summary>
        public int Age
        {
            get
            {
                if (_plan != null && _doc > DateTime.MinValue)
                {
                    if (_age == 0)
                        _age = _plan.Age(this, _doc);
                }
                else _age = 0;
                return _age;
            }
        }
        /// <summary>
        /// Not cached, unlike Age; the plan recomputes it on each read.
        /// </summary>
        public int AgeLastBirthday
        {
            get
            {
                if (_plan != null && _doc > DateTime.MinValue)
                {
                    return _plan.AgeLastBirthday(this, _doc);
                }
                else
                    return 0;
            }
        }
        /// <summary>
        /// Needs _plan to be set, and unlike Age it is neither guarded nor cached.
        /// </summary>
        public int AgeOnDate(DateTime calculationOn)
        {
            return _plan.Age(this, calculationOn);
        }
        /// <summary>
        /// Returns the first entry of the given type, or null when none exists.
        /// </summary>
        private Member GetMember(MemberType memberType)
        {
            var policyMember = _members.Where(x => x.MemberType == memberType).FirstOrDefault();
            if (policyMember == null) return null;
            else return policyMember.Member;
        }
        /// <summary>
        /// Compares names exactly across all member types and returns the first match.
        /// </summary>
        public Member GetMemberByName(string name)
        {
            var policyMember = _members.Where(x => x.Member.Name == name).FirstOrDefault();
            if (policyMember == null) return null;
            else return policyMember.Member;
        }
        /// <summary>
        /// Only Holder and JointHolder entries are removed here, together with every rider attached
        /// to that member. The break is required because the list is changed inside the foreach.
        /// </summary>
        private void RemoveMember(MemberType memberType)
        {
            if (memberType == MemberType.Holder || memberType == MemberType.JointHolder)
            {
                foreach (var item in _members)
                {
                    if (item.MemberType == memberType)
                    {
                        RemoveRiderDetail(item.Member);
                        _members.Remove(item);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Resets the cached age, since Age may depend on who the members are.
        /// </summary>
        private void AddMember(MemberType memberType, Member member, long sa = 0)
        {
            _age = 0;
            if (member == null)
                throw new ArgumentNullException();

            // A name may not hold two different non-proposer roles, while a proposer may share a
            // name with any of them. Example: adding "A" as JointHolder while "A" is Holder throws
            // "A is already defined as Holder".
            if (memberType != MemberType.Proposer)
            {
                var otherPolicyMember = _members.Where(m => m.Member.Name == member.Name && m.MemberType != memberType && m.MemberType != MemberType.Proposer).FirstOrDefault();
                if (otherPolicyMember != null)
                    throw new Exception(string.Format("{0} is already defined as {1}", otherPolicyMember.Member.Name, Enum.GetName(typeof(MemberType), otherPolicyMember.MemberType)));
            }
            else
            {
                // A proposer must be at least 18 at Doc.
                if (Helper.Age(false, member.Dob, Doc) < 18)
                    throw new Exception("Minor cannot be defined as proposer");
            }

            // Replaces any earlier entry of the same type, which only has an effect for Holder and
            // JointHolder.
            RemoveMember(memberType);
            bool exists = false;
            // An Others entry with the same name is updated in place, taking the new Member and
            // Sa, so the list keeps one Others entry per name.
            if (memberType == MemberType.Others)
            {
                foreach (var policyMember in _members)
                {
                    if (policyMember.MemberType == MemberType.Others && policyMember.Member.Name == member.Name)
                    {
                        exists = true;
                        policyMember.Member = member;
                        policyMember.Sa = sa;
                        break;
                    }
                }
            }
            if (!exists)
                _members.Add(new PolicyMember { MemberType = memberType, Member = member, Sa = sa });
        }
        /// <summary>
        /// Takes any member type and applies the same rules as the Holder, JointHolder and Proposer
        /// setters.
        /// </summary>
        public void AddOtherHolder(Member member, MemberType memberType)
        {
            AddMember(memberType, member);
        }
        /// <summary>
        /// Matches with == and removes only the first match. The loop stops right away because the
        /// list was changed during enumeration, and the member's riders are left as they are.
        /// </summary>
        public void RemoveOtherHolder(Member member)
        {
            foreach (var policyMember in _members)
            {
                if (policyMember.Member == member)
                {
                    _members.Remove(policyMember);
                    break;
                }
            }
        }
        /// <summary>
        /// One mode period before MaxFupPossible. Example: Doc plus Ppt 10 gives the maximum Fup,
        /// and if MonthsInMode returns 12 the last payment falls 12 months earlier.
        /// </summary>
        public DateTime LastPaymentDate
        {
            get
            {
                return Helper.AddMonths(MaxFupPossible, -1 * Helper.MonthsInMode(_mode));
            }
        }
        /// <summary>
        /// Doc moved forward by Ppt years, the point at which all premiums have been paid.
        /// </summary>
        public DateTime MaxFupPossible
        {
            get
            {
                return Helper.AddYears(_doc, _ppt);
            }
        }

        public DateTime LastPaymentDateAsPerStopPremium
        {
            get
            {
                return Helper.AddMonths(MaxFupPossibleAsPerStopPremium, -1 * Helper.MonthsInMode(_mode));
            }
        }
        /// <summary>
        /// Premiums stop at the earlier of Ppt and PayPremiumForYears, and 0 means Ppt. Example:
        /// Ppt 20 with PayPremiumForYears 12 gives Doc plus 12; 25 or 0 gives Doc plus 20.
        /// </summary>
        public DateTime MaxFupPossibleAsPerStopPremium
        {
            get
            {
                var stopPremium = 0;
                if (_payPremiumForYears == 0)
                {
                    stopPremium = _ppt;
                }
                else
                {
                    stopPremium = _payPremiumForYears;
                }
                return Helper.AddYears(_doc, Math.Min(_ppt, stopPremium));
            }
        }
        public DateTime MaturityDate
        {
            get
            {
                return Helper.AddYears(_doc, _term);
            }
        }
        /// <summary>
        /// Needs _plan to be set; ExpiryDate and RiskStartDate below instead return
        /// DateTime.MinValue when there is no plan.
        /// </summary>
        public DateTime AnnuityStartDate
        {
            get
            {
                return _plan.AnnuityStartDate(this);
            }
        }
        public DateTime ExpiryDate
        {
            get
            {
                if (_plan != null)
                    return _plan.PolicyExpiryDate(this);
                return DateTime.MinValue;
            }
        }
        public DateTime AccumulationUpto
        {
            get
            {
                return Helper.AddYears(_doc, AccumulationTerm);
            }
        }
        /// <summary>
        /// Without a plan the status is Unknown rather than an exception.
        /// </summary>
        public PolicyStatus Status(DateTime calculationOn)
        {
            if (_plan != null)
                return _plan.Status(this, calculationOn);
            return PolicyStatus.Unknown;
        }
        public int YearsCompleted(DateTime calculationOn)
        {
            return Helper.Age(false, _doc, calculationOn);
        }
        public int MonthsCompleted(DateTime calculationOn)
        {
            return Helper.AgeInMonths(false, _doc, calculationOn);
        }
        /// <summary>
        /// Whole years from Doc to Fup, counted by Helper.Age.
        /// </summary>
        public int PremiumPaidInYears
        {
            get
            {
                return Helper.Age(false, _doc, _fup);
            }
        }
        /// <summary>
        /// Months from Doc to Fup divided by months per mode, with integer division dropping part
        /// periods. Example: 30 months with a mode of 3 months gives 10.
        /// </summary>
        public int NoOfPremiumPaid
        {
            get
            {
                return Helper.AgeInMonths(false, _doc, _fup) / Helper.MonthsInMode(_mode);
            }
        }
        /// <summary>
        /// Example: Ppt 15 with MonthsInMode returning 3 gives 15 * 12 / 3 = 60 premiums.
        /// </summary>
        public int TotalNoOfPremiums
        {
            get
            {
                return _ppt * 12 / Helper.MonthsInMode(_mode);
            }
        }
        public DateTime RiskStartDate
        {
            get
            {
                if (_plan != null)
                    return _plan.RiskStartDate(this);
                return DateTime.MinValue;
            }
        }
        public bool ExcludeLaInMaturity
        {
            get { return _excludeLaInMaturity; }
            set
            {
                _excludeLaInMaturity = value;
            }
        }
        public IList<RiderDetail> Riders
        {
            get
            {
                if (_riders == null)
                    _riders = new List<RiderDetail>();
                return _riders;
            }
        }
        /// <summary>
        /// The Sa of the DAB rider, or 0 when there is none; if several match, the last one in the
        /// list wins.
        /// </summary>
        public long AccidentSa
        {
            get
            {
                long accidentSa = 0;
                foreach (var rider in Riders)
                {
                    if (rider.Rider.Id == Constants.DabRiderId)
                    {
                        accidentSa = rider.Sa;
                    }

                }
                return accidentSa;
            }
        }

        /// <summary>
        /// Needs _plan to be set.
        /// </summary>
        public string PlanNo
        {
            get
            {
                return _plan.No;
            }
        }

        /// <summary>
        /// The rider's member must already be in Members, and Ppt must be non-zero, so Term, Ppt,
        /// Sa and the members need to be in place before riders are added.
        /// </summary>
        public void AddRiderDetail(RiderDetail riderDetail)
        {
            // Rider, member, term and ppt are required. Only the PWB rider may have a zero Sa.
            if (riderDetail.Rider == null || riderDetail.Member == null || riderDetail.Term == 0 || riderDetail.Ppt == 0 || (riderDetail.Rider.Id != Constants.PwbRiderId && riderDetail.Sa == 0))
                throw new ArgumentNullException();

            bool memberSpecified = false;
            foreach (var policyMember in _members)
            {
                if (policyMember.Member == riderDetail.Member)
                {
                    memberSpecified = true;
                    break;
                }
            }

            if (!memberSpecified)
                throw new InvalidOperationException("Member not added to member list");

            RiderDetail existingRiderDetail = null;

            // A rider that allows several per policy matches on rider and member. Any other rider
            // matches on the rider alone, so a second one updates the first, moving it to the new
            // member, instead of being added.
            foreach (var rd in Riders)
            {
                if (rd.Rider.AllowMultipleInOnePolicy)
                {
                    if (rd.Rider == riderDetail.Rider && rd.Member == riderDetail.Member)
                    {
                        existingRiderDetail = rd;
                        break;
                    }
                }
                else
                {
                    if (rd.Rider == riderDetail.Rider)
                    {
                        existingRiderDetail = rd;
                        break;
                    }
                }
            }

            // Updating in place keeps the existing entry's Id.
            if (existingRiderDetail != null)
            {
                existingRiderDetail.Member = riderDetail.Member;
                existingRiderDetail.Term = riderDetail.Term;
                existingRiderDetail.Ppt = riderDetail.Ppt;
                existingRiderDetail.Sa = riderDetail.Sa;
                existingRiderDetail.Premium = riderDetail.Premium;
            }
            else
                Riders.Add(riderDetail);

            if (Plan != null && Plan is IJointLife && JointHolder != null)
            {
                RiderDetail jointRiderDetail = new RiderDetail()
                {
                    Rider = riderDetail.Rider,
                    Member = JointHolder,
                    Term = riderDetail.Rider.Term(this, JointHolder, Doc),
                    Ppt = riderDetail.Ppt,
                };
                jointRiderDetail.Premium = riderDetail.Rider.Premium(this, jointRiderDetail, _doc);
            }
        }

        /// <summary>
        /// Does nothing if the rider list was never created. It walks backwards so removals do not
        /// shift entries still to be visited, and removes every entry with the same rider and
        /// member. On a joint-life plan with a joint holder, it also removes that rider's entry for
        /// the joint holder.
        /// </summary>
        public void RemoveRiderDetail(RiderDetail riderDetail)
        {
            if (_riders == null) return;
            for (int i = _riders.Count - 1; i >= 0; i--)
            {
                var rd = _riders[i];
                if (rd.Rider == riderDetail.Rider && rd.Member == riderDetail.Member)
                {
                    _riders.Remove(rd);
                }
                if (Plan != null && Plan is IJointLife && JointHolder != null)
                {
                    if (rd.Rider == riderDetail.Rider && rd.Member == JointHolder)
                    {
                        _riders.Remove(rd);
                    }
                }
            }
        }
        /// <summary>
        /// Removes every rider attached to the given member, walking backwards for the same index
        /// reason as above.
        /// </summary>
        private void RemoveRiderDetail(Member member)
        {
            if (_riders != null)
            {
                for (int i = _riders.Count - 1; i >= 0; i--)
                {
                    if (_riders[i].Member == member)
                    {
                        _riders.Remove(_riders[i]);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the first rider with that id, or null.
        /// </summary>
        public RiderDetail Rider(int riderId)
        {
            return Riders.Where(x => x.Rider.Id == riderId).FirstOrDefault();
        }
        /// <summary>
        /// Needs _plan to be set. Each scheduled payment becomes its own record, and each return is
        /// added to the first record with the same date or gets a new one; return amounts are cut
        /// to whole numbers. Example: a premium and a return on the same date end up in one record
        /// with both filled.
        /// </summary>
        public IList<CashInOutRecord> CashFlow()
        {
            List<CashInOutRecord> cashFlow = new List<CashInOutRecord>();
            foreach (var p in _plan.PaymentSchedule(this, false, false))
            {
                cashFlow.Add(new CashInOutRecord { Date = p.Date, Premium = p.Amount });
            }
            foreach (var rs in _plan.ReturnSchedule(this))
            {
                var cia = cashFlow.Where(x => x.Date == rs.Date).FirstOrDefault();
                if (cia != null)
                {
                    cia.Return += (long)rs.Amount;
                }
                else cashFlow.Add(new CashInOutRecord { Date = rs.Date, Return = (long)rs.Amount });
            }
            // Sorted by date because returns that match no payment date are added at the end.
            cashFlow = cashFlow.OrderBy(x => x.Date).ToList();
            return cashFlow;
        }


        private void RemoveAllRiders()
        {
            if (_riders != null)
                _riders.Clear();
        }
        /// <summary>
        /// Counts only payments strictly before the earlier of Fup and calculationOn, so a payment
        /// due on that day is not counted; each amount is cut to int before summing. Without a plan
        /// the result is 0.
        /// </summary>
        public int TotalPremiumPaid(bool withoutRiders, bool withoutServiceTax, DateTime calculationOn)
        {
            int amtPaid = 0;
            DateTime noLaterThan = new DateTime(Math.Min(Fup.Ticks,calculationOn.Ticks));

            if (_plan != null)
            {
                foreach (PaymentRecord pr in _plan.PaymentSchedule(this, withoutRiders, withoutServiceTax))
                {
                    if (pr.Date < noLaterThan)
                    {
                        amtPaid += (int)pr.Amount;
                    }
                }
            }
            return amtPaid;
        }

        /// <summary>
        /// Needs Plan to be set. It builds a flat record that refers to plan and rider by number or
        /// id and holds its own member records.
        /// </summary>
        public PolicyDetailRecord CopyForNavigation()
        {
            PolicyDetailRecord p = new PolicyDetailRecord();
            p.Id = Id;
            p.PlanNo = Plan.No;
            p.Doc = Doc;
            p.Term = Term;
            p.Ppt = Ppt;
            p.PayPremiumForYears = PayPremiumForYears;
            p.AccumulationTerm = AccumulationTerm;
            p.Mode = Mode;
            p.Sa = Sa;
            p.Premium = Premium;
            p.Fup = Fup;
            p.LoyaltyBasedOn = LoyaltyBasedOn;
            p.LaRate = LaRate;
            p.AnnuityOption = AnnuityOption;
            p.AnnuityMode = AnnuityMode;
            p.BonusStepRate = BonusStepRate;
            p.BonusRate = BonusRate;
            p.BonusRateAfterPpt = BonusRateAfterPpt;
            p.ChildAge = ChildAge;
            p.CalculationOn = CalculationOn;
            p.Premium = Premium;
            p.PremiumWithTax = PremiumWithTax;
            p.Installment = Installment;
            p.InstallmentMode = InstallmentMode;
            p.SurvivalBenefitOption = SurvivalBenefitOption;
            p.CancerCoverOption = CancerCoverOption;
            p.FundType = FundType;
            p.Nav = Nav;
            p.AnnualReturn = AnnualReturn;
            p.KeralaCess = KeralaCess;

            foreach (PolicyMember pm in Members)
            {
                // A member with a blank name is given its type name, such as "Holder", so the
                // record always has some name.
                PolicyMemberRecord pmr = pm.CopyForNavigation();
                if (string.IsNullOrWhiteSpace(pmr.Member.Name))
                    pmr.Member.Name = pmr.MemberType.ToString();
                p.Members.Add(pmr);
            }
            foreach (RiderDetail riderDetail in Riders)
            {
                MemberRecord member = null;
                // Riders are linked to the copied member records by comparing the string forms of
                // the member Ids, because the record holds copies rather than the original
                // members.
                foreach (PolicyMemberRecord pmr in p.Members)
                {
                    if (pmr.Member.Id.ToString() == riderDetail.Member.Id.ToString())
                    {
                        member = pmr.Member;
                        break;
                    }
                }
                // Every rider's member must be among Members, or the whole copy fails.
                if (member == null)
                    throw new Exception("Rider Member Not defined");
                p.Riders.Add(new RiderDetailRecord()
                {
                    Id = riderDetail.Id.ToString(),
                    Member = member,
                    RiderId = riderDetail.Rider.Id,
                    Term = riderDetail.Term,
                    Ppt = riderDetail.Ppt,
                    Sa = riderDetail.Sa,
                    Premium = riderDetail.Premium,
                });

            }
            foreach (var twd in this.TopupWithdrawals)
            {
                p.TopupWithdrawals.Add(new TopupWithdrawalRecord()
                {
                    Id = twd.Id.ToString(),
                    Date = twd.Date,
                    CashOut = twd.CashOut,
                    CashIn = twd.CashIn,
                });
            }
            return p;
        }

        /// <summary>
        /// With newId false the copy and its members, riders and top-ups keep their Ids; with true
        /// they all get fresh entities.
        /// </summary>
        public PolicyDetail Copy(bool newId = false)
        {
            PolicyDetail p;
            if (!newId)
                p = new PolicyDetail(Id);
            else
                p = new PolicyDetail();
            return CopyContent(p, newId);
        }
        /// <summary>
        /// Plan and Doc are set first, and Term, Ppt, Sa and Mode before any rider is added,
        /// because those setters clear riders or zero their premiums. Adding riders first would
        /// lose them.
        /// </summary>
        private PolicyDetail CopyContent(PolicyDetail target, bool newId)
        {
            target.Plan = this.Plan;
            target.Doc = Doc;
            target.Term = Term;
            target.Ppt = Ppt;
            target.PayPremiumForYears = PayPremiumForYears;
            // Copies the effective value, so a source that fell back to Ppt or Term gives a target
            // with that value stored explicitly.
            target.AccumulationTerm = AccumulationTerm;
            target.Mode = Mode;
            target.Sa = Sa;
            target.Premium = Premium;
            target.Fup = Fup;
            target.LoyaltyBasedOn = LoyaltyBasedOn;
            target.LaRate = LaRate;
            target.AnnuityOption = AnnuityOption;
            target.AnnuityMode = AnnuityMode;
            target.BonusStepRate = BonusStepRate;
            target.BonusRate = BonusRate;
            target.BonusRateAfterPpt = BonusRateAfterPpt;
            target.ChildAge = ChildAge;
            target.CalculationOn = CalculationOn;
            target.Premium = Premium;
            target.Installment = Installment;
            target.InstallmentMode = InstallmentMode;
            target.SurvivalBenefitOption = SurvivalBenefitOption;
            target.CancerCoverOption = CancerCoverOption;
            target.FundType = FundType;
            target.Nav = Nav;
            target.AnnualReturn = AnnualReturn;
            target.KeralaCess = KeralaCess;

            // The entries are added to the list directly rather than through AddMember, so no name
            // or age check runs and the target's cached age stays 0.
            foreach (PolicyMember pm in Members)
            {
                if (newId)
                    target.Members.Add(new PolicyMember { Member = pm.Member, MemberType = pm.MemberType, Sa = pm.Sa });
                else
                    target.Members.Add(new PolicyMember(pm.Id) { Member = pm.Member, MemberType = pm.MemberType, Sa = pm.Sa });
            }
            // Riders are also added directly rather than through AddRiderDetail, so the copied
            // Premium values are kept.
            foreach (RiderDetail riderDetail in Riders)
            {
                if (newId)
                    target.Riders.Add(new RiderDetail
                    {
                        Member = riderDetail.Member,
                        Rider = riderDetail.Rider,
                        Term = riderDetail.Term,
                        Ppt = riderDetail.Ppt,
                        Sa = riderDetail.Sa,
                        Premium = riderDetail.Premium
                    });
                else
                    target.Riders.Add(new RiderDetail(riderDetail.Id)
                    {
                        Member = riderDetail.Member,
                        Rider = riderDetail.Rider,
                        Term = riderDetail.Term,
                        Ppt = riderDetail.Ppt,
                        Sa = riderDetail.Sa,
                        Premium = riderDetail.Premium
                    });

            }
            foreach (TopupWithdrawal twd in this.TopupWithdrawals)
            {
                if (newId)
                    target.TopupWithdrawals.Add(new TopupWithdrawal
                    {
                        Date = twd.Date,
                        CashIn = twd.CashIn,
                        CashOut = twd.CashOut,
                    });
                else
                    target.TopupWithdrawals.Add(new TopupWithdrawal(twd.Id)
                    {
                        Date = twd.Date,
                        CashIn = twd.CashIn,
                        CashOut = twd.CashOut
                    });
            }
            return target;
        }
        /// <summary>
        /// For each rider of another policy, builds a detail whose term, ppt and maximum Sa the
        /// rider computes against this policy, with the same member and no premium set. A rider
        /// that AddRiderDetail rejects, for example because its member is not in this policy, is
        /// skipped silently so the rest are still tried.
        /// </summary>
        public void AddAllRiders(PolicyDetail policyDetail)
        {
            foreach (RiderDetail riderDetail in policyDetail.Riders)
            {
                RiderDetail rd = new RiderDetail()
                {
                    Rider = riderDetail.Rider,
                    Member = riderDetail.Member,
                    Term = riderDetail.Rider.Term(this, riderDetail.Member, _doc),
                    Ppt = riderDetail.Rider.Ppt(this, riderDetail.Member, _doc),
                    Sa = riderDetail.Rider.MaxAmount(this)
                };
                try
                {
                    this.AddRiderDetail(rd);
                }
                catch { }
            }

        }

        /// <summary>
        /// A fresh empty list is created on first read, or after null has been assigned.
        /// </summary>
        public IList<TopupWithdrawal> TopupWithdrawals
        {
            get { return _topupWithdrawals ?? (_topupWithdrawals = new List<TopupWithdrawal>()); }
            set { _topupWithdrawals = value; }
        }

        /// <summary>
        /// Takes the earlier of the next due date that Helper.NextFup works out from Doc and mode
        /// and MaxFupPossible, so it never goes past the end of Ppt.
        /// </summary>
        public DateTime NextFup(DateTime calculationOn)
        {
            return new DateTime(Math.Min(MaxFupPossible.Ticks, Helper.NextFup(_doc, calculationOn, _mode).Ticks));
        }

        // Set premium for riders to 0, so that it will be calculated as per the new plan mode when accessed.
        private void RemovePremiumFromRider()
        {
            // Only riders already created are touched, and the rider list is not created here.
            if (_riders != null)
            {
                foreach (RiderDetail riderDetail in _riders)
                {
                    riderDetail.Premium = decimal.Zero;
                }
            }
        }
    }
}
