/*
 * Wraps a set of per-parameter API validation errors in an exception whose Message is built from
 * them. The errors are copied into a list when constructed, and the first read of Message joins
 * each ErrorMessage on its own line, then caches that text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ProducerAccessApp.Core.Exceptions
{
    public class ApiValidationException : Exception
    {
        private string _message;

        public ApiValidationException(IEnumerable<ApiValidationError> errors, Exception innerException)
            : base("", innerException)
        {
            this.ValidationErrors = errors.ToList();
        }

        public IReadOnlyList<ApiValidationError> ValidationErrors { get; }

        public override string Message
        {
            get
            {
                // With no errors the text stays empty, so it is rebuilt on every read.
                if (string.IsNullOrEmpty(_message))
                {
                    var errors = new StringBuilder();
                    foreach (var error in ValidationErrors)
                        errors.AppendLine(error.ErrorMessage);

                    _message = errors.ToString();
                }
                return _message;
            }
        }
    }

    public class ApiValidationError
    {
        public string ParameterName { get; set; }
        public string ErrorMessage { get; set; }
    }
}
