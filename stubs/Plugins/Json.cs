// Stand-in for Prime31's Json: jsonEncode hands the object to System.Text.Json; text outside ASCII stays readable.
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Prime31
{
	public static class Json
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static string jsonEncode(object obj)
		{
			return JsonSerializer.Serialize(obj, options);
		}
	}
}
