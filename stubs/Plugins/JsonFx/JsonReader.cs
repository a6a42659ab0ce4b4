/*
 * Stand-in for the JsonFx reader bundled with the A* Pathfinding project (Pathfinding.Serialization.JsonFx),
 * written from the game's callers. The text is parsed by System.Text.Json (comments and trailing commas
 * allowed; single-quoted strings are turned into double-quoted ones first), then turned into the shapes
 * the game casts to, as JsonFx 1.x gives them:
 *   object -> Dictionary<string,object>; whole number -> int (long, then decimal, when too large);
 *   number with '.' or exponent -> double; string, bool, null as such;
 *   array -> a typed array when every element is non-null and of one type (Dictionary<string,object>[],
 *   int[], int[][], string[] ...), else object[] (so also an empty array).
 * CoerceType maps such values onto a type: public instance fields and readable-writable properties
 * (public or not), matched by exact name; unknown keys ignored; arrays into arrays/lists, objects into
 * dictionaries or classes, scalars by Convert.ChangeType (a number into a string or float field, a numeric
 * string into an int field).
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace Pathfinding.Serialization.JsonFx
{
	public class JsonReader
	{
		private readonly string input;

		public JsonReader(string input)
		{
			this.input = input;
		}

		public object Deserialize()
		{
			return Parse(input);
		}

		public static T Deserialize<T>(string value)
		{
			return (T)Coerce(typeof(T), Parse(value));
		}

		public static T CoerceType<T>(object value)
		{
			return (T)Coerce(typeof(T), value);
		}

		private static object Coerce(Type targetType, object value)
		{
			if (targetType == null || targetType == typeof(object))
				return value;
			if (value == null)
				return targetType.IsValueType ? Activator.CreateInstance(targetType) : null;
			if (targetType.IsInstanceOfType(value))
				return value;
			Type underlying = Nullable.GetUnderlyingType(targetType);
			if (underlying != null)
				return Coerce(underlying, value);
			if (targetType.IsEnum)
			{
				if (value is string)
					return Enum.Parse(targetType, (string)value, true);
				return Enum.ToObject(targetType, value);
			}
			if (value is IDictionary)
				return CoerceObject(targetType, (IDictionary)value);
			if (value is IEnumerable && !(value is string))
				return CoerceList(targetType, (IEnumerable)value);
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(targetType))
				return Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
			// A string bound for a Guid, Uri or Version field ends here and throws, since none of
			// those types is IConvertible, whereas JsonFx builds such values from their string
			// form.
			throw new InvalidCastException("Cannot coerce " + value.GetType() + " to " + targetType);
		}

		private static object CoerceObject(Type targetType, IDictionary source)
		{
			Type dictType = GenericArgs(targetType, typeof(IDictionary<,>));
			if (dictType != null || typeof(IDictionary).IsAssignableFrom(targetType))
			{
				Type[] args = dictType != null ? dictType.GetGenericArguments() : new Type[] { typeof(object), typeof(object) };
				IDictionary result = (IDictionary)Activator.CreateInstance(targetType.IsInterface
					? typeof(Dictionary<,>).MakeGenericType(args) : targetType);
				foreach (DictionaryEntry entry in source)
					result[Coerce(args[0], entry.Key)] = Coerce(args[1], entry.Value);
				return result;
			}
			object target = Activator.CreateInstance(targetType, true);
			Dictionary<string, MemberInfo> members = MemberMap(targetType);
			foreach (DictionaryEntry entry in source)
			{
				MemberInfo member;
				if (!members.TryGetValue(entry.Key.ToString(), out member))
					continue;
				FieldInfo field = member as FieldInfo;
				if (field != null)
					field.SetValue(target, Coerce(field.FieldType, entry.Value));
				else
				{
					PropertyInfo property = (PropertyInfo)member;
					property.SetValue(target, Coerce(property.PropertyType, entry.Value), null);
				}
			}
			return target;
		}

		private static object CoerceList(Type targetType, IEnumerable source)
		{
			if (targetType.IsArray)
			{
				Type elementType = targetType.GetElementType();
				List<object> items = new List<object>();
				foreach (object item in source)
					items.Add(Coerce(elementType, item));
				Array array = Array.CreateInstance(elementType, items.Count);
				for (int i = 0; i < items.Count; i++)
					array.SetValue(items[i], i);
				return array;
			}
			Type listType = GenericArgs(targetType, typeof(IEnumerable<>));
			Type itemType = listType != null ? listType.GetGenericArguments()[0] : typeof(object);
			IList list;
			if (targetType.IsInterface)
				list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
			else if (typeof(IList).IsAssignableFrom(targetType))
				list = (IList)Activator.CreateInstance(targetType);
			else
				throw new InvalidCastException("Cannot coerce an array to " + targetType);
			foreach (object item in source)
				list.Add(Coerce(itemType, item));
			return list;
		}

		private static Type GenericArgs(Type type, Type openInterface)
		{
			if (type.IsGenericType && type.GetGenericTypeDefinition() == openInterface)
				return type;
			foreach (Type i in type.GetInterfaces())
				if (i.IsGenericType && i.GetGenericTypeDefinition() == openInterface)
					return i;
			return null;
		}

		private static readonly ConcurrentDictionary<Type, Dictionary<string, MemberInfo>> memberMaps =
			new ConcurrentDictionary<Type, Dictionary<string, MemberInfo>>();

		private static Dictionary<string, MemberInfo> MemberMap(Type type)
		{
			return memberMaps.GetOrAdd(type, t => {
				Dictionary<string, MemberInfo> map = new Dictionary<string, MemberInfo>();
				foreach (FieldInfo field in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
					map.TryAdd(field.Name, field);
				foreach (PropertyInfo property in t.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
					if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
						map.TryAdd(property.Name, property);
				return map;
			});
		}

		private static object Parse(string json)
		{
			if (json == null)
				throw new ArgumentNullException("json");
			json = json.TrimStart('\uFEFF');
			if (json.Trim().Length == 0)
				return null;
			if (json.IndexOf('\'') >= 0)
				json = SingleQuotesToDouble(json);
			JsonDocumentOptions options = new JsonDocumentOptions();
			options.CommentHandling = JsonCommentHandling.Skip;
			options.AllowTrailingCommas = true;
			using (JsonDocument document = JsonDocument.Parse(json, options))
			{
				return ToValue(document.RootElement);
			}
		}

		private static object ToValue(JsonElement element)
		{
			switch (element.ValueKind)
			{
			case JsonValueKind.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JsonProperty property in element.EnumerateObject())
					dict[property.Name] = ToValue(property.Value);
				return dict;
			case JsonValueKind.Array:
				List<object> items = new List<object>();
				foreach (JsonElement item in element.EnumerateArray())
					items.Add(ToValue(item));
				Type common = items.Count > 0 && items[0] != null ? items[0].GetType() : null;
				foreach (object item in items)
					if (item == null || item.GetType() != common)
						common = null;
				if (common == null)
					return items.ToArray();
				Array array = Array.CreateInstance(common, items.Count);
				for (int i = 0; i < items.Count; i++)
					array.SetValue(items[i], i);
				return array;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				return ToNumber(element.GetRawText());
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		private static object ToNumber(string text)
		{
			if (text.IndexOfAny(new char[] { '.', 'e', 'E' }) < 0)
			{
				int i;
				if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
					return i;
				long l;
				if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
					return l;
				decimal m;
				if (decimal.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out m))
					return m;
			}
			return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		// Rewrites 'single-quoted' strings as "double-quoted" ones, leaving double-quoted strings and comments alone.
		private static string SingleQuotesToDouble(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			int i = 0;
			while (i < s.Length)
			{
				char c = s[i];
				if (c == '"')
				{
					int j = i + 1;
					while (j < s.Length && s[j] != '"')
						j += s[j] == '\\' ? 2 : 1;
					j = Math.Min(j + 1, s.Length);
					sb.Append(s, i, j - i);
					i = j;
				}
				else if (c == '/' && i + 1 < s.Length && (s[i + 1] == '/' || s[i + 1] == '*'))
				{
					int end = s[i + 1] == '/' ? s.IndexOf('\n', i) : s.IndexOf("*/", i + 2, StringComparison.Ordinal);
					end = end < 0 ? s.Length : (s[i + 1] == '/' ? end : end + 2);
					sb.Append(s, i, end - i);
					i = end;
				}
				else if (c == '\'')
				{
					sb.Append('"');
					i++;
					while (i < s.Length && s[i] != '\'')
					{
						if (s[i] == '\\' && i + 1 < s.Length)
						{
							if (s[i + 1] == '\'')
								sb.Append('\'');
							else
								sb.Append(s, i, 2);
							i += 2;
						}
						else
						{
							sb.Append(s[i] == '"' ? "\\\"" : s[i].ToString());
							i++;
						}
					}
					sb.Append('"');
					i++;
				}
				else
				{
					sb.Append(c);
					i++;
				}
			}
			return sb.ToString();
		}
	}
}
