/*
 * Base classes for entry forms. They keep an observable list of ValidationError items and copy its
 * state into ErrorVisible, ErrorCount and ErrorMessage whenever it changes. Generic variants add
 * the MvvmCross Prepare parameter and close-result plumbing. The persistable variant decides
 * between insert and update from the navigation parameter and exposes matching button text.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace TalsaRo.Core.ViewModels
{
    public abstract class BaseEntryFormViewModel : BaseViewModel
    {
        ObservableCollection<ValidationError> _errors;
        private bool _errorVisible;
        private string _errorMessage;
        private int _errorCount;

        public BaseEntryFormViewModel() : base()
        {
            _errors = new ObservableCollection<ValidationError>();
            // The handler keeps the three summary properties in step with every add, remove or
            // clear on the list.
            _errors.CollectionChanged += ErrorCollectionChanged;
        }

        public ObservableCollection<ValidationError> Errors
        {
            get { return _errors; }
        }

        private void ErrorCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ErrorVisible = Errors.Count > 0;
            ErrorCount = Errors.Count;
            // Only the first error's message is shown; with no errors the message is empty.
            ErrorMessage = Errors.Count > 0 ? Errors[0].Message : string.Empty;
        }

        public bool ErrorVisible
        {
            get { return _errorVisible; }
            set
            {
                // The value passed in is ignored; visibility is always recomputed from the current
                // error count.
                _errorVisible = Errors.Count > 0;
                RaisePropertyChanged(() => ErrorVisible);
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        public int ErrorCount
        {
            get { return _errorCount; }
            set
            {
                _errorCount = value;
                RaisePropertyChanged(() => ErrorCount);
            }
        }

        /// <summary>
        /// A column name of "ALL", in any case, clears every error. Any other name removes each
        /// error whose Property equals it exactly, and this match is case-sensitive.
        /// </summary>
        public void RemoveError(FieldRecord field)
        {
            if (field.ColumnName.ToUpper() == "ALL")
            {
                Errors.Clear();
                return;
            }
            // Walks backwards so that RemoveAt does not shift entries that have not been checked
            // yet.
            for (int i = Errors.Count - 1; i >= 0; i--)
            {
                if (Errors[i].Property == field.ColumnName)
                {
                    Errors.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Subclasses reset their form state here.
        /// </summary>
        public abstract void Refresh();
    }

    public abstract class BaseEntryFormViewModel<TParameter> : BaseEntryFormViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }

    public abstract class BaseEntryFormViewModelResult<TResult> : BaseEntryFormViewModel, IMvxViewModelResult<TResult>
    {
        public System.Threading.Tasks.TaskCompletionSource<object> CloseCompletionSource { get; set; }

        /// <summary>
        /// When the view is finishing and the close result is still pending, the result is
        /// cancelled so that anything awaiting it finishes instead of waiting forever.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            if (viewFinishing && CloseCompletionSource != null && !CloseCompletionSource.Task.IsCompleted && !CloseCompletionSource.Task.IsFaulted)
            {
                CloseCompletionSource?.TrySetCanceled();
            }

            base.ViewDestroy(viewFinishing);
        }
    }

    public abstract class BaseEntryFormViewModel<TParameter, TResult> : BaseEntryFormViewModelResult<TResult>, IMvxViewModel<TParameter, TResult>
    {
        public abstract void Prepare(TParameter parameter);
    }

    public abstract class BasePersistableDataEntryViewModel : BaseEntryFormViewModel<string>
    {
        Infrastructure.Transactions.TransactionType _transactionStatus;

        /// <summary>
        /// Only whether the parameter is present matters: null, empty or whitespace means Insert
        /// and anything else means Update; the parameter itself is not kept.
        /// </summary>
        public override void Prepare(string parameter)
        {
            if (string.IsNullOrWhiteSpace(parameter))
            {
                _transactionStatus = Infrastructure.Transactions.TransactionType.Insert;
            }
            else
            {
                _transactionStatus = Infrastructure.Transactions.TransactionType.Update;
            }
        }

        /// <summary>
        /// Gives the action button text: "Add" for Insert and "Save" for Update.
        /// </summary>
        public string TransactionStatus
        {
            get
            {
                switch (_transactionStatus)
                {
                    case Infrastructure.Transactions.TransactionType.Insert:
                        return "Add";
                    case Infrastructure.Transactions.TransactionType.Update:
                        return "Save";
                    default:
                        return "Unknown";
                }
            }
        }
    }
}
