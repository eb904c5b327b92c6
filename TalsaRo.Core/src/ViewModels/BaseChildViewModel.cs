/*
 * Base for view models embedded in an entry form. It has no error list or messenger of its own and
 * reads both from the parent form, so a child's errors show in the parent's error summary. It also
 * keeps a private list of FieldRecord entries that subclasses add, remove and look up by column
 * name.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace TalsaRo.Core.ViewModels
{
    public abstract class BaseChildViewModel : MvxViewModel
    {
        BaseEntryFormViewModel _parentViewModel;
        IList<FieldRecord> _fields;
        public BaseChildViewModel(BaseEntryFormViewModel parentViewModel)
        {
            // A parent is required because Errors, Messenger and RemoveErrors all go through it.
            if (parentViewModel == null)
            {
                throw new ArgumentNullException("Parent ViewModel must not be null");
            }
            _parentViewModel = parentViewModel;
            _fields = new List<FieldRecord>();
        }

        protected void RemoveErrors(FieldRecord field)
        {
            _parentViewModel.RemoveError(field);
        }

        protected void AddField(FieldRecord fieldRecord)
        {
            // Adding a record that is already present is ignored, so each record appears at most
            // once.
            if (_fields.IndexOf(fieldRecord) == -1)
            {
                _fields.Add(fieldRecord);
            }
        }

        protected void DeleteField(FieldRecord fieldRecord)
        {
            _fields.Remove(fieldRecord);
        }

        /// <summary>
        /// Matches column names ignoring case and returns the first match, or null when no field
        /// matches.
        /// </summary>
        protected FieldRecord FindField(string name)
        {
            FieldRecord field = null;
            foreach (FieldRecord fld in _fields)
            {
                if (fld.ColumnName.ToUpper() == name.ToUpper())
                {
                    field = fld;
                    break;
                }
            }
            return field;
        }

        public ObservableCollection<ValidationError> Errors
        {
            get { return _parentViewModel.Errors; }
        }

        public IMvxMessenger Messenger
        {
            get { return _parentViewModel.Messenger; }
        }
    }

}
