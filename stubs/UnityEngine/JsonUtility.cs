// Stand-in for the Unity engine's JsonUtility: JSON of an object's serialized fields, with the same
// field rules as the save library's JSON serializer.
using System.Text.Json;
using BayatGames.SaveGameFree.Serializers;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), SaveGameJsonSerializer.s_Options);
        public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default : JsonSerializer.Deserialize<T>(json, SaveGameJsonSerializer.s_Options);
    }
}
