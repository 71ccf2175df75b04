/*
 * Reads every public static string property of Localized, once with no culture and once with
 * English, and expects 109 of them, none blank, two of them word for word. The assembly attribute
 * turns off parallel runs for the whole test assembly, so tests that share Localized.Culture, the
 * registry and the singletons run one at a time.
 */
using System.Globalization;
using System.Linq;
using System.Reflection;
using Localization;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class LocalizationTests
    {
        [Theory]
        [InlineData(null)]
        [InlineData("en")]
        public void EveryLocalizedPropertyReturnsItsText(string culture)
        {
            // The finally block sets Culture back to null, so no later test is left in English.
            Localized.Culture = culture == null ? null : new CultureInfo(culture);
            try
            {
                var properties = typeof(Localized).GetProperties(BindingFlags.Public | BindingFlags.Static)
                    .Where(property => property.PropertyType == typeof(string)).ToList();

                Assert.Equal(109, properties.Count);
                Assert.All(properties, property => Assert.False(string.IsNullOrWhiteSpace((string)property.GetValue(null)), property.Name));
                Assert.Equal("Start local locking", Localized.ButtonStartLocalLocking);
                Assert.Equal("No internet connection", Localized.NoInternetTitle);
            }
            finally
            {
                Localized.Culture = null;
            }
        }
    }
}
