using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MvvmCross;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Gives a new plan for its number: plan NNN is class LicPlanNNN, built with its services from
    /// the IoC container. An unknown number throws, and the message tells the user so.
    /// </summary>
    public class PlanFactory : IPlanFactory
    {
        private static readonly Dictionary<string, Type> Plans = typeof(PlanFactory).Assembly.GetTypes()
            .Where(t => !t.IsAbstract && typeof(IPlan).IsAssignableFrom(t) && Regex.IsMatch(t.Name, @"^LicPlan\d+$"))
            .ToDictionary(t => t.Name.Substring(7));

        public IPlan CreateInstance(string planNo)
        {
            if (!Plans.TryGetValue(planNo?.Trim() ?? string.Empty, out Type type))
                throw new ArgumentException($"Invalid Plan No {planNo}");
            return (IPlan)Mvx.IoCProvider.IoCConstruct(type);
        }
    }
}
