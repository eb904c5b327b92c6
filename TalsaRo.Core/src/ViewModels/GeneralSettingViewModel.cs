/*
 * Edits the single general settings record. The constructor loads the record once from the
 * settings service and copies four of its fields into bindable properties, which then hold the
 * user's edits. SaveCommand writes those fields back onto the same record instance, saves it,
 * closes the view, and then publishes a GeneralSettingSavedMessage. Refresh clears only the edit
 * fields; the loaded record is unchanged until a save.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Messages;
using TalsaRo.Core.Services;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System.Windows.Input;

namespace TalsaRo.Core.ViewModels
{
    public class GeneralSettingViewModel : BaseEntryFormViewModel
    {
        private IGeneralSettingService _settingService;
        private GeneralSetting _generalSetting;
        private IMvxJsonConverter _jsonConverter;
        private readonly IMvxNavigationService _navigationService;

        private bool _useIllustrationBonusForJeevanUmang;
        private bool _userKeralaCess;
        private string _smsSignature = string.Empty;
        private string _destinationDirectory = string.Empty;

        public GeneralSettingViewModel(IGeneralSettingService settingService, IMvxJsonConverter jsonConverter, IMvxNavigationService navigationService)
        {
            _settingService = settingService;
            _jsonConverter = jsonConverter;
            _navigationService = navigationService;
            // FindById takes no id; the record loaded here is kept for the lifetime of the view
            // model and is the instance passed to Save.
            _generalSetting = _settingService.FindById();
            _smsSignature = _generalSetting.SmsSignature;
            _destinationDirectory = _generalSetting.PdfDirectory;
            _userKeralaCess = _generalSetting.UseKeralaCess;
            _useIllustrationBonusForJeevanUmang = _generalSetting.UseIllustrationBonusForJeevanUmang;
        }

        public string SmsSignature
        {
            get { return _smsSignature; }
            set
            {
                _smsSignature = value;
                RaisePropertyChanged(() => SmsSignature);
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

        public bool UseIllustrationBonusForJeevanUmang
        {
            get { return _useIllustrationBonusForJeevanUmang; }
            set
            {
                _useIllustrationBonusForJeevanUmang = value;
                RaisePropertyChanged(() => UseIllustrationBonusForJeevanUmang);
            }
        }

        public bool UseKeralaCess
        {
            get { return _userKeralaCess; }
            set
            {
                _userKeralaCess = value;
                RaisePropertyChanged(() => UseKeralaCess);
            }
        }

        /// <summary>
        /// Each field is reset through its property, so every binding is notified; _generalSetting
        /// keeps its stored values.
        /// </summary>
        public override void Refresh()
        {
            SmsSignature = string.Empty;
            DestinationDirectory = string.Empty;
            UseIllustrationBonusForJeevanUmang = false;
            UseKeralaCess = false;
        }

        public ICommand SaveCommand
        {
            get
            {
                return new MvxCommand(() => {
                    DoSave();
                    // The message is published after DoSave returns, which means after the close
                    // request has been made.
                    Messenger.Publish(new GeneralSettingSavedMessage(this));
                });
            }
        }

        private void DoSave()
        {
            Errors.Clear();

            if (Errors.Count == 0)
            {
                // Values are copied from the backing fields, which hold whatever the bindings last
                // set.
                _generalSetting.SmsSignature = _smsSignature;
                _generalSetting.PdfDirectory = _destinationDirectory;
                _generalSetting.UseIllustrationBonusForJeevanUmang = _useIllustrationBonusForJeevanUmang;
                _generalSetting.UseKeralaCess = _userKeralaCess;

                // The record is saved before the view is closed.
                _settingService.Save(this._generalSetting);

                _navigationService.Close(this);
            }
        }
    }
}
