/*
 * Declares BasicPremium lookups by plan. The single-record overloads take age, term and ppt, plus
 * either year with sa, an option, or an option with gender. The list overloads narrow by age, term
 * or gender.
 */
using System.Collections.Generic;
using TalsaRo.Core.Entities;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Services
{
    public interface IBasicPremiumService
    {
        BasicPremium BasicPremium(int planId, int age, int term, int ppt, int year, int? sa);

        IList<BasicPremium> BasicPremium(int planId);
        IList<BasicPremium> BasicPremium(int planId, int age);
        IList<BasicPremium> BasicPremium(int planId, int age, int term);
        IList<BasicPremium> BasicPremium(int planId, int age, Gender gender);

        BasicPremium BasicPremium(int planId, int age, int term, int ppt, int? option);

        BasicPremium BasicPremium(int planId, int age, int term, int ppt, int option, Gender gender);
    }
}
