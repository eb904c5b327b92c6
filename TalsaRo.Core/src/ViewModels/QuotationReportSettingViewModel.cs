/*
 * Lets the user choose which report sections are included, for either a quotation or a
 * combination, and stores the choice in the matching settings record. Prepare takes the data-entry
 * type and builds Reports at once. It starts with a fixed list of ReportRecord rows with default
 * ticks, which are overwritten from the stored settings if a record exists. Each row's Id is
 * mapped by hand to one boolean property of the settings entity, and the save methods apply the
 * same mapping in reverse before saving and closing the screen. Any type other than Quotation is
 * handled as a combination, both when loading and when saving.
 */
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace TalsaRo.Core.ViewModels
{
    /// <summary>
    /// The generic parameter is the navigation argument. The quotation register passes
    /// DataEntryType.Quotation, and any other value selects the combination settings.
    /// </summary>
    public class QuotationReportSettingViewModel : BaseViewModel<DataEntryType>
    {
        private IQuotationSettingService _quotationSettingService;
        private ICombinationSettingService _combinationSettingService;
        /// <summary>
        /// Set in Prepare. DoSave reads it again, so the save goes to the same kind of settings
        /// that was loaded.
        /// </summary>
        private DataEntryType _dataEntryType;
        private IMvxNavigationService _navigationService;

        public QuotationReportSettingViewModel(IQuotationSettingService quotationSettingService,
                                              ICombinationSettingService combinationSettingService,
                                              IMvxNavigationService navigationService)
        {
            _quotationSettingService = quotationSettingService;
            _combinationSettingService = combinationSettingService;
            _navigationService = navigationService;
        }

        /// <summary>
        /// MvvmCross calls Prepare with the navigation argument. The type is stored before
        /// Initialize because Initialize branches on it.
        /// </summary>
        public override void Prepare(DataEntryType dataentrytype)
        {
            _dataEntryType = dataentrytype;
            // Reports is built here, so it is null until Prepare has run.
            Initialize();
        }

        private ObservableCollection<ReportRecord> _reports;
        public ObservableCollection<ReportRecord> Reports
        {
            get { return _reports; }
            set
            {
                _reports = value;
                RaisePropertyChanged(() => Reports);
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new MvxCommand(() => DoSave());
            }
        }

        private void DoSave()
        {
            // Quotation saves the quotation settings, and every other value saves the combination
            // settings.
            if (_dataEntryType == DataEntryType.Quotation)
            {
                SaveQuotationSetting();
            }
            else
            {
                SaveCombinationSetting();
            }
            // The screen closes after saving in either branch.
            _navigationService.Close(this);
        }

        private void Initialize()
        {
            // Rows are gathered in a plain list first and wrapped once at the end.
            List<ReportRecord> reports = new List<ReportRecord>();

            if (_dataEntryType == DataEntryType.Quotation)
            {
                InitializeForQuotation(reports);
            }
            else
            {
                InitializeForCombination(reports);
            }

            // Assigning a new collection goes through the setter, which raises one change
            // notification for the whole list.
            Reports = new ObservableCollection<ReportRecord>(reports);
        }

        private void InitializeForQuotation(List<ReportRecord> reports)
        {
            // The order of these rows is the display order, not Id order: Id 7 is shown first, and
            // Ids 16 and 13 appear out of sequence. The Selected values here are defaults that
            // apply only when no stored settings exist.
            reports.Add(new ReportRecord() { Id = 7, Name = "Other Premium", Selected = false });
            reports.Add(new ReportRecord() { Id = 1, Name = "Maturity Breakup", Selected = true });
            reports.Add(new ReportRecord() { Id = 2, Name = "Loan & Surrender", Selected = true });
            reports.Add(new ReportRecord() { Id = 3, Name = "Medical Report", Selected = true });
            reports.Add(new ReportRecord() { Id = 4, Name = "Yield", Selected = true });
            reports.Add(new ReportRecord() { Id = 5, Name = "Commission", Selected = false });
            reports.Add(new ReportRecord() { Id = 8, Name = "Early Death Benefit", Selected = false });
            reports.Add(new ReportRecord() { Id = 16, Name = "Disability Benefit", Selected = false });
            reports.Add(new ReportRecord() { Id = 9, Name = "Cover Page in Pdf Report", Selected = true });
            reports.Add(new ReportRecord() { Id = 10, Name = "Plan Highlights in Pdf Report", Selected = true });
            reports.Add(new ReportRecord() { Id = 11, Name = "Plan Description in Pdf Report", Selected = true });
            reports.Add(new ReportRecord() { Id = 12, Name = "Summary in Pdf Report", Selected = false });
            reports.Add(new ReportRecord() { Id = 14, Name = "Print Cash Flow in Pdf Report", Selected = true });
            reports.Add(new ReportRecord() { Id = 15, Name = "Print Graph in Pdf Report", Selected = true });
            reports.Add(new ReportRecord() { Id = 13, Name = "Show Cash In Hand Column", Selected = false });
            reports.Add(new ReportRecord() { Id = 17, Name = "Generate Printer Friendly PDF", Selected = false });
            reports.Add(new ReportRecord() { Id = 18, Name = "Show Jeevan Umang Paidup Feature", Selected = true });

            // When a stored record exists, every row's tick is replaced by its saved flag.
            // Example: if the stored Yield is false, the Yield row (Id 4) starts unticked even
            // though its default is true.
            var _settings = _quotationSettingService.FindById();
            if (_settings != null)
            {
                foreach (var report in reports)
                {
                    // This Id-to-property mapping must match SaveQuotationSetting exactly, or a
                    // saved choice comes back on a different row.
                    if (report.Id == 1)
                    {
                        report.Selected = _settings.MaturityBreakup;
                    }
                    else if (report.Id == 2)
                    {
                        // The row labelled Loan & Surrender reads only the Surrender flag.
                        report.Selected = _settings.Surrender;
                    }
                    else if (report.Id == 3)
                    {
                        report.Selected = _settings.Medical;
                    }
                    else if (report.Id == 4)
                    {
                        report.Selected = _settings.Yield;
                    }
                    else if (report.Id == 5)
                    {
                        report.Selected = _settings.Commission;
                    }
                    else if (report.Id == 6)
                    {
                        report.Selected = _settings.BenefitIllustration;
                    }
                    else if (report.Id == 7)
                    {
                        report.Selected = _settings.OtherPremium;
                    }
                    else if (report.Id == 8)
                    {
                        report.Selected = _settings.EarlyDeathBenefit;
                    }
                    else if (report.Id == 9)
                    {
                        report.Selected = _settings.PdfCoverPage;
                    }
                    else if (report.Id == 10)
                    {
                        report.Selected = _settings.PdfHighlights;
                    }
                    else if (report.Id == 11)
                    {
                        report.Selected = _settings.PdfPlanDetails;
                    }
                    else if (report.Id == 12)
                    {
                        report.Selected = _settings.PdfSummary;
                    }
                    else if (report.Id == 13)
                    {
                        report.Selected = _settings.CashInHand;
                    }
                    else if (report.Id == 14)
                    {
                        report.Selected = _settings.PdfCashFlow;
                    }
                    else if (report.Id == 15)
                    {
                        report.Selected = _settings.PdfPrintGraph;
                    }
                    else if (report.Id == 16)
                    {
                        report.Selected = _settings.PermanentDisabilityBenefit;
                    }
                    else if (report.Id == 17)
                    {
                        report.Selected = _settings.PrinterFriendlyPdf;
                    }
                    else if (report.Id == 18)
                    {
                        report.Selected = _settings.JeevanUmangPaidupFeature;
                    }
                }
            }
        }
        /// <summary>
        /// Builds the combination rows with their default ticks. These Ids are numbered separately
        /// from the quotation list: Id 7 is Maturity Breakup here but Other Premium in the
        /// quotation list.
        /// </summary>
        private void InitializeForCombination(List<ReportRecord> reports)
        {
            reports.Add(new ReportRecord() { Id = 1, Name = "Cover Page", Selected = true });
            reports.Add(new ReportRecord() { Id = 2, Name = "Highlights / Description", Selected = false });
            reports.Add(new ReportRecord() { Id = 3, Name = "Plan Details", Selected = false });
            reports.Add(new ReportRecord() { Id = 4, Name = "Surrender", Selected = false });
            reports.Add(new ReportRecord() { Id = 5, Name = "Other Premium Details", Selected = true });
            reports.Add(new ReportRecord() { Id = 6, Name = "summary", Selected = true });
            reports.Add(new ReportRecord() { Id = 7, Name = "Maturity Breakup", Selected = true });
            reports.Add(new ReportRecord() { Id = 8, Name = "Yield", Selected = true });

            // Stored combination settings, when present, replace every default tick set above.
            var _settings = _combinationSettingService.FindById();
            if (_settings != null)
            {
                foreach (var report in reports)
                {
                    // This mapping must mirror SaveCombinationSetting, because both sides rely on
                    // the same Id for each property.
                    if (report.Id == 1)
                    {
                        report.Selected = _settings.PdfCoverPage;
                    }
                    else if (report.Id == 2)
                    {
                        // The row labelled Highlights / Description reads only PdfHighlights.
                        report.Selected = _settings.PdfHighlights;
                    }
                    else if (report.Id == 3)
                    {
                        report.Selected = _settings.PdfPlanDetails;
                    }
                    else if (report.Id == 4)
                    {
                        report.Selected = _settings.Surrender;
                    }
                    else if (report.Id == 5)
                    {
                        report.Selected = _settings.OtherPremium;
                    }
                    else if (report.Id == 6)
                    {
                        report.Selected = _settings.PdfSummary;
                    }
                    else if (report.Id == 7)
                    {
                        report.Selected = _settings.MaturityBreakup;
                    }
                    else if (report.Id == 8)
                    {
                        report.Selected = _settings.Yield;
                    }
                }
            }
        }

        /// <summary>
        /// Starts from the stored record, so properties that no row maps keep their loaded values.
        /// If no record exists, it starts from a new QuotationSetting. It then copies each row's
        /// tick onto its mapped property.
        /// </summary>
        private void SaveQuotationSetting()
        {
            var _setting = _quotationSettingService.FindById();
            if (_setting == null)
            {
                // A new entity begins with the class's own property values, and every listed row
                // then overwrites the property it maps to.
                _setting = new Entities.QuotationSetting();
            }
            // Iterates the bound Reports collection, so the ticks the user currently sees are what
            // get saved. Example: ticking the Yield row (Id 4) and saving sets Yield to true.
            foreach (var report in Reports)
            {
                // Each Id writes one property. A row whose Id has no branch here would be shown
                // but never saved.
                if (report.Id == 1)
                {
                    _setting.MaturityBreakup = report.Selected;
                }
                else if (report.Id == 2)
                {
                    _setting.Surrender = report.Selected;
                }
                else if (report.Id == 3)
                {
                    _setting.Medical = report.Selected;
                }
                else if (report.Id == 4)
                {
                    _setting.Yield = report.Selected;
                }
                else if (report.Id == 5)
                {
                    _setting.Commission = report.Selected;
                }
                else if (report.Id == 6)
                {
                    _setting.BenefitIllustration = report.Selected;
                }
                else if (report.Id == 7)
                {
                    _setting.OtherPremium = report.Selected;
                }
                else if (report.Id == 8)
                {
                    _setting.EarlyDeathBenefit = report.Selected;
                }
                else if (report.Id == 9)
                {
                    _setting.PdfCoverPage = report.Selected;
                }
                else if (report.Id == 10)
                {
                    _setting.PdfHighlights = report.Selected;
                }
                else if (report.Id == 11)
                {
                    _setting.PdfPlanDetails = report.Selected;
                }
                else if (report.Id == 12)
                {
                    _setting.PdfSummary = report.Selected;
                }
                else if (report.Id == 13)
                {
                    _setting.CashInHand = report.Selected;
                }
                else if (report.Id == 14)
                {
                    _setting.PdfCashFlow = report.Selected;
                }
                else if (report.Id == 15)
                {
                    _setting.PdfPrintGraph = report.Selected;
                }
                else if (report.Id == 16)
                {
                    _setting.PermanentDisabilityBenefit = report.Selected;
                }
                else if (report.Id == 17)
                {
                    _setting.PrinterFriendlyPdf = report.Selected;
                }
                else if (report.Id == 18)
                {
                    _setting.JeevanUmangPaidupFeature = report.Selected;
                }
            }

            // Save receives either the updated stored record or the new one. Inserting or updating
            // is left to the service.
            _quotationSettingService.Save(_setting);
        }
        /// <summary>
        /// Follows the same pattern as SaveQuotationSetting, applied to the combination record and
        /// its eight rows.
        /// </summary>
        private void SaveCombinationSetting()
        {
            // Loading first keeps any properties that none of the eight rows map.
            var _setting = _combinationSettingService.FindById();
            if (_setting == null)
            {
                _setting = new Entities.CombinationSetting();
            }
            foreach (var report in Reports)
            {
                if (report.Id == 1)
                {
                    _setting.PdfCoverPage = report.Selected;
                }
                else if (report.Id == 2)
                {
                    _setting.PdfHighlights = report.Selected;
                }
                else if (report.Id == 3)
                {
                    _setting.PdfPlanDetails = report.Selected;
                }
                else if (report.Id == 4)
                {
                    // The Surrender row (Id 4) here writes the combination record's Surrender
                    // flag, not the quotation one.
                    _setting.Surrender = report.Selected;
                }
                else if (report.Id == 5)
                {
                    _setting.OtherPremium = report.Selected;
                }
                else if (report.Id == 6)
                {
                    _setting.PdfSummary = report.Selected;
                }
                else if (report.Id == 7)
                {
                    _setting.MaturityBreakup = report.Selected;
                }
                else if (report.Id == 8)
                {
                    _setting.Yield = report.Selected;
                }
            }

            // The combination record is saved before DoSave closes the screen.
            _combinationSettingService.Save(_setting);
        }
    }
}
