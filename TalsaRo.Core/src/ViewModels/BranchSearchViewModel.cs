/*
 * Holds search results parsed from tab-separated text lines and shows either a branch list or a
 * doctor list, depending on the import option passed at navigation. The user can select entries
 * and share them as plain text. The option given to Prepare decides which list is visible.
 * UpdateBranchList or UpdateDoctorList fill a private backing list, then replace the bound
 * collection with a new collection built from it. Select-all writes the selection flag on the
 * backing list on a worker task and rebinds the visible collection afterwards. ProgressVisible
 * acts as a busy flag, and both select-all and sharing check it first.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Share;
using MvvmCross.ViewModels;
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TalsaRo.Core.ViewModels
{
    public class BranchSearchViewModel : BaseEntryFormViewModel<PortalDataImportOption>
    {
        PortalDataImportOption _option;

        string _name;
        ObservableCollection<BranchSearchRecord> _branchItems;
        ObservableCollection<DoctorSearchRecord> _doctorItems;
        /// <summary>
        /// Parsed records live in these lists. BranchItems and DoctorItems are rebuilt from them
        /// after parsing and after select-all, so the Selected flags written here are what the view
        /// shows once rebinding finishes.
        /// </summary>
        List<BranchSearchRecord> _branches = new List<BranchSearchRecord>();
        List<DoctorSearchRecord> _doctors = new List<DoctorSearchRecord>();
        bool _progressVisible;
        bool _branchListVisible;
        bool _doctorListVisible;
        bool _webViewVisible;
        bool _selectAll;

        public PortalDataImportOption Option
        {
            get => _option;
            set
            {
                _option = value;
                // Only Birthday shows the branch list and only Doctor shows the doctor list. Any
                // other option hides both lists, and select-all then takes its doctor path.
                BranchListVisible = _option == PortalDataImportOption.Birthday;
                DoctorListVisible = _option == PortalDataImportOption.Doctor;
            }
        }

        public override void Prepare(PortalDataImportOption parameter) => Option = parameter;

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }
        public ObservableCollection<BranchSearchRecord> BranchItems
        {
            // Created on first read, so Refresh and SelectAllAsync can call Clear before any
            // search result has been bound.
            get => _branchItems ?? (_branchItems = new ObservableCollection<BranchSearchRecord>());
            set
            {
                _branchItems = value;
                RaisePropertyChanged(() => BranchItems);
            }
        }

        public ObservableCollection<DoctorSearchRecord> DoctorItems
        {
            get => _doctorItems ?? (_doctorItems = new ObservableCollection<DoctorSearchRecord>());
            set
            {
                _doctorItems = value;
                RaisePropertyChanged(() => DoctorItems);
            }
        }

        public bool ProgressVisible 
        {
            get { return _progressVisible; }
            set {
                _progressVisible = value;
                RaisePropertyChanged(() => ProgressVisible);
            }
        }

        public bool BranchListVisible
        {
            get { return _branchListVisible; }
            set
            {
                _branchListVisible = value;
                RaisePropertyChanged(() => BranchListVisible);
            }
        }

        public bool DoctorListVisible
        {
            get { return _doctorListVisible; }
            set
            {
                _doctorListVisible = value;
                RaisePropertyChanged(() => DoctorListVisible);
            }
        }

        public bool WebViewVisible
        {
            get { return _webViewVisible; }
            set
            {
                _webViewVisible = value;
                RaisePropertyChanged(() => WebViewVisible);
            }
        }

        public bool SelectAll
        {
            get { return _selectAll; }
            set
            {
                // Each assignment flips the stored flag whatever value is passed in, then starts
                // select-all. The change notice below is raised once SelectAllAsync first yields,
                // which can be before the worker has finished.
                _selectAll = !_selectAll;
                SelectAllAsync();
                RaisePropertyChanged(() => SelectAll);
            }
        }

        /// <summary>
        /// Only requires non-blank search text. A failure is added to the inherited Errors list
        /// against Name.
        /// </summary>
        public void Validate()
        {
            Errors.Clear();
            if (string.IsNullOrWhiteSpace(_name))
            {
                Errors.Add(new ValidationError("Please enter search value",
                    nameof(Name)));
            }
        }

        /// <summary>
        /// Empties the search text, both backing lists and both bound collections. Option and the
        /// list visibility flags are left as they are.
        /// </summary>
        public override void Refresh()
        {
            Name = string.Empty;
            _branches.Clear();
            _doctors.Clear();
            BranchItems.Clear();
            DoctorItems.Clear();
        }

        /// <summary>
        /// Turns each input line into two branch records. The first record runs from the start of
        /// the line up to and including the first field that contains "Branch Code:", matched
        /// case-insensitively. The second record covers every field after that one.
        /// </summary>
        public void UpdateBranchList(IList<string> lst)
        {
            var npos = 0;
            _branches.Clear();

            foreach (var item in lst)
            {
                var parts = item.Split('\t');

                var start = 0;
                // If no "Branch Code:" field is found, the first record covers the first 8 fields,
                // or the whole line when it has fewer.
                var end = Math.Min(8, parts.Length);

                // Both passes always add a record. If the code tag is in the last field, the
                // second range is empty and an all-blank record is still added.
                for (var i=0;i<2;i++)
                {
                    npos = 0;
                    var addr = string.Empty;

                    var br = new BranchSearchRecord();

                    if (i == 0)
                    {
                        foreach (var part in parts)
                        {
                            if (part.ToUpper().IndexOf("BRANCH CODE:") >= 0)
                            {
                                end = npos + 1;
                                break;
                            }
                            npos++;
                        }
                    }

                    // Tagged fields fill their matching property. Every untagged field is appended
                    // to addr in order, each followed by a tab.
                    for (var j = start; j < end; j++)
                    {
                        var part = parts[j];

                        if (part.ToUpper().IndexOf("BRANCH CODE:") >= 0)
                        {
                            br.BranchNo = part.Replace("Branch Code:", string.Empty).Trim();
                        }
                        else if (part.ToUpper().IndexOf("CITY:".ToUpper()) >= 0)
                        {
                            br.City = part.Replace("City:", string.Empty).Trim();
                        }
                        else if (part.ToUpper().IndexOf("PIN CODE:".ToUpper()) >= 0)
                        {
                            br.Zip = part.Replace("Pin Code:", string.Empty).Trim();
                        }
                        else if (part.ToUpper().IndexOf("STATE:".ToUpper()) >= 0)
                        {
                            br.State = part.Replace("State:", string.Empty).Trim();
                        }
                        else
                        {
                            addr = addr + part.Trim() + "\t";
                        }

                        parts[j] = string.Empty;
                    }

                    // Example: for fields "12 Main St", "Near Park", "Branch Code: 101", "City:
                    // Pune", "State: MH", "Pin Code: 411001", the first pass ends after index 2.
                    // BranchNo becomes "101" and addr becomes "12 Main St\tNear Park\t". That
                    // splits into three pieces, the last one empty. The second pass reads City,
                    // State and Zip, and its Address1 is empty.
                    var paddr = addr.Split('\t');

                    if (paddr.Count() >= 1)
                    {
                        // The first address piece is kept as written. Only the second and third
                        // pieces go through Helper.ToTitleCase.
                        br.Address1 = paddr[0];
                    }

                    if (paddr.Count() >= 2)
                    {
                        br.Address2 = Helper.ToTitleCase(paddr[1]);
                    }

                    if (paddr.Count() >= 3)
                    {
                        br.Address3 = Helper.ToTitleCase(paddr[2]);
                    }

                    _branches.Add(br);

                    // The next pass continues where this one stopped and runs to the end of the
                    // line. There is no scan for a code tag in that pass.
                    start = end;

                    end = parts.Count();
                }
            }

            BranchItems = new ObservableCollection<BranchSearchRecord>(_branches);
        }

        /// <summary>
        /// Splits each line the same way as UpdateBranchList, using the "ME CODE:" tag as the
        /// boundary. There are two differences. The first field of each range is taken as the
        /// doctor's name. A record is kept only when its range has at least one field.
        /// </summary>
        public void UpdateDoctorList(IList<string> lst)
        {
            var npos = 0;
            _doctors.Clear();

            foreach (var item in lst)
            {
                var parts = item.Split('\t');

                var start = 0;
                var end = Math.Min(8, parts.Length);

                for (var i = 0; i < 2; i++)
                {
                    npos = 0;
                    var addr = string.Empty;

                    var dc = new DoctorSearchRecord();

                    if (i == 0)
                    {
                        foreach (var part in parts)
                        {
                            if (part.ToUpper().IndexOf("ME CODE:") >= 0)
                            {
                                end = npos + 1;
                                break;
                            }
                            npos++;
                        }
                    }

                    for (var j = start; j < end; j++)
                    {
                        var part = parts[j];

                        // The first field of a range always becomes Name, even if it carries a
                        // tag, so that field is never parsed as a tag.
                        if (j == start)
                        {
                            dc.Name = part.Trim();
                        }
                        else if (part.ToUpper().IndexOf("ME CODE:") >= 0)
                        {
                            dc.MECode = part.Replace("ME CODE:", string.Empty).Trim();
                        }
                        else if (part.ToUpper().IndexOf("STATION:".ToUpper()) >= 0)
                        {
                            dc.City = part.Replace("Station:", string.Empty).Trim();
                        }
                        else if (part.ToUpper().IndexOf("SA LIMIT:".ToUpper()) >= 0)
                        {
                            dc.SALimit = part.Replace("SA Limit:", string.Empty).Trim();
                        }
                        else
                        {
                            addr = addr + part.Trim() + "\t";
                        }

                        parts[j] = string.Empty;
                    }

                    var paddr = addr.Split('\t');

                    if (paddr.Count() >= 1)
                    {
                        dc.Address1 = Helper.ToTitleCase(paddr[0]); 
                    }

                    if (paddr.Count() >= 2)
                    {
                        dc.Address2 = Helper.ToTitleCase(paddr[1]);
                    }

                    if (paddr.Count() >= 3)
                    {
                        dc.Address3 = Helper.ToTitleCase(paddr[2]);
                    }

                    // Example: with five fields and "ME CODE:" at index 4, the first pass ends at
                    // 5. The second pass then has start and end both at 5, so no empty second
                    // record is added. The same happens when the line has no tag and eight or
                    // fewer fields.
                    if (start != end)
                    {
                        _doctors.Add(dc);
                    }

                    start = end;

                    end = parts.Count();
                }
            }
            DoctorItems = new ObservableCollection<DoctorSearchRecord>(_doctors);
        }

        /// <summary>
        /// Each read of this property returns a new command instance.
        /// </summary>
        public ICommand ShareCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DoShare();
                });
            }
        }

        void DoShare()
        {
            // Sharing is ignored while select-all is running, because the bound collections are
            // emptied and rebuilt during that time.
            if (_progressVisible)
            {
                return;
            }

            var sb = new StringBuilder();

            var nSelected = 0;
            // Each selected branch becomes a block. Example: "101, Pune", then any non-blank
            // address lines, then "Pune MH 411001", then a blank line.
            foreach (var item in _branchItems)
            {
                if (item.Selected)
                {
                    nSelected++;
                    sb.AppendLine($"{item.BranchNo}, {item.City}");

                    if (!string.IsNullOrWhiteSpace(item.Address1))
                    {
                        sb.AppendLine(item.Address1);
                    }

                    if (!string.IsNullOrWhiteSpace(item.Address2))
                    {
                        sb.AppendLine(item.Address2);
                    }

                    if (!string.IsNullOrWhiteSpace(item.Address3))
                    {
                        sb.AppendLine(item.Address3);
                    }
                    sb.AppendLine($"{ item.City } { item.State } { item.Zip }");
                    sb.AppendLine();
                }
            }

            // Doctor blocks come after all branch blocks. Each block lists the name, any non-blank
            // address lines and city, then labelled SA Limit and ME Code lines, then a blank line.
            foreach (var item in _doctorItems)
            {
                if (item.Selected)
                {
                    sb.AppendLine($"{item.Name}");

                    if (!string.IsNullOrWhiteSpace(item.Address1))
                    {
                        sb.AppendLine(item.Address1);
                    }

                    if (!string.IsNullOrWhiteSpace(item.Address2))
                    {
                        sb.AppendLine(item.Address2);
                    }

                    if (!string.IsNullOrWhiteSpace(item.Address3))
                    {
                        sb.AppendLine(item.Address3);
                    }

                    if (!string.IsNullOrWhiteSpace(item.City))
                    {
                        sb.AppendLine(item.City);
                    }

                    if (!string.IsNullOrWhiteSpace(item.SALimit))
                    {
                        sb.AppendLine($"SA Limit : {item.SALimit}");
                    }

                    if (!string.IsNullOrWhiteSpace(item.MECode))
                    {
                        sb.AppendLine($"ME Code : {item.MECode}");
                    }

                    sb.AppendLine();
                }
            }

            // Nothing is shared when no entry was selected, because the builder then holds no
            // text.
            if (!string.IsNullOrWhiteSpace(sb.ToString()))
            {
                Mvx.Resolve<IMvxShareTask>().ShareShort(sb.ToString());
            }
        }

        /// <summary>
        /// The order is: set the busy flag, empty both bound collections, update the flags off the
        /// UI thread, then rebind only the list that is visible. A second call while the busy flag
        /// is set returns at once.
        /// </summary>
        async Task SelectAllAsync()
        {
            if (_progressVisible)
            {
                return;
            }

            ProgressVisible = true;

            try
            {
                DoctorItems.Clear();
                BranchItems.Clear();
                await Task.Factory.StartNew(() => DoSelectAll());

                // A new collection is built from the backing list, so the view picks up the
                // Selected values written by the worker.
                if (BranchListVisible)
                {
                    BranchItems = new ObservableCollection<BranchSearchRecord>(_branches);
                }
                else
                {
                    DoctorItems = new ObservableCollection<DoctorSearchRecord>(_doctors);
                }
            }
            finally
            {
                // Clears the busy flag even when the worker throws, so later select-all and share
                // calls are not blocked.
                ProgressVisible = false;
            }
        }

        /// <summary>
        /// Runs on a worker task; it changes no bound collection, since SelectAllAsync has already
        /// emptied both on the calling thread.
        /// </summary>
        void DoSelectAll()
        {
            if (BranchListVisible)
            {
                foreach (var item in _branches)
                {
                    item.Selected = _selectAll; 
                }
            }
            else
            {
                foreach (var item in _doctors)
                {
                    item.Selected = _selectAll; 
                }
            }
        }
    }
}
