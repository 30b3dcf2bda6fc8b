// Stand-in for the Unity engine: UnityEngine.JsonUtility. As the engine's serializer: public fields
// and [SerializeField] fields (not properties, not [NonSerialized], not readonly) of the given object
// and of nested [Serializable] types, arrays and List<T> of these, primitives, strings, enums as
// numbers; a null nested object is written as a default one; missing fields keep their values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Reflects over the serialized fields of a type and converts them to and from JSON text.
	/// Fields builds each type's field list once, base types first, stopping at the engine's base
	/// classes, and caches it in s_Fields under a lock. ToJson recurses through WriteObject and
	/// WriteValue, which write an empty object once the depth passes MaxDepth. FromJson makes a
	/// plain instance with EngineLoop.CreatePlain and fills it through FromJsonOverwrite, which
	/// parses with System.Text.Json, skipping comments. ReadInto then sets only the fields named in
	/// the JSON. TryRead returns false on null or a mismatched value kind, so the field keeps its
	/// value. A nested object already present is filled in place, and an array element that cannot
	/// be read becomes a default value.
	/// </summary>
	public static class JsonUtility
	{
		const int MaxDepth = 10;
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		public static string ToJson(object obj) { return ToJson(obj, false); }

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return string.Empty;
			StringBuilder sb = new StringBuilder();
			WriteObject(sb, obj, prettyPrint, 0);
			return sb.ToString();
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		public static object FromJson(string json, Type type)
		{
			if (type == null) throw new ArgumentNullException("type");
			if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (typeof(Object).IsAssignableFrom(type))
				throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			object obj = EngineLoop.CreatePlain(type);
			FromJsonOverwrite(json, obj);
			return obj;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (objectToOverwrite == null) throw new ArgumentNullException("objectToOverwrite");
			if (string.IsNullOrEmpty(json)) return;
			JsonDocument doc;
			try { doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
			using (doc)
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
				ReadInto(objectToOverwrite, doc.RootElement, 0);
			}
		}

		// ---- which fields ----

		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] fields;
			lock (s_Fields)
			{
				if (s_Fields.TryGetValue(type, out fields)) return fields;
			}
			List<Type> chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object)
				&& t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType) chain.Insert(0, t);
			List<FieldInfo> list = new List<FieldInfo>();
			foreach (Type t in chain)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (!IsSerializable(f.FieldType, true)) continue;
					list.Add(f);
				}
			fields = list.ToArray();
			lock (s_Fields) s_Fields[type] = fields;
			return fields;
		}

		static bool IsSystem(Type t)
		{
			string ns = t.Namespace ?? string.Empty;
			return t.Assembly == typeof(object).Assembly || ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal);
		}

		static bool IsSerializable(Type t, bool allowCollection)
		{
			if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return t != typeof(IntPtr) && t != typeof(UIntPtr);
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
			if (IsSystem(t) || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsValueType && t.Namespace == "UnityEngine") return true;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		// ---- writing ----

		static void NewLine(StringBuilder sb, bool pretty, int indent)
		{
			if (!pretty) return;
			sb.Append('\n');
			sb.Append(' ', indent * 4);
		}

		static void WriteObject(StringBuilder sb, object obj, bool pretty, int depth)
		{
			FieldInfo[] fields = depth > MaxDepth ? new FieldInfo[0] : Fields(obj.GetType());
			if (fields.Length == 0) { sb.Append("{}"); return; }
			sb.Append('{');
			for (int i = 0; i < fields.Length; i++)
			{
				if (i > 0) sb.Append(',');
				NewLine(sb, pretty, depth + 1);
				WriteString(sb, fields[i].Name);
				sb.Append(pretty ? ": " : ":");
				WriteValue(sb, fields[i].GetValue(obj), fields[i].FieldType, pretty, depth + 1);
			}
			NewLine(sb, pretty, depth);
			sb.Append('}');
		}

		static void WriteValue(StringBuilder sb, object v, Type t, bool pretty, int depth)
		{
			if (t == typeof(string)) { WriteString(sb, (string)v ?? string.Empty); return; }
			if (t == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
			if (t.IsEnum) { sb.Append(Convert.ToInt64(v, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)); return; }
			if (t == typeof(float)) { sb.Append(FormatReal(((float)v).ToString("R", CultureInfo.InvariantCulture))); return; }
			if (t == typeof(double)) { sb.Append(FormatReal(((double)v).ToString("R", CultureInfo.InvariantCulture))); return; }
			if (t == typeof(char)) { sb.Append(((int)(char)v).ToString(CultureInfo.InvariantCulture)); return; }
			if (t.IsPrimitive) { sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
			if (typeof(Object).IsAssignableFrom(t))
			{
				Object o = v as Object;
				sb.Append("{\"instanceID\":").Append(o != null ? o.GetInstanceID() : 0).Append('}');
				return;
			}
			IList list = null;
			Type elementType = null;
			if (t.IsArray) elementType = t.GetElementType();
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) elementType = t.GetGenericArguments()[0];
			if (elementType != null)
			{
				list = v as IList;
				if (list == null || list.Count == 0) { sb.Append("[]"); return; }
				sb.Append('[');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0) sb.Append(',');
					NewLine(sb, pretty, depth + 1);
					WriteValue(sb, list[i], elementType, pretty, depth + 1);
				}
				NewLine(sb, pretty, depth);
				sb.Append(']');
				return;
			}
			if (v == null) v = depth > MaxDepth ? null : EngineLoop.CreatePlain(t);
			if (v == null) { sb.Append("{}"); return; }
			WriteObject(sb, v, pretty, depth);
		}

		static string FormatReal(string s)
		{
			foreach (char c in s) if (c == '.' || c == 'E' || c == 'e' || c == 'N' || c == 'I' || c == '∞') return s;
			return s + ".0";
		}

		static void WriteString(StringBuilder sb, string s)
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
						if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}

		// ---- reading ----

		static void ReadInto(object target, JsonElement obj, int depth)
		{
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				JsonElement el;
				if (!obj.TryGetProperty(f.Name, out el)) continue;
				object v;
				if (TryRead(el, f.FieldType, f.GetValue(target), depth + 1, out v)) f.SetValue(target, v);
			}
		}

		static bool TryRead(JsonElement el, Type t, object existing, int depth, out object result)
		{
			result = null;
			JsonValueKind k = el.ValueKind;
			if (k == JsonValueKind.Null || k == JsonValueKind.Undefined) return false;
			if (t == typeof(string))
			{
				if (k == JsonValueKind.String) result = el.GetString();
				else if (k == JsonValueKind.Number || k == JsonValueKind.True || k == JsonValueKind.False) result = el.GetRawText();
				else return false;
				return true;
			}
			if (t == typeof(bool))
			{
				if (k == JsonValueKind.True || k == JsonValueKind.False) { result = k == JsonValueKind.True; return true; }
				if (k == JsonValueKind.Number) { result = el.GetDouble() != 0; return true; }
				bool b;
				if (k == JsonValueKind.String && bool.TryParse(el.GetString(), out b)) { result = b; return true; }
				return false;
			}
			if (t.IsEnum)
			{
				if (k == JsonValueKind.Number) { result = Enum.ToObject(t, ReadInteger(el)); return true; }
				object e;
				if (k == JsonValueKind.String && Enum.TryParse(t, el.GetString(), true, out e)) { result = e; return true; }
				return false;
			}
			if (t.IsPrimitive)
			{
				double d;
				if (k == JsonValueKind.Number) d = el.GetDouble();
				else if (k == JsonValueKind.String && t != typeof(char) && double.TryParse(el.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) { }
				else if (k == JsonValueKind.String && t == typeof(char) && el.GetString().Length > 0) { result = el.GetString()[0]; return true; }
				else return false;
				if (t == typeof(float)) { result = (float)d; return true; }
				if (t == typeof(double)) { result = d; return true; }
				long l = k == JsonValueKind.Number ? ReadInteger(el) : (long)d;
				unchecked
				{
					switch (Type.GetTypeCode(t))
					{
						case TypeCode.Int32: result = (int)l; break;
						case TypeCode.Int64: result = l; break;
						case TypeCode.Int16: result = (short)l; break;
						case TypeCode.Byte: result = (byte)l; break;
						case TypeCode.SByte: result = (sbyte)l; break;
						case TypeCode.UInt16: result = (ushort)l; break;
						case TypeCode.UInt32: result = (uint)l; break;
						case TypeCode.UInt64: ulong u; result = el.ValueKind == JsonValueKind.Number && el.TryGetUInt64(out u) ? u : (ulong)l; break;
						case TypeCode.Char: result = (char)l; break;
						default: return false;
					}
				}
				return true;
			}
			if (typeof(Object).IsAssignableFrom(t)) return false;
			Type elementType = null;
			if (t.IsArray) elementType = t.GetElementType();
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) elementType = t.GetGenericArguments()[0];
			if (elementType != null)
			{
				if (k != JsonValueKind.Array) return false;
				List<object> items = new List<object>();
				foreach (JsonElement item in el.EnumerateArray())
				{
					object v;
					items.Add(TryRead(item, elementType, null, depth + 1, out v) ? v : Default(elementType, depth));
				}
				if (t.IsArray)
				{
					Array arr = Array.CreateInstance(elementType, items.Count);
					for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
					result = arr;
				}
				else
				{
					IList list = (IList)Activator.CreateInstance(t);
					foreach (object item in items) list.Add(item);
					result = list;
				}
				return true;
			}
			if (k != JsonValueKind.Object || depth > MaxDepth || !IsSerializable(t, false)) return false;
			object target = existing ?? EngineLoop.CreatePlain(t);
			if (target == null) return false;
			ReadInto(target, el, depth);
			result = target;
			return true;
		}

		static long ReadInteger(JsonElement el)
		{
			long l;
			if (el.TryGetInt64(out l)) return l;
			double d = el.GetDouble();
			return d >= long.MaxValue ? long.MaxValue : d <= long.MinValue ? long.MinValue : (long)d;
		}

		// An element that could not be read: a default value, or a default object for nested types.
		static object Default(Type t, int depth)
		{
			if (t == typeof(string)) return string.Empty;
			if (t.IsValueType) return Activator.CreateInstance(t);
			if (typeof(Object).IsAssignableFrom(t) || depth > MaxDepth) return null;
			return EngineLoop.CreatePlain(t);
		}
	}
}
