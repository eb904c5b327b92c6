/*
 * Provides predicates over PolicyDetail that the term rider validator combines to decide whether a
 * policy's term, premium paying term and accumulation term admit the rider. Each method returns a
 * new Specification wrapping one lambda. Ppt 1 marks single premium throughout, Term equal to Ppt
 * marks regular payment, and any other Ppt marks limited payment.
 */
using System.Linq.Expressions;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Riders
{
    public static class TermRiderSpecifications
    {
        public static Specification<PolicyDetail> RegularPptWithTerm10To35()
        {
            return new Specification<PolicyDetail>(x => x.Term == x.Ppt && x.Ppt != 1 && x.Term >= 10 && x.Term <= 35);
        }

        public static Specification<PolicyDetail> SinglePptWithTerm5To35()
        {
            // Plan 863 alone allows single-premium terms up to 40; every other plan stops at 35.
            return new Specification<PolicyDetail>(x => ((x.Plan.Id == 863 && x.Ppt == 1 && x.Term >= 5 && x.Term <= 40) ||
                                                          (x.Plan.Id != 863 && x.Ppt == 1 && x.Term >= 5 && x.Term <= 35)));
        }

        public static Specification<PolicyDetail> LimitedPpt()
        {
            // Limited payment accepts only terms of 15, 20 or 25 and no values in between.
            return  new Specification<PolicyDetail>(x =>  x.Term != x.Ppt && x.Ppt != 1 && (x.Term == 15 || x.Term == 20 || x.Term == 25));
        }

        public static Specification<PolicyDetail> AccumulationSameAsPpt()
        {
            // Ppt 6 is treated like single premium in the two accumulation rules: it is excluded
            // here and accepted alongside 1 in AccumulationWithSinglePpt.
            return new Specification<PolicyDetail>(x => x.AccumulationTerm == x.Ppt && x.AccumulationTerm != 0 && x.Ppt != 1 && x.Ppt != 6);
        }

        public static Specification<PolicyDetail> AccumulationWithSinglePpt()
        {
            // Needs a non-zero accumulation term of 10, 15 or 20 that differs from the Ppt.
            return new Specification<PolicyDetail>(x => x.AccumulationTerm != x.Ppt && x.AccumulationTerm != 0 && (x.Ppt == 1 || x.Ppt == 6) && (x.AccumulationTerm == 10 || x.AccumulationTerm == 15 || x.AccumulationTerm == 20));
        }

        public static Specification<PolicyDetail> RegularPptWithTerm5To35()
        {
            return new Specification<PolicyDetail>(x => x.Term == x.Ppt && x.Ppt != 1 && x.Term >= 5 && x.Term <= 35);
        }

        public static Specification<PolicyDetail> LimitedPptWithTerm10To35()
        {
            return new Specification<PolicyDetail>(x => x.Term != x.Ppt && x.Ppt != 1 && x.Term >= 10 && x.Term <= 35);
        }




    }
}
