/*
 * Collects the results of downloading one or more policies. Init splits the comma-separated policy
 * numbers and picks portal credentials, and messenger messages drive the rest. Each TextMessage
 * becomes the bound DownloadStatus text. Each PolicyDownloadSuccessMessage carries JSON for an
 * OcrPolicy whose fields are merged into the matching MiniPolicy, saved and counted in
 * _policyDownloaded. Save reports that count, publishes TransactionSavedMessage when it is above
 * zero, and closes the screen.
 */
using Acr.UserDialogs;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

using System.Collections.Generic;
using System;
using MvvmCross.Plugin.File;
using Newtonsoft.Json;

namespace TalsaRo.Core.ViewModels
{
    public class PolicyDownloadViewModel : BaseViewModel
    {
        private readonly ISettingService _settingService;
        private readonly IMiniPolicyService _miniPolicyService;
        private readonly IAgencyService _agencyService;
        private readonly IMvxNavigationService _navigationService;
        private IMvxFileStore _fileStore;
        /// <summary>
        /// Starts as an empty list; Init replaces it with the array returned by Split.
        /// </summary>
        private IList<string> _policies = new List<string>();
        /// <summary>
        /// Count of merged and saved policies in this instance, read by Save.
        /// </summary>
        private int _policyDownloaded;
        private string _downloadStatus = string.Empty;
        private string _policyImagePath = string.Empty;
        /// <summary>
        /// Both tokens are held in fields because MvvmCross subscriptions are weak by default and
        /// stop once their token is collected.
        /// </summary>
        private MvxSubscriptionToken _mvxMessageDownloadStatusMessage;
        private MvxSubscriptionToken _mvxMessagePolicyDownloadSuccess;

        public PolicyDownloadViewModel(ISettingService settingService,
            IMiniPolicyService miniPolicyService,
            IAgencyService agencyService, IMvxNavigationService navigationService)
        {
            _settingService = settingService;
            _miniPolicyService = miniPolicyService;
            _fileStore = Mvx.Resolve<IMvxFileStore>();
            _agencyService = agencyService;
            _navigationService = navigationService;
            _mvxMessageDownloadStatusMessage = Messenger.Subscribe<TextMessage>(TextMessageReceived);
            _mvxMessagePolicyDownloadSuccess = Messenger.Subscribe<PolicyDownloadSuccessMessage>(PolicyDownloadSuccessMessageReceived);

            _settingService.FindById(DataEntryType.PortalDataImport);
        }

        public void Init(string policyNo)
        {
            // Split does not trim, so "A, B" yields "A" and " B". An empty string yields one empty
            // element, so _policies[0] exists for any non-null input.
            _policies = policyNo.Split(',');
            // A PortalUserPasswordViewModel is built directly, outside navigation, only to read
            // its stored portal defaults: the two flags here and the fallback user name and
            // password below.
            var policyDownloadViewModel = new PortalUserPasswordViewModel(_agencyService);
            Clia = policyDownloadViewModel.Clia;
            UseMerchantIdForPolicyDownload = policyDownloadViewModel.UseMerchantIdForPolicyDownload;
            // Only the first policy's agency decides the credentials for the whole batch. That
            // policy must already exist as a MiniPolicy, since its Agency is read directly.
            var policy = _miniPolicyService.FindByPolicyNo(_policies[0]);
            var agency = _agencyService.FindByAgencyCode(policy.Agency);
            // An agency record with this code supplies its own login; otherwise the portal
            // defaults are used.
            if (agency != null)
            {
                UserId = agency.UserName;
                UserPassword = agency.Password;
            }
            else
            {
                UserId = policyDownloadViewModel.UserName;
                UserPassword = policyDownloadViewModel.Password;
            }
        }

        public string UserId { get; set; }
        public string UserPassword { get; set; }
        public string MerchantId { get; set; }
        public string MerchantPassword { get; set; }
        public bool Clia { get; set; }
        public bool UseMerchantIdForPolicyDownload { get; set; }

        public IList<string> Policies { get { return _policies; } }
        public IMiniPolicyService MiniPolicyService { get { return _miniPolicyService; } }

        public string DownloadStatus
        {
            get
            {
                return _downloadStatus;
            }
            set
            {
                _downloadStatus = value;
                RaisePropertyChanged(() => DownloadStatus);
            }
        }

        public string PolicyImagePath
        {
            get
            {
                return _policyImagePath;
            }
            set
            {
                _policyImagePath = value;
                RaisePropertyChanged(() => PolicyImagePath);
            }
        }

        private void TextMessageReceived(TextMessage msg)
        {
            // Assigning through the property rather than the field raises PropertyChanged, so each
            // TextMessage on the messenger replaces the visible status text.
            DownloadStatus = msg.Message;
        }

        /// <summary>
        /// Close
        /// </summary>
        public async void Save()
        { 
            // The count covers only messages whose JSON produced a policy; for example, three such
            // messages give "3 Policies Downloaded Successfully...". TransactionSavedMessage is
            // published, with a null payload, only in that case, and the screen closes after the
            // alert either way.
            if (_policyDownloaded > 0)
            {
                await UserDialogs.Instance.AlertAsync($"{_policyDownloaded} Policies Downloaded Successfully...");
                Messenger.Publish(new TransactionSavedMessage(this, null));
            }
            else
            {
                await UserDialogs.Instance.AlertAsync("Downloaded could not be completed");
            }

            _navigationService.Close(this);
        }

        private void PolicyDownloadSuccessMessageReceived(PolicyDownloadSuccessMessage msg)
        {
            // An empty Content is ignored entirely: the image path does not change and nothing is
            // counted.
            if(!string.IsNullOrEmpty(msg.Content))
            {
                OcrPolicy ocrPolicy = JsonConvert.DeserializeObject<OcrPolicy>(msg.Content);
                // The image path is POLICY_IMAGE_FOLDER/<PolicyNo>.png, converted to a native
                // path. The field is set directly, so the change is raised by hand, and this
                // happens even when the JSON yields no policy.
                _policyImagePath = _fileStore.PathCombine(Constants.POLICY_IMAGE_FOLDER, msg.PolicyNo + ".png");
                _policyImagePath = _fileStore.NativePath(_policyImagePath);
                RaisePropertyChanged(() => PolicyImagePath);

                if (ocrPolicy != null)
                {
                    // An unknown policy number creates a new MiniPolicy holding only the number
                    // plus the merged fields.
                    MiniPolicy miniPolicy = _miniPolicyService.FindByPolicyNo(msg.PolicyNo);
                    if (miniPolicy == null)
                    {
                        miniPolicy = new MiniPolicy();
                        miniPolicy.PolicyNo = msg.PolicyNo;
                    }

                    // Name, PrintName, Mode and Fup overwrite stored values whenever the OCR
                    // result has them. Doc, Age, PlanNo, Term, Ppt, Sa, Premium and Branch fill
                    // only empty or zero fields: a stored Sa of 100000 stays when OCR reads
                    // 200000.
                    if (!string.IsNullOrEmpty(ocrPolicy.HolderName))
                    {
                        miniPolicy.Name = ocrPolicy.HolderName;
                    }
                    if (!string.IsNullOrEmpty(ocrPolicy.PrintName))
                    {
                        miniPolicy.PrintName = ocrPolicy.PrintName;
                    }
                    if (ocrPolicy.Doc > DateTime.MinValue &&
                        miniPolicy.Doc == DateTime.MinValue)
                    {
                        miniPolicy.Doc = ocrPolicy.Doc;
                    }
                    // Dob is derived only when Age is newly set: a Doc of 2010-05-01 with an Age
                    // of 30 gives 1980-05-01. The Doc.Year > Age test skips this when Doc is still
                    // DateTime.MinValue (year 1), where AddYears would go below the earliest
                    // DateTime.
                    if (ocrPolicy.Age > 0 && miniPolicy.Age == 0)
                    {
                        miniPolicy.Age = ocrPolicy.Age;
                        if (miniPolicy.Doc.Year > miniPolicy.Age)
                        {
                            miniPolicy.Dob = miniPolicy.Doc.AddYears(-miniPolicy.Age);
                        }
                    }
                    if (!string.IsNullOrEmpty(ocrPolicy.PlanNo) &&
                        string.IsNullOrEmpty(miniPolicy.PlanNo))
                    {
                        miniPolicy.PlanNo = ocrPolicy.PlanNo;
                    }
                    if (ocrPolicy.Term > 0 && miniPolicy.Term == 0)
                    {
                        miniPolicy.Term = ocrPolicy.Term;
                    }
                    if (ocrPolicy.Ppt > 0 && miniPolicy.Ppt == 0)
                    {
                        miniPolicy.Ppt = ocrPolicy.Ppt;
                    }
                    if (!string.IsNullOrEmpty(ocrPolicy.Mode))
                    {
                        // Matching is case-insensitive through ToUpper on both sides. Monthly maps
                        // to MlyECS, and text matching no option leaves Mode unchanged.
                        if (ocrPolicy.Mode.ToUpper() == "Yearly".ToUpper())
                        {
                            miniPolicy.Mode = Mode.Yly;
                        }
                        else if (ocrPolicy.Mode.ToUpper() == "Half Yearly".ToUpper())
                        {
                            miniPolicy.Mode = Mode.Hly;
                        }
                        else if (ocrPolicy.Mode.ToUpper() == "Quarterly".ToUpper())
                        {
                            miniPolicy.Mode = Mode.Qly;
                        }
                        else if (ocrPolicy.Mode.ToUpper() == "Monthly".ToUpper())
                        {
                            miniPolicy.Mode = Mode.MlyECS;
                        }
                        else if (ocrPolicy.Mode.ToUpper() == "Single Premium".ToUpper())
                        {
                            // Single Premium forces Ppt to 1, overriding any Ppt filled just
                            // above.
                            miniPolicy.Mode = Mode.Single;
                            miniPolicy.Ppt = 1;
                        }
                    }
                    if (ocrPolicy.Sa > 0 && miniPolicy.Sa == 0)
                    {
                        miniPolicy.Sa = ocrPolicy.Sa;
                    }
                    if (ocrPolicy.Premium > 0 && miniPolicy.Premium == 0)
                    {
                        miniPolicy.Premium = ocrPolicy.Premium;
                    }
                    if (ocrPolicy.Fup > DateTime.MinValue)
                    {
                        miniPolicy.Fup = ocrPolicy.Fup;
                    }
                    if (!string.IsNullOrEmpty(ocrPolicy.Branch) && string.IsNullOrEmpty(miniPolicy.Branch))
                    {
                        miniPolicy.Branch = ocrPolicy.Branch;
                    }

                    // Saved before the count is raised, so _policyDownloaded counts only policies
                    // that reached Save.
                    _miniPolicyService.Save(miniPolicy);
                    _policyDownloaded++;
                }
            }
        }

    }
}
