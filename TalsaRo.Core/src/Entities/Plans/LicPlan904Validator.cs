/*
 * Checks a policy under plan 904 against a fixed set of named rules that the constructor registers
 * with the validator base, each pairing a predicate on the policy with an error message and the
 * field it is reported against. The predicates cover commencement date, entry ages for holder,
 * spouse and children, maturity age, premium term, payment mode, daily benefit amounts for each
 * member and term and accident rider amounts. Private helpers scan the policy's member list and
 * rider list, taking the first entry of a given member type or rider id and returning 0 when none
 * is found, so rules about an absent spouse or rider mostly pass on that zero.
 */
using System;
using System.Linq.Expressions;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;


namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Every rule reads the plan through IHealth for daily benefits, so the policy's Plan must
    /// implement IHealth or the cast or the null from "as" will throw during evaluation.
    /// </summary>
    public class LicPlan904Validator : EntityValidatorBase<PolicyDetail>
    {
        /// <summary>
        /// Each rule is registered under a distinct key; the third argument names the input field
        /// the message is attached to.
        /// </summary>
        public LicPlan904Validator()
        {
            // A nullable comparison with a null Doc is false, so the null test and the MinValue
            // test together reject both a missing date and a default date.
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));

            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate), "Doc must be greater than Plan Applicable Date", "Doc"));

            AddValidation("HolderAgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => x.HolderAge >= x.Plan.MinEntryAge && x.HolderAge <= x.Plan.MaxEntryAge),
                    "Principal Insured Age must be between 18 & 65 years last birthday", "HolderDob"));

            // With no joint holder object the age test is skipped entirely; otherwise
            // JointHolderAge must lie within the plan's inclusive entry-age bounds.
            AddValidation("JointHolderAgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => x.JointHolder == null || (x.JointHolderAge >= x.Plan.MinEntryAge && x.JointHolderAge <= x.Plan.MaxEntryAge)),
                    "Spouse Age must be between 18 & 65 years last birthday", "HolederDob"));

            AddValidation("ChildAgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => ValidChildAge(x)),
                    "Child Age must be between 3 months and 17 years last birthday", "HolederDob"));

            // Uses the policy Age plus Term, inclusive: age 45 with term 35 gives 80 and passes,
            // while term 36 gives 81 and fails.
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => x.Term + x.Age <= 80), "Max Maturity Age must be 80 years (last birthday)", "Term"));

            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => x.Ppt == x.Term), "PPT and Term must be same", "Ppt"));

            // Plan.Mode(Ppt) yields the modes allowed for that premium term; the selected mode
            // passes if it is in that list, and Mode.All passes regardless.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All), "Selected Mode not allowed under this plan", "Mode"));

            // Bounds apply to the daily benefit derived from the holder's sum assured, not to the
            // sum assured itself; a policy with no holder member gives 0 and fails.
            AddValidation("HolderSAWithinRange", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => MemberIdb(x, MemberType.Holder) >= 1000 && MemberIdb(x, MemberType.Holder) <= 4000), "Principal Insured IDB must be between 1000 & 4000", "Sa"));

            AddValidation("HolderSAMultipleOf", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => MemberIdb(x, MemberType.Holder) % (x.Plan as IHealth).IdbMultipleOf == 0), "Principal Insured IDB must be multiple of 1000", "Sa"));

            // When no joint holder member exists, MemberIdb returns 0 for the spouse side, so this
            // rule compares 0 with the holder's benefit.
            AddValidation("JointHolderSALessThanHolder", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => MemberIdb(x, MemberType.JointHolder) <= MemberIdb(x, MemberType.Holder)), "Spouse IDB must be <= Principal Insured IDB", "Sa"));

            AddValidation("JointHolderSAWithinRange", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => x.JointHolder == null || (MemberIdb(x, MemberType.JointHolder) >= 1000 && MemberIdb(x, MemberType.JointHolder) <= 4000)), "Spouse IDB must be between 1000 & 4000", "Sa"));

            AddValidation("JointHolderSAMultipleOf", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => x.JointHolder == null || MemberIdb(x, MemberType.JointHolder) % (x.Plan as IHealth).IdbMultipleOf == 0), "Spouse IDB must be multiple of 1000", "Sa"));

            // The comparison target is the spouse's benefit, falling back to the holder's when the
            // spouse's is 0.
            AddValidation("ChildSALessThanSpouse", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => ChildIdbLessThanSpouse(x)), "Child IDB must be <= Principal Insured IDB", "Sa"));

            AddValidation("ChildSAWithinRange", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => ChildIdbWithinRange(x)), "Child IDB must be between 1000 & 4000", "Sa"));

            AddValidation("ChildSAMultipleOf", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => ChildIdbMultipleOf(x)), "Child IDB must be multiple of 1000", "Sa"));

            // A zero amount means the rider is not taken and passes; any non-zero amount must
            // reach 100000.
            AddValidation("HolderMinTermRider", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => MemberRiderSa(x, x.Holder, RiderId.TermRiderNew) == 0
                    || (MemberRiderSa(x, x.Holder, RiderId.TermRiderNew) >= 100000)), "Principal Insured Term Rider SA must be >= 100000", "Sa"));

            // The rider amount is compared with the member's raw sum assured, not the derived
            // daily benefit.
            AddValidation("HolderMaxTermRider", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => (MemberRiderSa(x, x.Holder, RiderId.TermRiderNew) <= MemberSa(x, MemberType.Holder))),
                    "Principal Insured Term Rider SA must be <= Primary Insured MSB Sa", "Sa"));

            AddValidation("HolderTermRiderMultipleOf", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => (MemberRiderSa(x, x.Holder, RiderId.TermRiderNew) % 5000) == 0), "Principal Term Rider SA must be multiple of 1,00,000", "Sa"));

            AddValidation("SpouseMinTermRider", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => MemberRiderSa(x, x.JointHolder, RiderId.TermRiderNew) == 0
                    || (MemberRiderSa(x, x.JointHolder, RiderId.TermRiderNew) >= 100000)), "Spouse Term Rider SA must be >= 100000", "Sa"));

            AddValidation("SpouseMaxTermRider", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => (MemberRiderSa(x, x.JointHolder, RiderId.TermRiderNew) <= MemberSa(x, MemberType.JointHolder))),
                    "spouse Term Rider SA must be <= MSB Sa", "Sa"));

            AddValidation("SpouseTermRiderMultipleOf", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => (MemberRiderSa(x, x.JointHolder, RiderId.TermRiderNew) % 5000) == 0), "Spouse Term Rider SA must be multiple of 5,000", "Sa"));

            AddValidation("HolderMinDab", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => MemberRiderSa(x, x.Holder, RiderId.AccidentDisability) == 0
                    || (MemberRiderSa(x, x.Holder, RiderId.AccidentDisability) >= 25000)), "Principal Insured Accident Benefit SA must be >= 25,000", "Sa"));

            // An accident benefit cannot exceed the same member's term rider amount, so a non-zero
            // accident benefit with no term rider (amount 0) fails.
            AddValidation("HolderMaxDab", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => (MemberRiderSa(x, x.Holder, RiderId.AccidentDisability) <= MemberRiderSa(x, x.Holder, RiderId.TermRiderNew))),
                    "Principal Insured DAB SA must be <= Primary Insured Term Rider Sa", "Sa"));

            AddValidation("HolderDabMultipleOf", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => (MemberRiderSa(x, x.Holder, RiderId.AccidentDisability) % 5000) == 0), "Principal Term Rider SA must be multiple of 5,000", "Sa"));

            AddValidation("SpouseMinDab", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => MemberRiderSa(x, x.JointHolder, RiderId.AccidentDisability) == 0
                    || (MemberRiderSa(x, x.JointHolder, RiderId.AccidentDisability) >= 25000)), "Spouse Accident Benefit SA must be >= 25,000", "Sa"));

            AddValidation("SpouseMaxDab", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => (MemberRiderSa(x, x.JointHolder, RiderId.AccidentDisability) <= MemberRiderSa(x, x.JointHolder, RiderId.TermRiderNew))),
                    "Spouse DAB SA must be <= Spouse Term Rider Sa", "Sa"));

            AddValidation("SpouseDABMultipleOf", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => (MemberRiderSa(x, x.JointHolder, RiderId.AccidentDisability) % 5000) == 0), "Spouse DAB SA must be multiple of 5,000", "Sa"));

            // Rejects the policy if any rider is attached to a child or parent member.
            AddValidation("RiderNotAllowed", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => RidersNotAllowed(x)),
                    "Term Rider & DAB not allowed except PI & Spouse", "Sa"));
        }

        /// <summary>
        /// Returns false at the first child whose age, taken at the commencement date using the
        /// plan's nearest-birthday setting, is under 3 months or 18 years or more; with no children
        /// it returns true.
        /// </summary>
        private bool ValidChildAge(PolicyDetail policyDetail)
        {
            var result = true;
            foreach (var member in policyDetail.Members)
            {
                if (member.MemberType == MemberType.Child)
                {
                    var ageInMonths = Helper.AgeInMonths(policyDetail.Plan.NearBirthday, member.Member.Dob, policyDetail.Doc);
                    var ageInYear = Helper.Age(policyDetail.Plan.NearBirthday, member.Member.Dob, policyDetail.Doc);
                    // Example: a child 2 months old fails on months; one aged 18 in years fails on
                    // years; 17 years 11 months passes.
                    if (ageInMonths < 3 || ageInYear >= 18)
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Converts the first member of the given type's sum assured into a daily benefit through
        /// the plan; returns 0 when no member of that type exists.
        /// </summary>
        private int MemberIdb(PolicyDetail policyDetail, MemberType memberType)
        {
            var idb = 0;
            foreach (var member in policyDetail.Members)
            {
                if (member.MemberType == memberType)
                {
                    idb = ((IHealth)policyDetail.Plan).InitialDailyBenefit(member.Sa);
                    break;
                }
            }
            return idb;
        }

        /// <summary>
        /// Same lookup as MemberIdb but returns the sum assured unconverted, used to cap term rider
        /// amounts.
        /// </summary>
        private long MemberSa(PolicyDetail policyDetail, MemberType memberType)
        {
            long sa = 0;
            foreach (var member in policyDetail.Members)
            {
                if (member.MemberType == memberType)
                {
                    sa = member.Sa;
                    break;
                }
            }
            return sa;
        }

        /// <summary>
        /// Returns true when no child's daily benefit exceeds the reference benefit; stops at the
        /// first child that does.
        /// </summary>
        private bool ChildIdbLessThanSpouse(PolicyDetail policyDetail)
        {
            var result = true;
            // Example: no spouse member gives 0, so a holder benefit of 3000 becomes the cap and a
            // child at 4000 fails.
            var spouseIDB = MemberIdb(policyDetail, MemberType.JointHolder);
            if (spouseIDB == 0)
                spouseIDB = MemberIdb(policyDetail, MemberType.Holder);

            foreach (var member in policyDetail.Members)
            {
                if (member.MemberType == MemberType.Child)
                {
                    if ((policyDetail.Plan as IHealth).InitialDailyBenefit(member.Sa) > spouseIDB)
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Applies the same 1000 to 4000 inclusive bounds as the adult rules to every child,
        /// stopping at the first out of range.
        /// </summary>
        private bool ChildIdbWithinRange(PolicyDetail policyDetail)
        {
            var result = true;
            foreach (var member in policyDetail.Members)
            {
                if (member.MemberType == MemberType.Child)
                {
                    var idb = (policyDetail.Plan as IHealth).InitialDailyBenefit(member.Sa);
                    if (idb < 1000 || idb > 4000)
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Each child's derived benefit must divide evenly by the plan's IdbMultipleOf; no children
        /// means true.
        /// </summary>
        private bool ChildIdbMultipleOf(PolicyDetail policyDetail)
        {
            var result = true;
            foreach (var member in policyDetail.Members)
            {
                if (member.MemberType == MemberType.Child)
                {
                    if ((policyDetail.Plan as IHealth).InitialDailyBenefit(member.Sa) % (policyDetail.Plan as IHealth).IdbMultipleOf != 0)
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the first rider linked to the given member whose rider id equals the enum value;
        /// returns 0 when none matches, which the rider rules treat as not taken.
        /// </summary>
        private long MemberRiderSa(PolicyDetail policyDetail, Member member, RiderId riderId)
        {
            long sa = 0;
            foreach (var rider in policyDetail.Riders)
            {
                if (rider.Member == member && rider.Rider.Id == (int)riderId)
                {
                    sa = rider.Sa;
                    break;
                }
            }
            return sa;
        }

        /// <summary>
        /// Checks every rider without stopping early; any one attached to a child or parent sets
        /// the result to false.
        /// </summary>
        private bool RidersNotAllowed(PolicyDetail policyDetail)
        {
            var result = true;
            foreach (var rider in policyDetail.Riders)
            {
                // A rider whose member is not in the member list maps to Others, which this rule
                // allows.
                var memberType = GetMemberType(policyDetail, rider.Member);
                if (memberType == MemberType.Child
                    || memberType == MemberType.Parent)
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the type of the first policy member matching the given member, or Others when no
        /// entry matches.
        /// </summary>
        private MemberType GetMemberType(PolicyDetail policyDetail, Member member)
        {
            var memberType = MemberType.Others;
            foreach (var policyMember in policyDetail.Members)
            {
                if (policyMember.Member == member)
                {
                    return policyMember.MemberType;
                }
            }
            return memberType;
        }
    }
}
