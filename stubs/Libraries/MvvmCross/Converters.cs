// Replacement for MvvmCross 5's value converters and their registry (stand-in, see README).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MvvmCross.Platform.Converters
{
    /// <summary>What a converter returns when it has no value for the binding to set.</summary>
    public static class MvxBindingConstant
    {
        public static readonly object UnsetValue = new object();
    }

    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public interface IMvxValueConverterRegistry
    {
        void AddOrOverwrite(string name, IMvxValueConverter converter);
    }

    public interface IMvxValueConverterLookup
    {
        IMvxValueConverter Find(string converterName);
    }

    public class MvxValueConverterRegistry : IMvxValueConverterRegistry, IMvxValueConverterLookup
    {
        readonly Dictionary<string, IMvxValueConverter> _converters = new Dictionary<string, IMvxValueConverter>();

        public void AddOrOverwrite(string name, IMvxValueConverter converter)
        {
            lock (_converters) _converters[name] = converter;
        }

        /// <summary>Null when no converter has that name.</summary>
        public IMvxValueConverter Find(string converterName)
        {
            lock (_converters) return _converters.TryGetValue(converterName, out var c) ? c : null;
        }
    }

    /// <summary>Untyped base: both directions give UnsetValue unless overridden.</summary>
    public abstract class MvxValueConverter : IMvxValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture) => MvxBindingConstant.UnsetValue;
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => MvxBindingConstant.UnsetValue;
    }

    /// <summary>
    /// Typed base: a value of another type, or a direction not overridden, gives UnsetValue.
    /// </summary>
    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && !(value is TFrom)) return MvxBindingConstant.UnsetValue;
            // Only NotSupportedException gives UnsetValue here, so any other exception from an
            // override is thrown; MvvmCross's converter catches every exception and gives
            // UnsetValue.
            try { return Convert(value == null ? default : (TFrom)value, targetType, parameter, culture); }
            catch (NotSupportedException) { return MvxBindingConstant.UnsetValue; }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && !(value is TTo)) return MvxBindingConstant.UnsetValue;
            try { return ConvertBack(value == null ? default : (TTo)value, targetType, parameter, culture); }
            catch (NotSupportedException) { return MvxBindingConstant.UnsetValue; }
        }

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public abstract class MvxValueConverter<TFrom> : MvxValueConverter<TFrom, object>
    {
    }
}
