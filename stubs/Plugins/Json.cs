// Stand-in for Prime31's Json: jsonEncode writes dictionaries, lists, strings, numbers, bools and null as JSON.
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace Prime31
{
	public static class Json
	{
		public static string jsonEncode(object obj)
		{
			StringBuilder sb = new StringBuilder();
			Encode(obj, sb);
			return sb.ToString();
		}

		static void Encode(object obj, StringBuilder sb)
		{
			if (obj == null)
				sb.Append("null");
			else if (obj is bool)
				sb.Append((bool)obj ? "true" : "false");
			else if (obj is string || obj is char || obj is Enum)
				EncodeString(obj.ToString(), sb);
			else if (obj is IDictionary)
			{
				IDictionary dict = (IDictionary)obj;
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry entry in dict)
				{
					if (!first)
						sb.Append(',');
					first = false;
					EncodeString(entry.Key.ToString(), sb);
					sb.Append(':');
					Encode(entry.Value, sb);
				}
				sb.Append('}');
			}
			else if (obj is IEnumerable)
			{
				sb.Append('[');
				bool first = true;
				foreach (object item in (IEnumerable)obj)
				{
					if (!first)
						sb.Append(',');
					first = false;
					Encode(item, sb);
				}
				sb.Append(']');
			}
			else if (obj.GetType().IsPrimitive || obj is decimal)
				sb.Append(Convert.ToString(obj, CultureInfo.InvariantCulture));
			else
				EncodeString(obj.ToString(), sb);
		}

		static void EncodeString(string s, StringBuilder sb)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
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
