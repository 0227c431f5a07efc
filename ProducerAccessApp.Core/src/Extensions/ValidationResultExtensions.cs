/*
 * Flattens an MvvmValidation result into a map from each error target's text to its messages, for
 * lookup per field.
 */
using System;
using System.Collections.Generic;
using MvvmValidation;

namespace ProducerAccessApp.Core.Extensions
{
    public static class ValidationResultExtensions
    {
        public static IDictionary<string,string> AsDictionary(this ValidationResult result)
        {
            var dict = new Dictionary<string, string>();
            foreach (var error in result.ErrorList)
            {
                var key = error.Target.ToString();
                var msg = error.ErrorText;
                // A second error for the same target is appended on a new line, so two errors on
                // one field give "first" newline "second".
                if (dict.ContainsKey(key))
                    dict[key] = dict[key] + Environment.NewLine + msg;
                else
                    dict[key] = msg;
            }
            return dict;
        }
    }
}
