// Stands in for Nancy.ModelBinding (BindingConfig, ModuleExtensions.Bind): a JSON body is deserialized into the model
// (Json.NET), then, unless BodyOnly, form fields and query string values are bound to the model's properties by name.
using System;
using System.ComponentModel;
using System.Reflection;
using Nancy.Extensions;
using Newtonsoft.Json;

namespace Nancy.ModelBinding
{
    public class BindingConfig
    {
        public static readonly BindingConfig Default = new BindingConfig { Overwrite = true };

        public bool BodyOnly { get; set; }

        public bool IgnoreErrors { get; set; }

        public bool Overwrite { get; set; }
    }

    public static class ModuleExtensions
    {
        public static T Bind<T>(this NancyModule module)
        {
            return module.Bind<T>(BindingConfig.Default);
        }

        /// <summary>
        /// Only a JSON body is deserialized, and captured route values are not bound, while Nancy's
        /// default binder also reads route parameters and can use other body deserializers.
        /// </summary>
        public static T Bind<T>(this NancyModule module, BindingConfig configuration)
        {
            Request request = module.Request;
            string contentType = request.ContentType ?? string.Empty;
            string body = request.Body.AsString();
            T model = Activator.CreateInstance<T>();

            if (contentType.Contains("json") && body.Trim().Length > 0)
            {
                Try(configuration, () => JsonConvert.PopulateObject(body, model));
            }

            if (!configuration.BodyOnly)
            {
                DynamicDictionary form = DynamicDictionary.FromQueryString(contentType.StartsWith("application/x-www-form-urlencoded") ? body : null);
                foreach (DynamicDictionary fields in new[] { form, request.Query })
                {
                    foreach (string name in fields.Keys)
                    {
                        PropertyInfo property = typeof(T).GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                        if (property == null || !property.CanWrite)
                        {
                            continue;
                        }
                        object current = property.GetValue(model);
                        if (configuration.Overwrite || current == null || current.Equals(property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null))
                        {
                            Try(configuration, () => property.SetValue(model, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(fields[name])));
                        }
                    }
                }
            }

            return model;
        }

        private static void Try(BindingConfig configuration, Action bind)
        {
            try
            {
                bind();
            }
            catch (Exception)
            {
                if (!configuration.IgnoreErrors)
                {
                    throw;
                }
            }
        }
    }
}
