// Stand-in for the maker's Vodeo saving and city data (SerializableState, Vodeo.Saving.JsonSave, the CityGen
// city file types) and its inspector attribute ShowIfBoolAttribute: JSON text read into a type's public fields
// (System.Text.Json), as a saved .citygen city is read.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;
using Vodeo.Cities;

namespace Vodeo
{
    public static class SerializableState
    {
        public static T FromJson<T>(string json) => Saving.JsonSave.Read<T>(json);
    }
}

namespace Vodeo.Saving
{
    public static class JsonSave
    {
        // Public fields are read, as Unity's serializer does.
        public static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T Read<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}

namespace Vodeo.Cities
{
    [Serializable]
    public class SerializedNode
    {
        public uint id;
        public Vector2 position;
    }

    [Serializable]
    public class SerializedConnection
    {
        public uint id;
        public uint node1;
        public uint node2;
    }

    [Serializable]
    public class SerializedLot
    {
        public uint id;
    }

    [Serializable]
    public class SerializedDepot
    {
        public Vector2 position;
    }
}

namespace CityGen
{
    [Serializable]
    public class SerializedCity
    {
        public List<SerializedNode> nodes = new List<SerializedNode>();
        public List<SerializedConnection> connections = new List<SerializedConnection>();
        public List<SerializedLot> lots = new List<SerializedLot>();
        public List<SerializedDepot> depots = new List<SerializedDepot>();
    }
}

// Inspector attribute: show the field only while the named bool field is true (no inspector here).
[AttributeUsage(AttributeTargets.Field)]
public class ShowIfBoolAttribute : Attribute
{
    public readonly string boolName;

    public ShowIfBoolAttribute(string boolName)
    {
        this.boolName = boolName;
    }
}
