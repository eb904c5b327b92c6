/*
 * Presents the candidate Term or Ppt values a plan allows for a given entry age and returns the
 * one the user picks. Prepare copies the navigation parameter and resolves the plan by number.
 * InitItems then builds a throwaway PolicyDetail and asks the plan for its values. Each value
 * becomes a TermPpt row holding the term and the age reached at its end. Typing into No filters
 * that fixed list, and DoSelectCommand publishes the chosen row through the messenger with the
 * Tag, then closes.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Repositories;
using TalsaRo.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;

namespace TalsaRo.Core.ViewModels
{
    /// <summary>
    /// Tag chooses which list is built, "Term" or "Ppt". Term and AccumulationTerm are read only in
    /// Ppt mode.
    /// </summary>
    public class TermSearchViewModelParam
    {
        public string Tag { get; set; }
        public string PlanNo { get; set; }
        public int Age { get; set; }
        public int Term { get; set; }
        public int AccumulationTerm { get; set; }
        public DateTime Doc { get; set; }
        public SurvivalBenefitOption SurvivalBenefitOption { get; set; }
    }

    public class TermSearchViewModel : BaseViewModel<TermSearchViewModelParam>
    {
        private IPlanService _planService;
        private readonly IMvxNavigationService _navigationService;
        private int _age;
        private int _term;
        private int _accumulationTerm;
        private IPlan _plan;
        private DateTime _doc;
        private SurvivalBenefitOption _survivalBenefitOption;
        /// <summary>
        /// _termPpts is the full list, built once. _items is what the view shows: either that same
        /// list instance or a filtered copy of it.
        /// </summary>
        private IList<TermPpt> _termPpts = new List<TermPpt>();
        private IList<TermPpt> _items;

        public TermSearchViewModel(IPlanService planService, IMvxNavigationService navigationService)
        {
            _planService = planService;
            _navigationService = navigationService;
        }

        /// <summary>
        /// The fields must be assigned before InitItems, which reads them. If FindByNo yields null,
        /// the list stays empty.
        /// </summary>
        public override void Prepare(TermSearchViewModelParam parameter)
        {
            this.Tag = parameter.Tag;
            this._term = parameter.Term;
            this._age = parameter.Age;
            this._accumulationTerm = parameter.AccumulationTerm;
            this._doc = parameter.Doc;
            this._survivalBenefitOption = parameter.SurvivalBenefitOption;
            this._plan = _planService.FindByNo(parameter.PlanNo);
            this.InitItems();
        }

        public IList<TermPpt> Items
        {
            get
            {
                // The list is created lazily, so a binding never receives null, even before
                // Prepare runs or when there is no plan.
                if (_items == null)
                {
                    _items = new List<TermPpt>();
                }

                return _items;
            }
            set
            {
                _items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        public string TermCaption
        {
            get
            {
                return this.Tag;
            }
            // The setter keeps nothing; it only re-raises the notification, so the view re-reads
            // Tag.
            set
            {
                this.RaisePropertyChanged(() => TermCaption);
            }
        }

        public string MaturityAgeCaption
        {
            get
            {
                // For example, Tag "Term" gives "Mat Age", while "Ppt" or any other tag gives the
                // PPT wording.
                if (this.Tag == "Term")
                {
                    return "Mat Age";
                }
                else
                {
                    return "Age on Completion of PPT";
                }
            }
            set
            {
                this.RaisePropertyChanged(() => MaturityAgeCaption);
            }
        }

       private string _no;
        public string No
        {
            get
            {
                return _no;
            }
            set
            {
                _no = value;
                // The list is filtered before No's own change is announced.
                UpdateItems(value);
                RaisePropertyChanged(() => No);
            }
        }

        public string Tag { get; private set; }

        public ICommand DoSelectCommand
        {
            get
            {
                return new MvxCommand<TermPpt>((termPpt) =>
                {
                    // The message carries this view model, the chosen row and Tag, so the listener
                    // can tell which field it fills. A fresh CancellationToken is never cancelled.
                    this.Messenger.Publish(new TermPptMessage(this, termPpt, Tag));
                    _navigationService.Close(this, new CancellationToken());
                });
            }
        }

        private void InitItems()
        {
            if (this._plan != null)
            {
                IList<int> invs = null;
                var pol = new PolicyDetail();
                pol.Doc = _doc;
                pol.Plan = _plan;
                // The birth date is set the given number of years before today, so the plan sees
                // that age. The name and gender are fixed placeholders.
                pol.Holder = new Member() { Name = "Holder", Dob = Helper.AddYears(DateTime.Today, -this._age), Gender = Gender.Male };
                pol.SurvivalBenefitOption = _survivalBenefitOption;
                if (this.Tag == "Term")
                {
                    invs = _plan.Term(pol);
                }
                else if (this.Tag == "Ppt")
                {
                    // Only Ppt mode copies the chosen term and accumulation term onto the policy
                    // before asking the plan.
                    pol.Term = _term;
                    pol.AccumulationTerm = _accumulationTerm;
                    invs = _plan.Ppt(pol);
                }

                foreach (var inv in invs)
                {
                    // For example, age 30 and a value of 15 give Term 15 and Age 45.
                    _termPpts.Add(new TermPpt()
                    {
                        Term = inv,
                        Age = this._age + inv
                    });
                }
                // This assigns the field directly, bypassing the setter, so no change notification
                // is raised here.
                _items = _termPpts;
            }
        }

        /// <summary>
        /// The filter is a substring match on the term's decimal text, so "2" matches 12, 20 and
        /// 25. An empty search restores the full list, and with no plan nothing changes.
        /// </summary>
        private void UpdateItems(string search)
        {
            if (this._plan != null)
            {
                if (!String.IsNullOrEmpty(search))
                {
                    var invs = _termPpts.Where(x => x.Term.ToString().Contains(search));
                    if (invs != null)
                    {
                        // ToList fixes the result into a new list that is separate from _termPpts.
                        Items = invs.ToList();
                    }
                    else
                    {
                        Items = new List<TermPpt>();
                    }
                }
                else
                {
                    Items = this._termPpts;
                }
            }
        }
    }
}
