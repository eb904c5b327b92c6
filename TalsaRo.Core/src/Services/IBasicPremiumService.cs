/*
 * Declares the premium lookups. Some overloads return a single row matched by term and Ppt
 * together with a year and sum assured, an option, or an option and gender; others return row
 * lists by plan, age, term or gender.
 */
using TalsaRo.Core.NavigationEntities;
using System.Collections.Generic;

namespace TalsaRo.Core.Services
{
    public interface IBasicPremiumService
    {
        BasicPremium BasicPremium(int planId, int age, int term, int ppt, int year, int? sa);
        BasicPremium BasicPremium(int planId, int age, int term, int ppt, int? option);
        IList<BasicPremium> BasicPremium(int planId);
        IList<BasicPremium> BasicPremium(int planId, int age);
        IList<BasicPremium> BasicPremium(int planId, int age, int term);
        IList<BasicPremium> BasicPremium(int planId, int age, Gender gender);
        BasicPremium BasicPremium(int planId, int age, int term, int ppt, int option, Gender gender);
    }
}
