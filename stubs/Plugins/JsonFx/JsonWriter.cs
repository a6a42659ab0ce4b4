/*
 * Stand-in for the JsonFx writer bundled with the A* Pathfinding project (Pathfinding.Serialization.JsonFx),
 * written from the game's callers: Serialize turns dictionaries (Hashtable, Dictionary), arrays and lists,
 * strings, numbers (NaN and infinities as null), bools, enums (by name) and null into JSON text, and any other object into a JSON object
 * of its public instance fields and public readable-writable properties.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace Pathfinding.Serialization.JsonFx
{
	public class JsonWriter
	{
		public static string Serialize(object value)
		{
			StringBuilder sb = new StringBuilder();
			Write(sb, value);
			return sb.ToString();
		}

		private static void Write(StringBuilder sb, object value)
		{
			if (value == null)
			{
				sb.Append("null");
			}
			else if (value is string || value is char || value is Enum)
			{
				WriteString(sb, value.ToString());
			}
			else if (value is bool)
			{
				sb.Append((bool)value ? "true" : "false");
			}
			else if (value is float)
			{
				float f = (float)value;
				sb.Append(float.IsNaN(f) || float.IsInfinity(f) ? "null" : f.ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is double)
			{
				double d = (double)value;
				sb.Append(double.IsNaN(d) || double.IsInfinity(d) ? "null" : d.ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is IConvertible && value.GetType().IsPrimitive || value is decimal)
			{
				sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else if (value is IDictionary)
			{
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					if (!first)
						sb.Append(',');
					first = false;
					WriteString(sb, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
					sb.Append(':');
					Write(sb, entry.Value);
				}
				sb.Append('}');
			}
			else if (value is IEnumerable)
			{
				sb.Append('[');
				bool first = true;
				foreach (object item in (IEnumerable)value)
				{
					if (!first)
						sb.Append(',');
					first = false;
					Write(sb, item);
				}
				sb.Append(']');
			}
			else
			{
				// A DateTime or Guid reaches this branch and comes out as {}, since neither has
				// public instance fields or settable properties, whereas JsonFx writes such values
				// as strings.
				sb.Append('{');
				bool first = true;
				Type type = value.GetType();
				foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					first = WriteMember(sb, first, field.Name, field.GetValue(value));
				}
				foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
				{
					if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0
						&& property.GetGetMethod() != null && property.GetSetMethod() != null)
						first = WriteMember(sb, first, property.Name, property.GetValue(value, null));
				}
				sb.Append('}');
			}
		}

		private static bool WriteMember(StringBuilder sb, bool first, string name, object value)
		{
			if (!first)
				sb.Append(',');
			WriteString(sb, name);
			sb.Append(':');
			Write(sb, value);
			return false;
		}

		private static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if (c < ' ')
						sb.Append("\\u").Append(((int)c).ToString("x4"));
					else
						sb.Append(c);
					break;
				}
			}
			sb.Append('"');
		}
	}
}
