// Stand-in for TinyJSON, handed on to Newtonsoft.Json: Dump writes an object's public fields (as
// TinyJSON does, so no properties such as sprites), Load reads text that Make turns into a type.
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace TinyJSON
{
    public static class JSON
    {
        sealed class PublicFields : DefaultContractResolver
        {
            protected override System.Collections.Generic.List<MemberInfo> GetSerializableMembers(System.Type objectType)
            {
                return new System.Collections.Generic.List<MemberInfo>(objectType.GetFields(BindingFlags.Instance | BindingFlags.Public));
            }
        }

        internal static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings { ContractResolver = new PublicFields() };

        public static string Dump(object data) { return JsonConvert.SerializeObject(data, s_Settings); }

        public static Variant Load(string json) { return new Variant(JToken.Parse(json)); }
    }

    public sealed class Variant
    {
        readonly JToken m_Token;
        internal Variant(JToken token) { m_Token = token; }

        public T Make<T>() { return m_Token.ToObject<T>(JsonSerializer.Create(JSON.s_Settings)); }
    }
}
