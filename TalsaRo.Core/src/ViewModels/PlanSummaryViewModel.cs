/*
 * Presents active and expired plans for a report screen, filtered by a name and split at today's
 * date. The constructor loads both lists without a filter and takes the PDF directory from the
 * general setting. Setting Name reloads both lists through the plan service. Selecting a plan
 * publishes a message carrying its id, and SaveSetting stores the quotation setting, creating one
 * when none exists.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Windows.Input;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Messages;
using TalsaRo.Core.Services;
using MvvmCross;
using MvvmCross.Commands;
using SelectedMessage = TalsaRo.Core.Messages.SelectedMessage;

namespace TalsaRo.Core.ViewModels
{
    public class PlanSummaryViewModel : BaseViewModel, IReportViewModel
    {
        private IPlanService _planService;
        private QuotationSetting _quotationSetting;
        private IQuotationSettingService _settingService;
        private GeneralSetting _generalSetting;
        private string _name;
        private bool _enableEmail;
        private string _emailId;
        private IList<IPlan> _activePlans;
        private IList<IPlan> _inactivePlans;
        private string _destinationDirectory = string.Empty;
        private string _destinationFileName = string.Empty;

         /// <summary>
         /// The general setting is read only once here, so DestinationDirectory starts from its
         /// PdfDirectory and is not refreshed afterwards.
         /// </summary>
         public PlanSummaryViewModel(IPlanService planService, IGeneralSettingService generalSettingService)
        {
            _planService = planService;
            _generalSetting = generalSettingService.FindById();
            DestinationDirectory = _generalSetting.PdfDirectory;
            ActivePlans = _planService.ActivePlans(DateTime.Today);
            InactivePlans = _planService.ExpiredPlans(DateTime.Today);
        }

        public string Name
        {
            get { return _name; }
            // Assigning the name immediately requeries both lists with DateTime.Today, so each
            // change bound to Name costs two service calls. The lists raise their own change
            // notifications before Name does.
            set
            {
                _name = value;
                ActivePlans = _planService.ActivePlansWithName(_name,DateTime.Today);
                InactivePlans = _planService.ExpiredPlansWithName(_name,DateTime.Today);
                RaisePropertyChanged(() => Name);
            }
        }


        public string DestinationDirectory
        {
            get { return _destinationDirectory; }
            set
            {
                _destinationDirectory = value;
                RaisePropertyChanged(() => DestinationDirectory);
            }
        }
        public bool EnableEmail
        {
            get { return _enableEmail; }
            set
            {
                _enableEmail = value;
                RaisePropertyChanged(()=>EnableEmail);
            }
        }
        public string EmailId
        {
            get { return _emailId; }
            set
            {
                _emailId = value; 
            RaisePropertyChanged(()=>EmailId);
            }
        }
        public string DestinationFileName
        {
            get { return _destinationFileName; }
            set
            {
                _destinationFileName = value;
                RaisePropertyChanged(() => DestinationFileName);
            }
        }

        public IList<IPlan> ActivePlans
        {
            get { return _activePlans; }
            set
            {
                _activePlans = value;
                RaisePropertyChanged(() => ActivePlans);
            }
        }
        public IList<IPlan> InactivePlans
        {
            get { return _inactivePlans; }
            set
            {
                _inactivePlans = value;
                RaisePropertyChanged(() => InactivePlans);
            }
        }
        
        
        public ICommand DoPlanSelectCommand
        {
            get
            {
                // A new command is built on every read of this property. Its handler sends the
                // plan's Id with the tag "PlanSummary" and an empty string, so subscribers can
                // tell where the selection came from by that tag.
                return new MvxCommand<IPlan>(plan =>
                {
                    Messenger.Publish(new SelectedMessage(this,"PlanSummary",string.Empty, plan.Id));
                });
            }
        }

        public void SaveSetting()
        {
            // The quotation setting service is resolved from the IoC container on the first save
            // and kept in the field for later calls.
            if (_settingService == null)
            {
                _settingService = Mvx.IoCProvider.Resolve<IQuotationSettingService>();
            }
            var quotationSetting = _settingService.FindById();
            // When no stored setting exists, a new default QuotationSetting is saved so later
            // lookups find one.
            if (quotationSetting ==null)
            {
                quotationSetting = new QuotationSetting();
            }

            _settingService.Save(quotationSetting);
        }
    }
}
