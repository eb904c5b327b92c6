/*
 * Collects validation errors; a result is valid exactly when it holds no errors.
 */
using System.Collections.Generic;

namespace TalsaRo.Core.Entities.Rules
{
    public class ValidationResult
    {
        public bool IsValid
        {
            get { return _errors.Count == 0; }
        }

        public IEnumerable<ValidationError> Errors
        {
            // Enumeration runs lazily over the live list, so calling AddError or RemoveError while
            // iterating makes the list enumerator throw.
            get { foreach (var error in _errors) yield return error; }
        }

        readonly List<ValidationError> _errors = new List<ValidationError>();

        public void AddError(ValidationError error)
        {
            _errors.Add(error);
        }

        public void RemoveError(ValidationError error)
        {
            // Only the first equal occurrence is removed; an error that is not present is ignored.
            if (_errors.Contains(error))
                _errors.Remove(error);
        }
    }
}
