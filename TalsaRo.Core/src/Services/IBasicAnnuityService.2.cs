/*
 * Declares two BasicAnnuity overloads: given a mode and deferment period it yields one decimal,
 * and without them it yields a list of BasicAnnuityDto records.
 */
using System.Collections.Generic;
using TalsaRo.Core.Entities;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Services
{
    public interface IBasicAnnuityService
    {
        decimal BasicAnnuity (int planId, AnnuityOption annuityOption, int age, int jointAge, Mode mode, int defermentPeriod);
        IList<BasicAnnuityDto> BasicAnnuity (int planId, AnnuityOption annuityOption, int age, int jointAge);
    }
}
