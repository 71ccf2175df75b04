/*
 * Makes Json.NET write null string properties as empty strings. The resolver gives each property a
 * value provider that swaps null for "" on reading, while values set during deserialization pass
 * through unchanged.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Utilities.Json
{
    public class NullToEmptyStringResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            // Entries are built only from the properties GetProperties returns, so fields get
            // none.
            return type.GetProperties().Select(p =>
            {
                var jsonProperty = base.CreateProperty(p, memberSerialization);
                jsonProperty.ValueProvider = new NullToEmptyStringValueProvider(p);
                return jsonProperty;
            }).ToList();
        }
    }

    public class NullToEmptyStringValueProvider : IValueProvider
    {
        PropertyInfo _MemberInfo;

        public NullToEmptyStringValueProvider(PropertyInfo memberInfo)
        {
            _MemberInfo = memberInfo;
        }

        public object GetValue(object target)
        {
            object result = _MemberInfo.GetValue(target);

            // Only string-typed properties are replaced; other null values stay null.
            if (_MemberInfo.PropertyType == typeof(string) && result == null) result = "";

            return result;
        }

        public void SetValue(object target, object value)
        {
            _MemberInfo.SetValue(target, value);
        }
    }
}
