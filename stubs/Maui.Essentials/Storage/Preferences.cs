// Stand-in for MAUI Essentials Preferences and IPreferences (Android build). Instead of Android
// shared preferences, every store lives in one JSON file, Microsoft.Maui.Essentials.PhoneState.PreferencesPath:
//   { "<shared name>": { "<key>": <value>, ... }, ... }
// The default store (sharedName null) is "microsoft.maui.essentials.preferences". The file is read
// on every call and written on every change, so a runner or test may seed or inspect it directly.

using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Maui.Essentials;

namespace Microsoft.Maui.Storage;

public interface IPreferences
{
    bool ContainsKey(string key, string? sharedName = null);
    void Remove(string key, string? sharedName = null);
    void Clear(string? sharedName = null);
    void Set<T>(string key, T value, string? sharedName = null);
    T Get<T>(string key, T defaultValue, string? sharedName = null);
}

/// <summary>
/// Only Default is provided; MAUI's static Preferences also offers ContainsKey, Remove, Clear and
/// typed Get and Set overloads that forward to Default.
/// </summary>
public static class Preferences
{
    public static IPreferences Default { get; } = new PreferencesImplementation();
}

internal sealed class PreferencesImplementation : IPreferences
{
    internal const string DefaultSharedName = "microsoft.maui.essentials.preferences";

    private static readonly object Gate = new();

    private static readonly Type[] SupportedTypes =
    {
        typeof(string), typeof(int), typeof(bool), typeof(long), typeof(double), typeof(float), typeof(DateTime),
        typeof(DateTimeOffset)
    };

    public bool ContainsKey(string key, string? sharedName = null)
    {
        lock (Gate)
            return Store(Load(), sharedName, create: false)?.ContainsKey(key) ?? false;
    }

    public void Remove(string key, string? sharedName = null)
    {
        lock (Gate)
        {
            var root = Load();
            if (Store(root, sharedName, create: false)?.Remove(key) == true)
                Save(root);
        }
    }

    public void Clear(string? sharedName = null)
    {
        lock (Gate)
        {
            var root = Load();
            if (root.Remove(sharedName ?? DefaultSharedName))
                Save(root);
        }
    }

    /// <summary>A null value removes the key, as on Android.</summary>
    public void Set<T>(string key, T value, string? sharedName = null)
    {
        CheckIsSupportedType<T>();
        lock (Gate)
        {
            var root = Load();
            var store = Store(root, sharedName, create: true)!;
            if (value is null)
                store.Remove(key);
            else
                store[key] = JsonSerializer.SerializeToNode(value);
            Save(root);
        }
    }

    /// <summary>The default when the key is missing; a value stored as another type throws, as on Android.</summary>
    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        CheckIsSupportedType<T>();
        JsonNode? node;
        lock (Gate)
        {
            var store = Store(Load(), sharedName, create: false);
            if (store == null || !store.TryGetPropertyValue(key, out node))
                return defaultValue;
        }

        if (node == null)
            return defaultValue;
        try
        {
            // A JSON number deserializes into any numeric T it fits, so a value set as int reads
            // back as long, float or double without error; Android's typed SharedPreferences
            // getters throw ClassCastException for a value stored under another type.
            return node.Deserialize<T>()!;
        }
        catch (JsonException e)
        {
            throw new InvalidCastException($"Preference '{key}' is not a {typeof(T).Name}: {node.ToJsonString()}", e);
        }
    }

    private static void CheckIsSupportedType<T>()
    {
        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        if (!SupportedTypes.Contains(type))
            throw new NotSupportedException($"Preferences using '{typeof(T)}' type is not supported");
    }

    private static JsonObject? Store(JsonObject root, string? sharedName, bool create)
    {
        var name = sharedName ?? DefaultSharedName;
        if (root[name] is JsonObject store)
            return store;
        if (!create)
            return null;
        store = new JsonObject();
        root[name] = store;
        return store;
    }

    private static JsonObject Load()
    {
        var path = PhoneState.PreferencesPath;
        if (!File.Exists(path))
            return new JsonObject();
        var text = File.ReadAllText(path);
        return string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text) as JsonObject ?? new JsonObject();
    }

    private static void Save(JsonObject root)
    {
        var path = Path.GetFullPath(PhoneState.PreferencesPath);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
    }
}
