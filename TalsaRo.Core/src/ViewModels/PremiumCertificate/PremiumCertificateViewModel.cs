using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using AngleSharp;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Helpers.PortalDownload;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross.Commands;

namespace TalsaRo.Core.ViewModels.PremiumCertificate
{
    /// <summary>
    /// Premium paid certificate from the old portal: logs in with the agency's portal user, reads
    /// the policy's premium statement and shows it as HTML through ShowStringInBrowserMessage.
    /// </summary>
    public class PremiumCertificateViewModel : BaseEntryFormViewModel
    {
        readonly IAgencyService _agencyService;
        readonly IMiniPolicyService _miniPolicyService;
        readonly PortalUserPasswordViewModel _portalUserPasswordViewModel;
        string _policyNo = string.Empty;
        bool _progressVisible;
        bool _downloadSuccessful;

        public PremiumCertificateViewModel(IAgencyService agencyService, IMiniPolicyService miniPolicyService)
        {
            _agencyService = agencyService;
            _miniPolicyService = miniPolicyService;
            _portalUserPasswordViewModel = new PortalUserPasswordViewModel(agencyService);
            _portalUserPasswordViewModel.ShowViewType = PortalUserPasswordViewModel.ViewType.OldPortal;
            var agencies = _agencyService.FindAllStartingWith(string.Empty, "Name", 0, int.MaxValue);
            if (agencies.Count > 0)
            {
                _portalUserPasswordViewModel.UserName = agencies[0].UserName;
                _portalUserPasswordViewModel.Password = agencies[0].Password;
            }
        }

        public PortalUserPasswordViewModel PortalUserPasswordViewModel => _portalUserPasswordViewModel;

        public string PolicyNo
        {
            get { return _policyNo; }
            set { _policyNo = value; RaisePropertyChanged(() => PolicyNo); }
        }

        public bool ProgressVisible
        {
            get { return _progressVisible; }
            set { _progressVisible = value; RaisePropertyChanged(() => ProgressVisible); }
        }

        public bool DownloadSuccessful
        {
            get { return _downloadSuccessful; }
            set { _downloadSuccessful = value; RaisePropertyChanged(() => DownloadSuccessful); }
        }

        public ICommand DownloadCommand => new MvxCommand(async () => await DownloadAsync());

        public override void Refresh()
        {
            Errors.Clear();
            DownloadSuccessful = false;
            Messenger.Publish(new ShowStringInBrowserMessage(this, string.Empty));
        }

        /// <summary>
        /// The agency recorded against the policy is used when it has a portal user; otherwise the
        /// user entered in PortalUserPasswordViewModel.
        /// </summary>
        string UserName()
        {
            var miniPolicy = _miniPolicyService.FindByPolicyNo(_policyNo);
            if (miniPolicy != null && !string.IsNullOrWhiteSpace(miniPolicy.Agency))
            {
                var agency = _agencyService.FindByName(miniPolicy.Agency);
                if (agency != null && !string.IsNullOrWhiteSpace(agency.UserName))
                    return agency.UserName;
            }
            return _portalUserPasswordViewModel.UserName;
        }

        async Task DownloadAsync()
        {
            Refresh();
            Messenger.Publish(new HideKeyboardMessage(this));
            var userName = string.IsNullOrWhiteSpace(_policyNo) ? null : UserName();
            if (string.IsNullOrWhiteSpace(_policyNo))
                Errors.Add(new ValidationError("Enter Policy No", "PolicyNo"));
            else if (string.IsNullOrWhiteSpace(userName))
                Errors.Add(new ValidationError("UserId/Password must be entered", "PolicyNo"));
            if (Errors.Count > 0)
            {
                Messenger.Publish(new ApplicationExceptionMessage(this, Errors[0].Property, Errors[0].Message));
                return;
            }
            ProgressVisible = true;
            try
            {
                var context = BrowsingContext.New(Configuration.Default.WithDefaultLoader().WithDefaultCookies());
                var progress = new Progress<ProgressRecord>();
                await new Login().LoginToPortalAsync(context, userName, CancellationToken.None, progress);
                var policy = await new PremiumCertificateDownload(context).DownloadAsync(_policyNo, null, CancellationToken.None, progress);
                if (policy == null || string.IsNullOrEmpty(policy.PolicyNo))
                    throw new Exception("Premium certificate not found for policy " + _policyNo);
                Messenger.Publish(new ShowStringInBrowserMessage(this, Html(policy)));
                DownloadSuccessful = true;
            }
            catch (Exception ex)
            {
                Acr.UserDialogs.UserDialogs.Instance.AlertAsync(ex.Message);
            }
            finally
            {
                ProgressVisible = false;
            }
        }

        static string Html(PortalDataImportPolicyRecord p)
        {
            var sb = new StringBuilder("<html><body><h3>Premium Paid Certificate</h3><table border=\"1\" cellpadding=\"4\">");
            void Row(string caption, string value) => sb.Append($"<tr><td>{caption}</td><td>{WebUtility.HtmlEncode(value)}</td></tr>");
            Row("Policy No", p.PolicyNo);
            Row("Name", p.HolderName);
            Row("Plan / Term / PPT", $"{p.PlanNo} / {p.Term} / {p.Ppt}");
            Row("Date of Commencement", p.Doc.ToString(Constants.DATEFORMAT));
            Row("Mode", p.Mode.ToString());
            Row("Premium", Helper.CurrencyFormat(p.Premium, false, false));
            if (p.Fup > DateTime.MinValue)
                Row("FUP", p.Fup.ToString(Constants.DATEFORMAT));
            return sb.Append("</table></body></html>").ToString();
        }
    }
}
