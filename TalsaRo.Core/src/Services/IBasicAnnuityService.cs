/*
 * Declares two annuity lookups: a single rate chosen by mode and deferment period, and the full
 * row list for a plan, option and ages.
 */
using TalsaRo.Core.NavigationEntities;
using System.Collections.Generic;

namespace TalsaRo.Core.Services
{
    public interface IBasicAnnuityService
    {
        decimal BasicAnnuity(int PlanOption, AnnuityOption annuityOption, int age, int jointAge, Mode mode, int defermentPeriod);
        IList<BasicAnnuityDto> BasicAnnuity(int planId, AnnuityOption annuityOption, int age, int jointAge);
    }
}
