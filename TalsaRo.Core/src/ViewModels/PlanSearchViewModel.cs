/*
 * Lets the user pick a plan. The list starts with the plans the injected plan service reports as
 * active on a date, and each change to the search text replaces it with a name search. Selecting a
 * plan publishes a PlanSelectedMessage carrying that plan, then closes this view model.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Messages;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Plugin.Messenger;

using System;
using System.Collections.Generic;
using System.Windows.Input;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.ViewModels
{
    public class PlanSearchViewModel: BaseViewModel<PlanSearchViewModelParam>
    {
        IPlanService _planService;
        private readonly IMvxNavigationService _navigationService;

        string _name;
        IList<IPlan> _plans;

        public PlanSearchViewModel(IPlanService planService, IMvxNavigationService navigationService)
        {
            _planService = planService;
            _navigationService = navigationService;
        }

        public override void Prepare(PlanSearchViewModelParam parameter)
        {
            if (parameter != null)
            {
                // A null parameter and an unset Date both fall back to today. An unset Date keeps
                // the DateTime.MinValue default.
                if (parameter.Date > DateTime.MinValue)
                {
                    Plans = _planService.ActivePlans(parameter.Date);
                }
                else
                {
                    Plans = _planService.ActivePlans(DateTime.Today);
                }
            }
            else
            {
                Plans = _planService.ActivePlans(DateTime.Today);
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                // Each edit of the search text reruns the name query, replacing the date-based
                // list or the previous search result.
                Plans = _planService.PlansWithName(_name);
                RaisePropertyChanged(() => Name);
            }
        }

        public IList<IPlan> Plans
        {
            get => _plans;
            set
            {
                _plans = value;
                RaisePropertyChanged(() => Plans);
            }
        }

        public ICommand DoPlanSelectCommand
        {
            get
            {
                return new MvxCommand<IPlan>( (IPlan plan) =>
                 {
                     // The message goes out before Close, so subscribers receive the chosen plan
                     // and this view model as sender.
                     Messenger.Publish(new PlanSelectedMessage(this, plan));
                     _navigationService.Close(this);
                 });
            }
        }
    }

    /// <summary>
    /// Leaving Date unset means today's active plans, as handled in Prepare.
    /// </summary>
    public class PlanSearchViewModelParam
    {
        public DateTime Date { get; set; }
    }

}
