/*
 * Registers the shared binding value converters with an MvvmCross converter registry, under the
 * fixed names that bindings refer to. Each AddOrOverwrite replaces any converter already
 * registered under that name, so running this after another registration replaces same-named
 * converters. The registry is returned so the call can be chained.
 */
using MvvmCross.Platform.Converters;
using ProducerAccessApp.Core.BindingValueConverters;

namespace ProducerAccessApp.Core.Extensions
{
    public static class ValueConverterExtensions
    {
        public static IMvxValueConverterRegistry RegisterSharedValueConverters(this IMvxValueConverterRegistry registry)
        {
            registry.AddOrOverwrite("StringFormat", new StringFormatValueConverter());
            registry.AddOrOverwrite("Date", new DateValueConverter());
            registry.AddOrOverwrite("DateTime", new DateTimeValueConverter());
            registry.AddOrOverwrite("DateTimeOffset", new DateTimeOffsetValueConverter());
            registry.AddOrOverwrite("StatementNumber", new StatementNumberValueConverter());
            registry.AddOrOverwrite("NullableInt", new NullableIntValueConverter());
            registry.AddOrOverwrite("PhoneNumber", new PhoneNumberValueConverter());
            registry.AddOrOverwrite("Month", new MonthValueConverter());
            registry.AddOrOverwrite("Price", new PriceConverter());
            return registry;
        }
    }
}
