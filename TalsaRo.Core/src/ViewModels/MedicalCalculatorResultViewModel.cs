/*
 * Turns a list of policy records into medical results for display and sharing. The constructor
 * builds a PolicyDetail from each record through the factory and runs Helpers.Medical.calculate
 * for the given calculation date. It copies the health and non-health sums into bindable
 * properties, and their visibility flags follow them. The same pass fills MedicalReports with one
 * row per report group and sets the tests-required flag from whether any row was added. DoShare
 * later reads those properties to compose a plain-text summary and hands it to the MvvmCross share
 * plugin, so it relies on the constructor having run the calculation.
 */
using MvvmCross;
using MvvmCross.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.NavigationEntities;
using Helper = TalsaRo.Core.Helpers.Helper;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.ViewModels
{
    public class MedicalCalculatorResultViewModel : MvxViewModel
    {
        private List<PolicyDetailRecord> _policyDetailRecrods = new List<PolicyDetailRecord>();
        private IList<MedicalReportRecord> _medicalReports = new List<MedicalReportRecord>();
        private IPolicyDetailFactory _policyFactory;
        private DateTime _calculationOn;
        private int _installmentPaid;
        private string _holderName;
        private bool _testsRequired;
        private decimal _healthSuc;
        private bool _healthSucVisible;
        private decimal _nonHealthSuc;
        private bool _nonHealthSucVisible;
        private decimal _cdaSuc;
        private bool _cdaSucVisible;
        private bool _isBusy;

        public MedicalCalculatorResultViewModel(List<PolicyDetailRecord> policyDetailRecords, IPolicyDetailFactory policyFactory, DateTime calculationDate)
        {
            _policyFactory = policyFactory;
            _policyDetailRecrods = policyDetailRecords;
            _calculationOn = calculationDate;
            Initialize(policyDetailRecords);
        }

        /// <summary>
        /// Runs only from the constructor, so every bindable value set here is derived once from
        /// the calculate result and is not recalculated by this class.
        /// </summary>
        private void Initialize(IList<PolicyDetailRecord> policyDetailRecords)
        {
            var policyDetails = new List<PolicyDetail>();
            var today = DateTime.Today;
            foreach (var policyDetailRecord in policyDetailRecords)
            {
                var policyDetail = _policyFactory.CreateInstance(policyDetailRecord);
                var dob = policyDetail.Holder.Dob;
                policyDetails.Add(policyDetail);
            }

            var result = Helpers.Medical.calculate(policyDetails, _calculationOn);
            
            // Find returns the first result whose type matches, so only one health result is read.
            // When none is found the sum is zero and the figure is hidden.
            var health = result.Find(x => x.MedicalType == MedicalType.Health);
            if (health != null)
            {
                HealthSuc = health.Suc;
            }
            else
            {
                HealthSuc = decimal.Zero;
            }
            HealthSucVisible = _healthSuc > decimal.Zero;
            // Regular and Plan849 results are both treated as the non-health group. If both are
            // present, only the first one in the result list is used.
            var nonHealth = result.Find(x => x.MedicalType == MedicalType.Regular || x.MedicalType == MedicalType.Plan849);
            if (nonHealth != null)
            {
                NonHealthSuc = nonHealth.Suc;
            }
            else
            {
                NonHealthSuc = decimal.Zero;
            }
            NonHealthSucVisible = _nonHealthSuc > decimal.Zero;
            MedicalReports.Clear();
            // Non-health rows are added whenever a non-health result exists, even if its sum is
            // zero, while the health row below depends on the sum being positive. Each row's text
            // is its report names joined by commas.
            if (nonHealth != null)
            {
                MedicalReports.Add(new MedicalReportRecord()
                {
                    
                    Heading = "General",
                    Report = string.Join(",", nonHealth.General.ConvertAll<String>(x => Helpers.Medical.MedicalReportToString(x)))
                });
                MedicalReports.Add(new MedicalReportRecord()
                {

                    Heading = "Special / Professional",
                    Report = string.Join(",", nonHealth.Special.ConvertAll<String>(x => Helpers.Medical.MedicalReportToString(x)))
                });
            }
            // health cannot be null here, because _healthSuc is only positive when a health result
            // was found above.
            if (_healthSuc > decimal.Zero)
            {
                MedicalReports.Add(new MedicalReportRecord()
                {

                    Heading = "Health Plan",
                    Report = string.Join(",", health.General.ConvertAll<String>(x => Helpers.Medical.MedicalReportToString(x)))
                });
            }
            // Tests count as required exactly when at least one row was added, even if that row's
            // text is empty.
            if (MedicalReports.Count == 0)
            {
                _testsRequired = false;
            }
            else
            {
                _testsRequired = true;
            }
        }

        public decimal HealthSuc
        {
            get { return _healthSuc; }
            set { _healthSuc = value; RaisePropertyChanged(() => HealthSuc); }
        }

        public bool HealthSucVisible
        {
            get { return _healthSucVisible;}
            set { _healthSucVisible = value;RaisePropertyChanged(()=>HealthSucVisible); }
        }

        public decimal NonHealthSuc
        {
            get { return _nonHealthSuc; }
            set { _nonHealthSuc = value; RaisePropertyChanged(() => NonHealthSuc); }
        }

        public bool NonHealthSucVisible
        {
            get { return _nonHealthSucVisible; }
            set { _nonHealthSucVisible = value; RaisePropertyChanged(() => NonHealthSucVisible); }
        }

        public decimal CdaSuc
        {
            get { return _cdaSuc; }
            set { _cdaSuc = value; RaisePropertyChanged(() => CdaSuc); }
        }
        
        public bool CdaSucVisible
        {
            get { return _cdaSucVisible; }
            set { _cdaSucVisible = value; RaisePropertyChanged(() => CdaSucVisible); }
        }

        /// <summary>
        /// When the backing field is null, the getter returns a fresh list that is not stored, so
        /// items added to it are not kept.
        /// </summary>
        public IList<MedicalReportRecord> MedicalReports
        {
            get { return _medicalReports ?? new List<MedicalReportRecord>(); }
            set { _medicalReports = value; RaisePropertyChanged(() => MedicalReports); }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value; RaisePropertyChanged(() => IsBusy); }
        }

        public string PlanDetail
        {
            get { return string.Empty; }
        }

        public string PlanName
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The share service is resolved from the IoC container at call time, so the Share plugin
        /// must be registered before this runs.
        /// </summary>
        public void DoShare()
        {
            var share = Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Share.IMvxShareTask>();
            var summary = Summary();
            share.ShareShort(summary);
        }

        /// <summary>
        /// Builds the share text from the visible sums and the report rows. For example, rows "A,B"
        /// and "C" are concatenated as "A,B,C," and the trailing comma is trimmed to give "A,B,C".
        /// A row with empty text leaves a doubled comma in the middle.
        /// </summary>
        private string Summary()
        {
            var summary = new StringBuilder();
            summary.AppendLine($"The plans you have opted for your insurance needs have ");
            // Only sums flagged visible (positive when Initialize ran) are written, each followed
            // by a space on the same line.
            if (NonHealthSucVisible)
            {
                summary.Append($"Non Health Suc {NonHealthSuc} ");
            }
            if (HealthSucVisible)
            {
                summary.Append($"Health Suc {HealthSuc} ");
            }
            if (CdaSucVisible)
            {
                summary.Append($"Health Suc {CdaSuc} ");
            }
            if (_testsRequired)
            {
                summary.AppendLine(". You are required to undergo the following medical tests");
                var tests = string.Empty;
                foreach (var mr in MedicalReports)
                {
                    tests = tests + mr.Report + ",";
                }
                tests = tests.TrimEnd(',');
                summary.AppendLine(tests);
            }
            else
            {
                summary.AppendLine(@". No Special Medical tests are required");
            }
            return summary.ToString();
        }
    }
}
