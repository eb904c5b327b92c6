/*
 * Gives the survival benefit options valid for a policy, its default option and a display name per
 * option id. BasicPremium returns rows looked up by age, option and gender, without a policy.
 */
using System.Collections.Generic;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Entities.Plans
{
    public interface ISurvivalBenefitOption
    {
        IList<SurvivalBenefitOptionRecord> SurvivalBenefitOptions(PolicyDetail policyDetail);

        SurvivalBenefitOption DefaultSurvivalBenefitOption(PolicyDetail policyDetail);

        string SurvivalBenefitOptionName(SurvivalBenefitOption id);

        IList<BasicPremium> BasicPremium(int age, SurvivalBenefitOption option, Gender gender);

    }
}
