// Replacement for MvvmValidation's ValidationHelper and result types (stand-in, see README).
// Rules are kept per target; a target's rules run in the order added and stop at its first failure.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace MvvmValidation
{
    public class RuleResult
    {
        public bool IsValid { get; private set; }
        public string Error { get; private set; }

        public static RuleResult Valid() => new RuleResult { IsValid = true };
        public static RuleResult Invalid(string error) => new RuleResult { IsValid = false, Error = error };
        public static RuleResult Assert(bool condition, string errorMessage) => condition ? Valid() : Invalid(errorMessage);
    }

    public class ValidationError
    {
        public ValidationError(string errorText, object target)
        {
            ErrorText = errorText;
            Target = target;
        }

        public string ErrorText { get; }
        public object Target { get; }
        public override string ToString() => ErrorText;
    }

    public class ValidationResult
    {
        public ValidationResult(IEnumerable<ValidationError> errors = null)
        {
            ErrorList = (errors ?? Enumerable.Empty<ValidationError>()).ToList();
        }

        public IList<ValidationError> ErrorList { get; }
        public bool IsValid => ErrorList.Count == 0;
        public override string ToString() => string.Join(Environment.NewLine, ErrorList.Select(e => e.ErrorText));
    }

    public class ValidationResultChangedEventArgs : EventArgs
    {
        public ValidationResultChangedEventArgs(object target, ValidationResult newResult)
        {
            Target = target;
            NewResult = newResult;
        }

        public object Target { get; }
        public ValidationResult NewResult { get; }
    }

    public class ValidationHelper
    {
        readonly List<(object target, Func<RuleResult> rule)> _rules = new List<(object, Func<RuleResult>)>();
        // Last errors per target, in the order targets were first validated.
        readonly List<(object target, List<ValidationError> errors)> _results = new List<(object, List<ValidationError>)>();

        /// <summary>Raised for each target whose errors changed during a validation.</summary>
        public event EventHandler<ValidationResultChangedEventArgs> ResultChanged;

        /// <summary>
        /// AddRule returns nothing in this stub, whereas MvvmValidation's AddRule returns the added
        /// rule as an IValidationRule.
        /// </summary>
        public void AddRule(object target, Func<RuleResult> validateDelegate)
        {
            _rules.Add((target, validateDelegate));
        }

        /// <summary>The property the expression reads is the target; null or blank text fails.</summary>
        public void AddRequiredRule(Expression<Func<object>> propertyExpression, string errorMessage)
        {
            var getter = propertyExpression.Compile();
            AddRule(PropertyName(propertyExpression), () =>
            {
                var value = getter();
                return RuleResult.Assert(value is string s ? !string.IsNullOrWhiteSpace(s) : value != null, errorMessage);
            });
        }

        public ValidationResult ValidateAll() => Run(_rules.Select(r => r.target).Distinct().ToList());

        public ValidationResult Validate(object target) => Run(new List<object> { target });

        /// <summary>The errors of every target as last validated.</summary>
        public ValidationResult GetResult() => new ValidationResult(_results.SelectMany(r => r.errors));

        ValidationResult Run(List<object> targets)
        {
            var errors = new List<ValidationError>();
            var changed = new List<(object target, List<ValidationError> errors)>();
            foreach (var target in targets)
            {
                var targetErrors = new List<ValidationError>();
                foreach (var (_, rule) in _rules.Where(r => Equals(r.target, target)))
                {
                    var result = rule();
                    if (result.IsValid) continue;
                    targetErrors.Add(new ValidationError(result.Error, target));
                    break;
                }
                var index = _results.FindIndex(r => Equals(r.target, target));
                var old = index >= 0 ? _results[index].errors : new List<ValidationError>();
                if (index >= 0) _results[index] = (target, targetErrors);
                else _results.Add((target, targetErrors));
                if (!old.Select(e => e.ErrorText).SequenceEqual(targetErrors.Select(e => e.ErrorText)))
                    changed.Add((target, targetErrors));
                errors.AddRange(targetErrors);
            }
            foreach (var (target, targetErrors) in changed)
                ResultChanged?.Invoke(this, new ValidationResultChangedEventArgs(target, new ValidationResult(targetErrors)));
            return new ValidationResult(errors);
        }

        static string PropertyName(Expression<Func<object>> expression)
        {
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            return ((MemberExpression)body).Member.Name;
        }
    }
}
