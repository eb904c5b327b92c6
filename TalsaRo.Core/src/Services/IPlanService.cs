/*
 * Queries IPlan entries: all plans, or plans split into active and expired as of a given date with
 * optional name filtering, and one plan found by its number string.
 */
using System;
using System.Collections.Generic;

namespace TalsaRo.Core.Services
{
    public interface IPlanService
    {
        IList<Entities.IPlan> AllPlans ();
        IList<Entities.IPlan> ExpiredPlans(DateTime date);
        IList<Entities.IPlan> ActivePlans(DateTime date);
        IList<Entities.IPlan> ExpiredPlansWithName(string name, DateTime date);
        IList<Entities.IPlan> ActivePlansWithName(string name, DateTime date);
        IList<Entities.IPlan> PlansWithName(string name);
        Entities.IPlan FindByNo(string no);
    }
}
