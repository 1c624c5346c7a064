/*
 * Maps between CLR objects and PowerShell PSObjects through reflection. Member names come from
 * PsObjectProperty or PsObjectPropertyName attributes, falling back to the CLR name. Values are
 * either converted to the target property type or produced by a custom IPsObjectPropertyGetter.
 * FillProperties is the main path: for each attributed property present on the PSObject it calls
 * GetPropertyValue and assigns the result. The class keeps no state between calls.
 */
using TalleRex.Providers.Base.Common.Attributes;
using TalleRex.Providers.Base.Common.Runspace.Actions.Commands;
using TalleRex.Providers.Base.Common.Runspace.Getters;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Management.Automation;
using System.Reflection;
using System.Runtime.Caching;

namespace TalleRex.Providers.Base.Common.Runspace
{
	public class PsObjectReflector
	{
		public string GetPropertyName<T, R>(Expression<Func<T, R>> func)
		{
			// The body must be a direct member access such as x => x.Name; any other shape leaves
			// exp null.
			var exp = func.Body as MemberExpression;
			var attribute = exp.Member.GetCustomAttributes(typeof(PsObjectPropertyNameAttribute), false).FirstOrDefault() as PsObjectPropertyNameAttribute;
			return attribute?.Name ?? exp.Member.Name;
		}

		public RunspaceCommandExpandProperty GetIncludeProperty<T, R>(Expression<Func<T, R>> func)
		{
			var exp = func.Body as MemberExpression;
			// First throws unless the member carries PsObjectPropertyName; the name itself is read
			// again through GetPropertyName.
			var attribute = exp.Member.GetCustomAttributes(typeof(PsObjectPropertyNameAttribute), false).First() as PsObjectPropertyNameAttribute;
			return new RunspaceCommandExpandProperty()
			{
				PropertyNameToExpand = GetPropertyName<T, R>(func),
				RealPropertyName = exp.Member.Name,
				ReturnType = typeof(R)
			};
		}

		public object GetPropertyValue(PSObject item, Type propertyType, string propertyName, PsObjectPropertyAttribute attribute = null)
		{
			object result = null;

			try
			{
				IPsObjectPropertyGetter getter = null;
				// The getter type is created anew on each call through its parameterless
				// constructor; a type not implementing IPsObjectPropertyGetter makes `as` return
				// null, so default conversion runs.
				if (attribute?.GetterType != null)
				{
					getter = Activator.CreateInstance(attribute.GetterType) as IPsObjectPropertyGetter;
				}

				if (getter == null)
				{
					// Default path: read by name, then convert. A string target keeps null as
					// null, and other non-enum types go through Convert.ChangeType.
					result = GetPsObjectProperty(item, propertyName);

					if (propertyType.IsEnum)
					{
						try
						{
							// Parses the string form by enum member name; any failure falls back
							// to a member named "Undefined", and if the enum has none that parse
							// throws and the outer catch wraps it.
							result = Enum.Parse(propertyType, result.ToString());
						}
						catch (Exception)
						{
							result = Enum.Parse(propertyType, "Undefined");
						}

					}
					else
						result = propertyType == typeof(string) ? result?.ToString() : Convert.ChangeType(result, propertyType);
				}
				else
				{
					result = getter.Get(item, propertyName);
				}

				return result;
			}
			catch (Exception ex)
			{
				// Wraps any failure with the property name and the raw value read so far, keeping
				// the original as inner exception.
				throw new Exception($"Can't convert property {propertyName}, type {result?.GetType()}, value {result} to type {propertyType}", ex);
			}
		}

		public void SetValue(PSObject item, Type type, PropertyInfo property, string propertyName, object target, IPsObjectPropertyGetter propertyGetter)
		{
			object result = null;

			// Same conversion as GetPropertyValue but with no "Undefined" fallback and no special
			// case for strings; a supplied getter's result is assigned as is.
			if (propertyGetter == null)
			{
				result = GetPsObjectProperty(item, propertyName);

				if (type.IsEnum)
					property.SetValue(target, Enum.Parse(type, result.ToString()), null);
				else
					property.SetValue(target, Convert.ChangeType(result, type), null);
			}
			else
			{
				result = propertyGetter.Get(item, propertyName);
				property.SetValue(target, result, null);
			}
		}

		public void SetValue(PropertyInfo property, object target, object value)
		{
			property.SetValue(target, value, null);
		}

		public object GetPropertyValue(PropertyInfo property, object target)
		{
			return property.GetValue(target, null);
		}

		public T FillProperties<T>(PSObject item, T target)
		{
			return (T)FillProperties(item, target, typeof(T));
		}

		public object FillProperties(PSObject item, object target, Type objectType)
		{
			// Only properties marked PsObjectProperty are filled; members absent from the PSObject
			// are skipped, leaving the target's existing values.
			var properties = objectType.GetProperties().Where(x => x.IsDefined(typeof(PsObjectPropertyAttribute), false));
			foreach (var property in properties)
			{
				var attribute = property.GetCustomAttributes(typeof(PsObjectPropertyAttribute), false).First() as PsObjectPropertyAttribute;
				var propertyName = attribute.Name ?? property.Name;
				var propertyType = property.PropertyType;

				if (!PsObjectPropertyExist(item, propertyName))
					continue;

				var propertyValue = GetPropertyValue(item, propertyType, propertyName, attribute);
				property.SetValue(target, propertyValue, null);
			}

			return target;
		}

		public T GetPropertyValue<T>(PSObject item, string propertyName)
		{
			var result = GetPsObjectProperty(item, propertyName);

			// Unlike GetPropertyValue with a type argument, a failed enum parse throws here with
			// no fallback.
			if (typeof(T).IsEnum)
				return (T)Enum.Parse(typeof(T), result.ToString());
			
			return (T)Convert.ChangeType(result, typeof(T));
		}

		public R GetPropertyValue<T, R>(PSObject item, Expression<Func<T, R>> func)
		{
			var exp = func.Body as MemberExpression;
			// The member must carry PsObjectProperty or First throws; if the PSObject lacks the
			// name, default(R) is returned.
			var attribute = exp.Member.GetCustomAttributes(typeof(PsObjectPropertyAttribute), false).First() as PsObjectPropertyAttribute;
			string propertyName = attribute?.Name ?? exp.Member.Name;

			if (!PsObjectPropertyExist(item, propertyName))
				return default(R);

			var propertyType = (exp.Member as PropertyInfo).PropertyType;
			return (R)GetPropertyValue(item, propertyType, propertyName, attribute);
		}

		public object GetPsObjectProperty(PSObject obj, string name)
		{
			return obj.Members[name].Value;
		}

		public bool PsObjectPropertyExist(PSObject obj, string name)
		{
			// Lowercases both sides, so "Name" matches a member called "name".
			return obj.Members.Any(x => x.Name.ToLowerInvariant() == name.ToLowerInvariant());
		}

		public bool IsSubclassOfRawGeneric(Type generic, Type toCheck)
		{
			// Walks up the base-class chain comparing open generic definitions; interfaces are not
			// checked. Example: for class Foo : Bar<int> and typeof(Bar<>), Foo fails, then
			// Bar<int> reduces to Bar<> and matches.
			while (toCheck != null && toCheck != typeof(object))
			{
				var cur = toCheck.IsGenericType ? toCheck.GetGenericTypeDefinition() : toCheck;
				if (generic == cur)
				{
					return true;
				}
				toCheck = toCheck.BaseType;
			}
			return false;
		}
	}
}
