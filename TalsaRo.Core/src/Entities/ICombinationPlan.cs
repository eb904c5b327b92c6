/*
 * Declares what a combination plan must provide. It exposes fixed eligibility data: dates, allowed
 * genders, entry-age bounds and a birthday flag. Its methods take a Combination and derive ages,
 * allowed terms, a premium floor and a start age. Compute turns one Combination into a list of
 * PolicyDetail entries, and Validator supplies the rule set for checking a Combination before
 * that.
 */
using TalsaRo.Core.Entities.Rules;
using System;
using System.Collections.Generic;

namespace TalsaRo.Core.Entities
{
    public interface ICombinationPlan
    {
        int Id { get; }

        string Name { get; }

        DateTime StartDate { get; }

        DateTime ApplicableFrom { get; }

        DateTime EndDate { get; }

        bool MaleAllowed { get; }

        bool FemaleAllowed { get; }

        int MinEntryAge { get; }

        int MaxEntryAge { get; }

        bool NearBirthday { get; }

        CombinationBasedOn BasedOn { get; }

        /// <summary>
        /// Every age method fixes its result at calculationOn, so one combination gives different
        /// ages for different dates.
        /// </summary>
        int Age(Combination combination, DateTime calculationOn);

        int AgeLastBirthday(Combination combination, DateTime calculationOn);

        int ProposerAge(Combination combination, DateTime calculationOn);

        int HolderAge(Combination combination, DateTime calculationOn);

        int JointHolderAge(Combination combination, DateTime calculationOn);

        /// <summary>
        /// The last parameter picks among several members of the same memberType by their position
        /// in the list.
        /// </summary>
        int MemberAge(Combination combination, DateTime calculationOn, MemberType memberType, int PositionOfMemberInListWhenMultiple);

        /// <summary>
        /// Both term methods return lists of allowed values; IsTermValid tests a single term
        /// against the same combination.
        /// </summary>
        IList<int> Term(Combination combination);

        IList<int> TermWithoutInstallment(Combination combination);

        bool IsTermValid(Combination ombination, int term);

        int MinTerm();

        int MaxTerm(Combination combination);

        int MaturityAge();

        decimal MinPremium(Combination combination);

        bool DabApplicable { get; }

        IList<string> Highlights { get; }

        IList<PolicyDetail> Compute(Combination combination);

        int BenefitStartAge(Combination combination);

        EntityValidatorBase<Combination> Validator { get; }
    }
}
