/*
 * Collects the child, the parent and the three milestone payouts (graduation, post-graduation and
 * marriage) for a child-care combination, and turns them into a list of lump-sum details on the
 * shared Combination. Most setters call the base UpdateValues with a field key, and
 * ValidateEnteredValues sends each key to a validator that parses the text, records errors and
 * writes the result back into Combination. UpdateCombinationDetail rebuilds the whole detail list
 * from the current text fields each time, and UpdateViewModel reads the Combination back into
 * those fields. The child and parent are chosen on other screens: a command sets one of two flags
 * and navigates, and a later messenger message is routed by those flags to UpdateChild or
 * UpdateParent, after which both flags are cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Services;
using MvvmCross.Plugin.Messenger;
using TalsaRo.Core.Messages;
using MvvmCross.Navigation;
using TalsaRo.Core.Helpers.Enums;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Commands;

namespace TalsaRo.Core.ViewModels
{
    /// <summary>
    /// Screen state for child-care combinations, built on CombinationViewModel, which supplies
    /// Combination, Errors, Messenger, UpdateValues and the shared fields handled by
    /// base.ValidateEnteredValues.
    /// </summary>
    public class ChildCareViewModel : CombinationViewModel
    {
        /// <summary>
        /// MvvmCross messenger subscriptions are weak by default, so these tokens are kept for the
        /// life of the view model to keep both handlers subscribed.
        /// </summary>
        MvxSubscriptionToken _mvxMessageProspectiveClientSavedMessage;
        MvxSubscriptionToken _mvxMessageTokenSelectedMessage;
        private IProspectiveClientService _prospectiveClientService;
        private readonly IMvxNavigationService _navigationSerivce;
        /// <summary>
        /// Route flags for the next selection or save message: the child flag sends the result to
        /// UpdateChild, the parent flag to UpdateParent, and the child flag wins when both are set.
        /// Both are cleared after a message is handled.
        /// </summary>
        private bool _showOnSaveOfParent;
        private bool _showOnSaveOfChild;


        #region Datafields
        private string _parentDob;
        private string _parentAge;
        private string _childName;
        private string _childDob;
        private string _childAge;
        private string _graduationAge;
        private string _graduationAmount;
        private string _postGraduationAge;
        private string _postGraduationAmount;
        private string _marriageAge;
        private string _marriageAmount;
        private string _betweenMilestoneAmount;
        private string _minRiskCover;
        /// <summary>
        /// Starts true, matching the value Refresh restores.
        /// </summary>
        private bool _includeDab = true;
        private bool _isJeevanUmangVisible;
        private bool _isChildCareVisible;
        private bool _isMarriageFundVisible;
        #endregion

        #region Properties

        private string _parentName = string.Empty;
        public string ParentName
        {
            get { return _parentName; }
            set
            {
                // The equality check means assigning the same name again does not run UpdateValues
                // or raise a change.
                if (_parentName != value)
                {
                    _parentName = value;
                    // UpdateValues is called before the change is raised, so validation and any
                    // rebuilt state are in place when bindings read the new value.
                    UpdateValues(ChildCareFields.ParentName);
                    RaisePropertyChanged(() => ParentName);
                }
            }
        }



        /// <summary>
        /// Display-only: unlike ParentName, this setter does not call UpdateValues. The value comes
        /// from UpdateParent or UpdateViewModel, not from the user.
        /// </summary>
        public string ParentDob
        {
            get { return _parentDob; }
            set
            {
                if (_parentDob != value)
                {
                    _parentDob = value;
                    RaisePropertyChanged(() => ParentDob);
                }
            }
        }

        public string ParentAge
        {
            get { return _parentAge; }
            set
            {
                if (value != _parentAge)
                {
                    _parentAge = value;
                    RaisePropertyChanged(() => ParentAge);
                }
            }
        }



        /// <summary>
        /// Setting this runs UpdateValues with the ChildName key, which ValidateEnteredValues sends
        /// to ValidateChildValues for the age check.
        /// </summary>
        public string ChildName
        {
            get { return _childName; }
            set
            {
                if (_childName != value)
                {
                    _childName = value;
                    UpdateValues(ChildCareFields.ChildName);
                    RaisePropertyChanged(() => ChildName);
                }
            }
        }
        /// <summary>
        /// Like ChildAge, this only raises a change and triggers no validation.
        /// </summary>
        public string ChildDob
        {
            get { return _childDob; }
            set
            {
                if (_childDob != value)
                {
                    _childDob = value;
                    RaisePropertyChanged(() => ChildDob);
                }
            }
        }

        public string ChildAge
        {
            get { return _childAge; }
            set
            {
                if (value != _childAge)
                {
                    _childAge = value;
                    RaisePropertyChanged(() => ChildAge);
                }
            }
        }

        /// <summary>
        /// Reads and writes the child entry in Combination.Members. The getter returns the first
        /// member marked Child, or null when there is none.
        /// </summary>
        private CombinationMember Child
        {
            get
            {
                return Combination.Members.Where(m => m.MemberType == MemberType.Child).FirstOrDefault();
            }
            set
            {
                // Null removes only the first Child member found; the break ends the loop at once,
                // so enumeration does not go on over a collection that was just changed.
                if (value == null)
                {
                    foreach (CombinationMember member in Combination.Members)
                    {
                        if (member.MemberType == MemberType.Child)
                        {
                            Combination.Members.Remove(member);
                            break;
                        }
                    }
                }
                else
                {
                    // A non-null value is retyped as Child before it is added, so the getter can
                    // find it afterwards.
                    value.MemberType = MemberType.Child;
                    Combination.AddMember(value);
                }

            }
        }

        /// <summary>
        /// Alias for Combination.Holder; no copy is made, so reads and writes go straight to the
        /// combination.
        /// </summary>
        private CombinationMember Parent
        {
            get
            {
                return Combination.Holder;
            }
            set
            {
                Combination.Holder = value;
            }
        }

        /// <summary>
        /// Milestone fields are kept as raw text. Each setter calls UpdateValues with its own key,
        /// and the matching validator parses the text and rebuilds the combination details.
        /// </summary>
        public string GraduationAge
        {
            get { return _graduationAge; }
            set
            {
                if (_graduationAge != value)
                {
                    _graduationAge = value;
                    UpdateValues(ChildCareFields.GraduationAge);
                    RaisePropertyChanged(() => GraduationAge);
                }
            }
        }

        public string GraduationAmount
        {
            get { return _graduationAmount; }
            set
            {
                if (_graduationAmount != value)
                {
                    _graduationAmount = value;
                    UpdateValues(ChildCareFields.GraduationAmount);
                    RaisePropertyChanged(() => GraduationAmount);
                }
            }
        }

        public string PostGraduationAge
        {
            get { return _postGraduationAge; }
            set
            {
                if (_postGraduationAge != value)
                {
                    _postGraduationAge = value;
                    UpdateValues(ChildCareFields.PostGraduationAge);
                    RaisePropertyChanged(() => PostGraduationAge);
                }
            }
        }

        public string PostGraduationAmount
        {
            get { return _postGraduationAmount; }
            set
            {
                if (_postGraduationAmount != value)
                {
                    _postGraduationAmount = value;
                    UpdateValues(ChildCareFields.PostGraduationAmount);
                    RaisePropertyChanged(() => PostGraduationAmount);
                }
            }
        }


        public string MarriageAge
        {
            get { return _marriageAge; }
            set
            {
                if (_marriageAge != value)
                {
                    _marriageAge = value;
                    UpdateValues(ChildCareFields.MarriageAge);
                    RaisePropertyChanged(() => MarriageAge);
                }
            }
        }
        public string MarriageAmount
        {
            get { return _marriageAmount; }
            set
            {
                if (_marriageAmount != value)
                {
                    _marriageAmount = value;
                    UpdateValues(ChildCareFields.MarriageAmount);
                    RaisePropertyChanged(() => MarriageAmount);
                }
            }
        }

        public string BetweenMilestoneAmount
        {
            get { return _betweenMilestoneAmount; }
            set
            {
                if (_betweenMilestoneAmount != value)
                {
                    _betweenMilestoneAmount = value;
                    UpdateValues(ChildCareFields.BetweenMilestoneAmount);
                    RaisePropertyChanged(() => BetweenMilestoneAmount);
                }
            }
        }
        public string MinRiskCover
        {
            get { return _minRiskCover; }
            set
            {
                if (_minRiskCover != value)
                {
                    _minRiskCover = value;
                    UpdateValues(ChildCareFields.MinRiskCover);
                    RaisePropertyChanged(() => MinRiskCover);
                }
            }
        }

        /// <summary>
        /// No equality check here, so every assignment runs UpdateValues, including Refresh setting
        /// true when it is already true.
        /// </summary>
        public bool IncludeDab
        {
            get { return _includeDab; }
            set
            {
                _includeDab = value;
                UpdateValues(ChildCareFields.IncludeDab);
                RaisePropertyChanged(() => IncludeDab);
            }

        }

        /// <summary>
        /// Visibility flags are set only by code, from CombinationType, in Refresh and
        /// UpdateViewModel; at most one of the three is true at a time.
        /// </summary>
        public bool IsJeevanUmangVisible
        {
            get
            {
                return _isJeevanUmangVisible;
            }
            set
            {
                _isJeevanUmangVisible = value;
                RaisePropertyChanged(() => IsJeevanUmangVisible);
            }
        }

        public bool IsChildCareVisible
        {
            get
            {
                return _isChildCareVisible;
            }
            set
            {
                _isChildCareVisible = value;
                RaisePropertyChanged(() => IsChildCareVisible);
            }
        }

        public bool IsMarriageFundVisible
        {
            get
            {
                return _isMarriageFundVisible;
            }
            set
            {
                _isMarriageFundVisible = value;
                RaisePropertyChanged(() => IsMarriageFundVisible);
            }
        }

        #endregion

        /// <summary>
        /// Navigation is kept for the create and search commands. The prospective client service is
        /// kept locally to look up the client a message refers to by id.
        /// </summary>
        public ChildCareViewModel(IIdGeneratorService idGeneratorService, IProspectiveClientService prospectiveClientService, ICombinationService service, IMvxNavigationService navigationSerivce, IGeneralSettingService generalSettingService) : base(idGeneratorService, prospectiveClientService, service, generalSettingService)
        {
            _prospectiveClientService = prospectiveClientService;
            _navigationSerivce = navigationSerivce;
            // Messenger comes from the base class, so it is in place before these subscriptions
            // are made.
            _mvxMessageTokenSelectedMessage = Messenger.Subscribe<SelectedMessage>(msg => { SelectedMessageReceived(msg); });
            _mvxMessageProspectiveClientSavedMessage = Messenger.Subscribe<ProspectiveClientSavedMessage>(msg => { ProspectiveClientSavedMessageReceived(msg); });
        }

        /// <summary>
        /// Sends a field key to its validator. No, CalculationDate and IncomeTaxRate go to the base
        /// class, the child-care keys go to the private validators below, and any other key does
        /// nothing. The validators' results are ignored and true is returned in every case, so
        /// callers have to read Errors to see failures.
        /// </summary>
        protected override bool ValidateEnteredValues(CombinationFields field)
        {
            if (field == CombinationFields.No)
            {
                base.ValidateEnteredValues(field);
            }
            else if (field == CombinationFields.CalculationDate)
            {
                base.ValidateEnteredValues(field);
            }
            else if (field == ChildCareFields.ChildName)
            {
                ValidateChildValues();
            }
            else if (field == ChildCareFields.ParentName)
            {
                ValidateHolderValues();
            }
            else if (field == CombinationFields.IncomeTaxRate)
            {
                base.ValidateEnteredValues(field);
            }
            else if (field == ChildCareFields.GraduationAge)
            {
                ValidateGraduationAge();
            }
            else if (field == ChildCareFields.GraduationAmount)
            {
                ValidateGraduationAmount();
            }
            else if (field == ChildCareFields.PostGraduationAge)
            {
                ValidatePostGraduationAge();
            }
            else if (field == ChildCareFields.PostGraduationAmount)
            {
                ValidatePostGraduationAmount();
            }
            else if (field == ChildCareFields.MarriageAge)
            {
                ValidateMarriageAge();
            }
            else if (field == ChildCareFields.MarriageAmount)
            {
                ValidateMarriageAmount();
            }
            else if (field == ChildCareFields.BetweenMilestoneAmount)
            {
                ValidateBetweenMilestoneAmount();
            }
            else if (field == ChildCareFields.MinRiskCover)
            {
                ValidateMinRiskCover();
            }
            else if (field == ChildCareFields.IncludeDab)
            {
                ValidateIncludeDab();
            }
            // Always true, even when a validator just added an error.
            return true;
        }

        /// <summary>
        /// Checks that the graduation age is a whole number, rebuilds the combination details, then
        /// checks that the term from the child's age to the graduation age is one the plan offers.
        /// Example: child age 3 and graduation age 18 give a term of 15; if 15 is not in
        /// Term(Combination), an error is added that gives the allowed range as 3 + MinTerm to 3 +
        /// MaxTerm.
        /// </summary>
        private bool ValidateGraduationAge()
        {
            if (!string.IsNullOrWhiteSpace(_graduationAge))
            {
                int graduationAge = 0;
                // An unparseable age returns before the rebuild, so the details built from the
                // last valid text stay in the combination.
                if(!int.TryParse(_graduationAge, out graduationAge))
                {
                    Errors.Add(new ValidationError("Enter correct Graduation Age", ChildCareFields.GraduationAge.ToString()));
                    return false;
                }

                // The rebuild comes before the term check, so Term(Combination) sees the
                // combination with the current milestone values.
                UpdateCombinationDetail();
                int childAge = 0;
                // When the child age is empty or not a number, the range check is skipped and no
                // error is raised.
                if (int.TryParse(_childAge, out childAge))
                {
                    int term = graduationAge - childAge;
                    if(Combination.CombinationPlan.Term(Combination).IndexOf(term)== -1)
                    {
                        // Any earlier error on this field is removed first, so repeated edits
                        // leave one range message rather than a stack of them.
                        RemoveErrors(ChildCareFields.GraduationAge);
                        Errors.Add(new ValidationError($"Invalid Graduation Age. Graduation  Age must be between {childAge + Combination.CombinationPlan.MinTerm()} and {childAge + Combination.CombinationPlan.MaxTerm(Combination)}", ChildCareFields.GraduationAge.ToString()));
                    }
                }
            }
            else
            {
                // An empty age still rebuilds the details; the graduation entry is dropped because
                // UpdateCombinationDetail reads an empty age as 0.
                UpdateCombinationDetail();
            }
            return true;
        }

        /// <summary>
        /// Parses the amount only to check it. The stored value comes from UpdateCombinationDetail,
        /// which parses the same text again. Invalid text adds an error and leaves the previous
        /// details in place.
        /// </summary>
        private bool ValidateGraduationAmount()
        {
            if (!string.IsNullOrWhiteSpace(_graduationAmount))
            {
                long diff = 0;
                if(!long.TryParse(_graduationAmount, out diff))
                {
                    Errors.Add(new ValidationError("Enter correct Graduation Amount", ChildCareFields.GraduationAmount.ToString()));
                    return false;
                }
                UpdateCombinationDetail();
            }
            else
            {
                // Empty text rebuilds without a graduation entry, because an amount of 0 fails the
                // greater-than-zero test.
                UpdateCombinationDetail();
            }
            return true;
        }

        /// <summary>
        /// Same steps as ValidateGraduationAge, applied to the post-graduation age: parse, rebuild,
        /// then check the term (age minus child age) against the plan's term list.
        /// </summary>
        private bool ValidatePostGraduationAge()
        {
            if (!string.IsNullOrWhiteSpace(_postGraduationAge))
            {
                int postGraduationAge = 0;
                if (!int.TryParse(_postGraduationAge, out postGraduationAge))
                {
                    Errors.Add(new ValidationError("Enter correct Post Graduation Age", ChildCareFields.PostGraduationAge.ToString()));
                    return false;
                }
                UpdateCombinationDetail();
                int childAge = 0;
                if(int.TryParse(_childAge, out childAge))
                {
                    int term = postGraduationAge - childAge;
                    if (Combination.CombinationPlan.Term(Combination).IndexOf(term) == -1)
                    {
                        RemoveErrors(ChildCareFields.PostGraduationAge);
                        Errors.Add(new ValidationError($"Invalid PostGraduation Age. Graduation  Age must be between {childAge + Combination.CombinationPlan.MinTerm()} and {childAge + Combination.CombinationPlan.MaxTerm(Combination)}", ChildCareFields.PostGraduationAge.ToString()));
                    }
                }
            }
            else
            {
                UpdateCombinationDetail();
            }
            return true;
        }

        /// <summary>
        /// Same pattern as the graduation amount: a long is required, and both valid and empty text
        /// rebuild the details.
        /// </summary>
        private bool ValidatePostGraduationAmount()
        {
            if (!string.IsNullOrWhiteSpace(_postGraduationAmount))
            {
                long diff = 0;
                if (!long.TryParse(_postGraduationAmount, out diff))
                {
                    Errors.Add(new ValidationError("Enter correct Post Graduation Amount", ChildCareFields.PostGraduationAmount.ToString()));
                    return false;
                }
                UpdateCombinationDetail();
            }
            else
            {
                UpdateCombinationDetail();
            }
            return true;
        }

        /// <summary>
        /// Same steps as the other age validators, for the marriage age. The allowed range in the
        /// message is again childAge + MinTerm to childAge + MaxTerm(Combination).
        /// </summary>
        private bool ValidateMarriageAge()
        {
            if (!string.IsNullOrWhiteSpace(_marriageAge))
            {
                int marriageAge = 0;
                if (!int.TryParse(_marriageAge, out marriageAge))
                {
                    Errors.Add(new ValidationError("Enter correct Marriage Age", ChildCareFields.MarriageAge.ToString()));
                    return false;
                }
                UpdateCombinationDetail();
                int childAge = 0;
                if (int.TryParse(_childAge, out childAge))
                {
                    int term = marriageAge - childAge;
                    if (Combination.CombinationPlan.Term(Combination).IndexOf(term) == -1)
                    {
                        RemoveErrors(ChildCareFields.MarriageAge);
                        Errors.Add(new ValidationError($"Invalid Marriage Age. Marriage Age must be between {childAge + Combination.CombinationPlan.MinTerm()} and {childAge + Combination.CombinationPlan.MaxTerm(Combination)}" , ChildCareFields.MarriageAge.ToString()));
                    }
                }
            }
            else
            {
                UpdateCombinationDetail();
            }
            return true;
        }

        /// <summary>
        /// Only checks that the text is a long; the amount reaches the combination through
        /// UpdateCombinationDetail.
        /// </summary>
        private bool ValidateMarriageAmount()
        {
            if (!string.IsNullOrWhiteSpace(_marriageAmount))
            {
                long diff = 0;
                if (!long.TryParse(_marriageAmount, out diff))
                {
                    Errors.Add(new ValidationError("Enter correct Marriage Amount", ChildCareFields.MarriageAmount.ToString()));
                    return false;
                }
                UpdateCombinationDetail();
            }
            else
            {
                UpdateCombinationDetail();
            }
            return true;
        }

        /// <summary>
        /// Unlike the milestone amounts, this amount is parsed as a decimal and stored directly as
        /// Combination.Sa rather than as a detail entry.
        /// </summary>
        private bool ValidateBetweenMilestoneAmount()
        {
            if (!string.IsNullOrWhiteSpace(_betweenMilestoneAmount))
            {
                decimal diff = 0;
                if (!decimal.TryParse(_betweenMilestoneAmount, out diff))
                {
                    Errors.Add(new ValidationError("Enter correct Amount for Between Milestones", ChildCareFields.BetweenMilestoneAmount.ToString()));
                    return false;
                }
                // Sa is only written after a successful parse, so invalid text leaves the earlier
                // Sa in place.
                Combination.Sa = diff;
            }
            else
            {
                // Empty text resets Sa to 0, and UpdateViewModel then reads it back as "0".
                Combination.Sa = 0;
            }
            return true;
        }

        /// <summary>
        /// Stores the minimum risk cover on the holder member, not on the combination itself.
        /// </summary>
        private bool ValidateMinRiskCover()
        {
            // With no combination or no holder yet, the text is not parsed or stored, and no error
            // is raised even when it is invalid.
            if (Combination != null && Combination.Holder != null)
            {
                if (!string.IsNullOrWhiteSpace(_minRiskCover))
                {
                    long minRiskCover = 0;
                    if (!long.TryParse(_minRiskCover, out minRiskCover))
                    {
                        Errors.Add(new ValidationError("Enter correct Min Risk Cover", ChildCareFields.MinRiskCover.ToString()));
                        return false;
                    }
                    Combination.Holder.MinRiskCover = minRiskCover;
                }
                else
                {
                    Combination.Holder.MinRiskCover = 0;
                }
            }
            return true;

        }

        /// <summary>
        /// Copies the checkbox into the combination; there is nothing to parse, so it cannot fail.
        /// </summary>
        private bool ValidateIncludeDab()
        {
            Combination.IncludeDab = _includeDab;
            return true;
        }
        /// <summary>
        /// Rejects a child older than 5 on the combination's Doc date, using the plan's
        /// NearBirthday rule for age. An empty name skips the check, which leaves the field with no
        /// errors.
        /// </summary>
        private bool ValidateChildValues()
        {
            // Cleared first, so an earlier age error goes away once a younger child or an empty
            // name is entered.
            RemoveErrors(ChildCareFields.ChildName);
            if (!string.IsNullOrWhiteSpace(_childName))
            {
                CombinationMember child = Child;
                // When no Child member exists yet, the name alone raises no error.
                if (child != null && Helper.Age(Combination.CombinationPlan.NearBirthday, child.Member.Dob, Combination.Doc) > 5)
                {
                    Errors.Add(new ValidationError("Invalid Child Age. Age must be between 0-5", ChildCareFields.ChildName.ToString()));
                }
            }
            // ErrorCount covers every field, so false can come from errors on other fields too.
            return ErrorCount == 0;
        }

        /// <summary>
        /// Only runs the base member validation once a parent name is present.
        /// </summary>
        private bool ValidateHolderValues()
        {
            if (!string.IsNullOrWhiteSpace(_parentName))
            {
                ValidateMember();
            }
            return ErrorCount == 0;
        }

        /// <summary>
        /// Resets the screen for a new entry. base.Refresh runs first, then each child-care field
        /// is reset through its setter, so each reset also goes through UpdateValues. The milestone
        /// ages get the starting values 18, 21 and 25, with empty amounts.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            ChildName = string.Empty;
            ChildDob = string.Empty;
            ChildAge = string.Empty;

            GraduationAge = "18";
            GraduationAmount = string.Empty;
            PostGraduationAge = "21";
            PostGraduationAmount = string.Empty;
            MarriageAge = "25";
            MarriageAmount = string.Empty;

            BetweenMilestoneAmount = string.Empty;
            MinRiskCover = string.Empty;
            IncludeDab = true;
            // Same focus target that ChangeFocusToDefault uses.
            FocussedName = "No";

            // Only ChildCare833 shows the child-care section and JeevanUmang832 shows the Jeevan
            // Umang section; every other type hides all three sections. UpdateViewModel uses the
            // same rules.
            if (CombinationType == CombinationType.ChildCare833)
            {
                IsChildCareVisible = true;
                IsJeevanUmangVisible = false;
                IsMarriageFundVisible = false;
            }
            else if (CombinationType == CombinationType.JeevanUmang832)
            {
                IsChildCareVisible = false;
                IsJeevanUmangVisible = true;
                IsMarriageFundVisible = false;
            }
            else
            {
                IsChildCareVisible = false;
                IsJeevanUmangVisible = false;
                IsMarriageFundVisible = false;
            }
        }

        /// <summary>
        /// Rebuilds the whole CombinationDetails list from the text fields, adding one lump-sum
        /// entry for each milestone whose age and amount both parse to more than zero. StartAge and
        /// EndAge are the same age. Example: graduation "18" with amount "500000" and marriage "25"
        /// with an empty amount give one Graduation entry and no Marriage entry.
        /// </summary>
        private void UpdateCombinationDetail()
        {
            int graduationAge = 0;
            int postGraduationAge = 0;
            int marriageAge = 0;
            long graduationAmount = 0;
            long postGraduationAmount = 0;
            long marriageAmount = 0;

            // TryParse leaves 0 on failure or empty text, and 0 fails the greater-than-zero tests
            // below, so bad text simply leaves that milestone out.
            int.TryParse(_graduationAge, out graduationAge);
            int.TryParse(_postGraduationAge, out postGraduationAge);
            int.TryParse(_marriageAge, out marriageAge);
            long.TryParse(_graduationAmount, out graduationAmount);
            long.TryParse(_postGraduationAmount, out postGraduationAmount);
            long.TryParse(_marriageAmount, out marriageAmount);

            CombinationMember child = Child;
            // The list is cleared before anything is added, so each call replaces the details and
            // never adds duplicates.
            Combination.CombinationDetails.Clear();
           
            // Every entry points at the child's member, so with no child the list stays empty
            // whatever the ages and amounts are.
            if(child != null && graduationAge > 0 && graduationAmount > 0)
            {
                Combination.CombinationDetails.Add(new CombinationDetail() { PolicyMember = child.Member, BenefitType = CombinationBenefitType.Graduation, StartAge = graduationAge, EndAge = graduationAge, PaymentType = PaymentType.Lumpsum, Amount = graduationAmount });
            }
            if (child != null && postGraduationAge > 0 && postGraduationAmount > 0)
            {
                Combination.CombinationDetails.Add(new CombinationDetail() { PolicyMember = child.Member, BenefitType = CombinationBenefitType.PostGraduation, StartAge = postGraduationAge, EndAge = postGraduationAge, PaymentType = PaymentType.Lumpsum, Amount = postGraduationAmount });
            }
            if (child != null && marriageAge > 0 && marriageAmount > 0)
            {
                Combination.CombinationDetails.Add(new CombinationDetail() { PolicyMember = child.Member, BenefitType = CombinationBenefitType.Marriage, StartAge = marriageAge, EndAge = marriageAge, PaymentType = PaymentType.Lumpsum, Amount = marriageAmount });
            }

        }

        /// <summary>
        /// Loads the screen from an existing Combination. Values are written to the backing fields,
        /// not through the setters, so no UpdateValues or validation runs while loading. One change
        /// notification for all properties then refreshes the bindings.
        /// </summary>
        public override void UpdateViewModel()
        {
            base.UpdateViewModel();
            var child = Child;
            if(child != null)
            {
                _childName = child.Member.Name;
                _childDob = child.Member.Dob.ToString(Constants.DATEFORMAT);
                // Age here uses true in place of the plan's NearBirthday setting used in
                // ValidateChildValues, so the shown age and the validated age can be reckoned
                // differently.
                _childAge = Helper.Age(true, child.Member.Dob, Combination.Doc).ToString();
            }
            var parent = Parent;
            if(parent != null)
            {
                _parentName = parent.Member.Name;
                _parentDob = parent.Member.Dob.ToString(Constants.DATEFORMAT);
                _parentAge = Helper.Age(true, parent.Member.Dob, Combination.Doc).ToString();
            }

            // If several details share a benefit type, the last one in the list sets the fields.
            // Milestones with no detail keep whatever text they had before.
            foreach(CombinationDetail cd in Combination.CombinationDetails)
            {
                if(cd.BenefitType == CombinationBenefitType.Graduation)
                {
                    _graduationAge = cd.StartAge.ToString();
                    _graduationAmount = cd.Amount.ToString();
                }
                if (cd.BenefitType == CombinationBenefitType.PostGraduation)
                {
                    _postGraduationAge = cd.StartAge.ToString();
                    _postGraduationAmount = cd.Amount.ToString();
                }
                if (cd.BenefitType == CombinationBenefitType.Marriage)
                {
                    _marriageAge = cd.StartAge.ToString();
                    _marriageAmount = cd.Amount.ToString();
                }
            }

            _betweenMilestoneAmount = Combination.Sa.ToString();
            _includeDab = Combination.IncludeDab;
            // The minimum cover comes from the holder; with no holder the field is cleared.
            _minRiskCover = parent != null ? parent.MinRiskCover.ToString() : string.Empty;
            // An empty name tells the bindings that every field set above has changed.
            RaisePropertyChanged(string.Empty);

            // Set through the property setters, so each visibility flag raises its own change
            // after the general refresh above.
            if (CombinationType == CombinationType.ChildCare833)
            {
                IsChildCareVisible = true;
                IsJeevanUmangVisible = false;
                IsMarriageFundVisible = false;
            }
            else if (CombinationType == CombinationType.JeevanUmang832)
            {
                IsChildCareVisible = false;
                IsJeevanUmangVisible = true;
                IsMarriageFundVisible = false;
            }
            else
            {
                IsChildCareVisible = false;
                IsJeevanUmangVisible = false;
                IsMarriageFundVisible = false;
            }
        }


        #region Search
        /// <summary>
        /// Handles a client picked on the prospective client register. The message's StringValue is
        /// used as the client id; the flags decide whether the client becomes the child or the
        /// parent.
        /// </summary>
        private void SelectedMessageReceived(SelectedMessage msg)
        {
            // Messages from other senders are ignored and leave the flags as they are.
            if (msg.Sender is ProspectiveClientRegisterViewModel)
            {
                ProspectiveClient prospectiveClient = _prospectiveClientService.FindById(msg.StringValue);
                if (prospectiveClient != null)
                {
                    if (_showOnSaveOfChild)
                    {
                        UpdateChild(new CombinationMember() { Member = prospectiveClient });
                    }
                    else if(_showOnSaveOfParent)
                    {
                        UpdateParent(new CombinationMember() { Member = prospectiveClient });
                    }
                }
                else
                {
                    // An id that finds no client clears the chosen slot instead of keeping the old
                    // person.
                    if (_showOnSaveOfChild)
                    {
                        UpdateChild(null);
                    }
                    else if (_showOnSaveOfParent)
                    {
                        UpdateParent(null);
                    }
                }
                // Both flags are cleared after every register selection, so a later message cannot
                // land on a stale target.
                _showOnSaveOfChild = false;
                _showOnSaveOfParent = false;
            }
        }

        /// <summary>
        /// Handles a client saved on the prospective client screen after a create command. The
        /// client is read again by its id instead of using the instance in the message.
        /// </summary>
        private void ProspectiveClientSavedMessageReceived(ProspectiveClientSavedMessage msg)
        {
            // Runs only when a create or search command set a flag first, so saves started
            // elsewhere do not change this combination.
            if (msg.Sender is ProspectiveClientViewModel  && (_showOnSaveOfParent || _showOnSaveOfChild))
            {
                if(msg.ProspectiveClient != null)
                {
                    ProspectiveClient prospectiveClient = _prospectiveClientService.FindById(msg.ProspectiveClient.Id);
                    if (prospectiveClient != null)
                    {
                        if (_showOnSaveOfChild)
                        {
                            UpdateChild(new CombinationMember() { Member = prospectiveClient });
                        }
                        else if (_showOnSaveOfParent)
                        {
                            UpdateParent(new CombinationMember() { Member = prospectiveClient });
                        }
                    }
                    else
                    {
                        if (_showOnSaveOfChild)
                        {
                            UpdateChild(null);
                        }
                        else if (_showOnSaveOfParent)
                        {
                            UpdateParent(null);
                        }
                    }
                }
               
            }

            // Sits outside the sender check, so any ProspectiveClientSavedMessage clears both
            // flags, even one from a sender that is not the client screen.
            _showOnSaveOfChild = false;
            _showOnSaveOfParent = false;
        }

        /// <summary>
        /// Puts focus back on the same field Refresh selects.
        /// </summary>
        public override void ChangeFocusToDefault()
        {
            FocussedName = "No";
        }

        /// <summary>
        /// Each read returns a new command. Running it marks the child as the target and opens the
        /// client-entry screen; the result arrives later through
        /// ProspectiveClientSavedMessageReceived.
        /// </summary>
        public ICommand CreateChildCommand
        {
            get
            {
                return new MvxCommand(() => {
                    _showOnSaveOfChild = true;
                    _navigationSerivce.Navigate<ProspectiveClientViewModel, string>(string.Empty);
                });
            }
        }
        /// <summary>
        /// Clears the child flag before setting the parent flag. Because the child flag takes
        /// priority in both handlers, a leftover child flag would otherwise send the saved client
        /// to the child.
        /// </summary>
        public ICommand CreateParentCommand
        {
            get
            {
                return new MvxCommand(() => { 
                    _showOnSaveOfChild = false;
                    _showOnSaveOfParent = true;
                    _navigationSerivce.Navigate<ProspectiveClientViewModel, string>(string.Empty);
                });
            }
        }

        /// <summary>
        /// Marks the child as the target and opens the register in search mode; the pick returns
        /// through SelectedMessageReceived. The parent flag is not cleared, but the child flag is
        /// checked first.
        /// </summary>
        public ICommand ChildNameSearchCommand
        {
            get
            {
                return new MvxCommand(() => {
                    _showOnSaveOfChild = true;
                    DoHolderNameSearch();
                });
            }
        }

        /// <summary>
        /// Shared by both search commands; the flags set before this call decide whether the pick
        /// fills the child or the parent.
        /// </summary>
        private void DoHolderNameSearch()
        {
            _navigationSerivce.Navigate<ProspectiveClientRegisterViewModel, RegisterMode>(RegisterMode.Search);
        }

        /// <summary>
        /// Clears the child flag and sets the parent flag for the same reason as
        /// CreateParentCommand.
        /// </summary>
        public ICommand ParentNameSearchCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    _showOnSaveOfChild = false;
                    _showOnSaveOfParent = true;
                    DoHolderNameSearch();
                });
            }
        }

        /// <summary>
        /// Sets or clears the child member and the child fields shown on screen. It only acts for
        /// ChildCare833; for other types the member and fields are left unchanged, though the
        /// caller still clears the flags.
        /// </summary>
        private void UpdateChild(CombinationMember member)
        {
            if (CombinationType == CombinationType.ChildCare833)
            {
                if (member == null)
                {
                    foreach (CombinationMember cm in Combination.Members)
                    {
                        if (cm.MemberType == MemberType.Child)
                        {
                            // Removes only the first Child member and stops, as the Child setter
                            // does. The details are not rebuilt here, so entries that point at the
                            // removed member stay until the next milestone edit.
                            Combination.Members.Remove(cm);
                            break;
                        }
                    }
                    ChildName = string.Empty;
                    ChildAge = string.Empty;
                    ChildDob = string.Empty;
                }
                else
                {
                    // Retyped as Child so that the Child getter and UpdateCombinationDetail can
                    // find it.
                    member.MemberType = MemberType.Child;

                    Combination.AddMember(member);
                    // Rebuilt right after the add, so the milestone entries point at the new
                    // child's member.
                    UpdateCombinationDetail();
                    // The member is added before ChildName is assigned, so anything the ChildName
                    // setter's UpdateValues reads through Child already sees the new member.
                    ChildName = member.Member.Name;
                    ChildDob = member.Member.Dob.ToString(Constants.DATEFORMAT);
                    ChildAge = Helper.Age(true, member.Member.Dob, Combination.Doc).ToString();
                }
            }
        }

        /// <summary>
        /// Sets or clears the holder and the parent fields shown on screen, only for ChildCare833.
        /// The new member is marked Holder and passed to AddMember, and then the name, birth date
        /// and age are filled in.
        /// </summary>
        private void UpdateParent(CombinationMember member)
        {
            if (CombinationType == CombinationType.ChildCare833)
            {
                if (member == null)
                {
                    // Clearing goes straight through Combination.Holder; only the ParentName
                    // setter triggers UpdateValues, while the age and birth date only raise
                    // changes.
                    Combination.Holder = null;
                    ParentName = string.Empty;
                    ParentAge = string.Empty;
                    ParentDob = string.Empty;
                }
                else
                {
                    // Marked Holder before AddMember so the combination treats this member as the
                    // policy holder rather than the child.
                    member.MemberType = MemberType.Holder;
                    Combination.AddMember(member);
                    ParentName = member.Member.Name;
                    ParentDob = member.Member.Dob.ToString(Constants.DATEFORMAT);
                    ParentAge = Helper.Age(true, member.Member.Dob, Combination.Doc).ToString();
                }
            }

        }
        #endregion

    }
}
