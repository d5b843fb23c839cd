/*
 * Base class for state objects saved as JSON with Newtonsoft, whose public properties are read and
 * written by name through reflection. The typed Get and Set helpers cast through GetValue and
 * SetValue. When reading, a key with a dot such as "audio.volume" is resolved on the child state
 * held in the "audio" property. The isDirty flag and its actions are left out of the JSON.
 * FromJson turns a missing string into a default instance and a parse failure into a logged null.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

namespace Galnefen
{
    public class SerializableState
    {
        [JsonIgnore]
        public Action onClean;

        [JsonIgnore]
        public Action onDirty;

        [JsonIgnore]
        bool _isDirty;

        [JsonIgnore]
        public bool isDirty
        {
            get
            {
                return _isDirty;
            }
            set
            {
                // Raises onDirty or onClean on every assignment, even when the value does not
                // change.
                _isDirty = value;

                if (isDirty)
                    onDirty?.Invoke();
                else
                    onClean?.Invoke();
            }
        }

        public void SetValue(string key, object setValue)
        {
            var type = GetType();
            try
            {
                // Looks up a public property by its exact name; a missing property or a wrong
                // value type ends in the catch below and is only logged.
                type.GetProperty(key).SetValue(this, setValue);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        public object GetValue(string key)
        {
            // Example: "audio.volume" reads property "audio" as a SerializableState and asks it
            // for "volume"; "a.b.c" recurses with the key "b.c".
            if(DoesKeyReferenceChildState(key, out var childState, out var childKey))
            {
                return childState.GetValue(childKey);
            }

            var type = GetType();

            var property = type.GetProperty(key);

            if (property == null)
                Debug.LogError("Cannot find key '" + key + "' in " + type.Name);

            return property?.GetValue(this);
        }

        public void SetInt(string key, int setValue)
        {
            SetValue(key, setValue);
        }

        public int GetInt(string key)
        {
            // Unboxing requires the property to be exactly int; a float property throws
            // InvalidCastException here.
            return (int)GetValue(key);
        }

        public void SetBool(string key, bool setValue)
        {
            SetValue(key, setValue);
        }

        public bool GetBool(string key)
        {
            return (bool)GetValue(key);
        }

        public void SetString(string key, string setValue)
        {
            SetValue(key, setValue);
        }

        public string GetString(string key)
        {
            return (string)GetValue(key);
        }

        public void SetFloat(string key, float setValue)
        {
            SetValue(key, setValue);
        }

        public float GetFloat(string key)
        {
            return (float)GetValue(key);
        }

        public void SetState(string key, SerializableState setValue)
        {
            SetValue(key, setValue);
        }

        public SerializableState GetState(string key)
        {
            return (SerializableState)GetValue(key);
        }

        public string ToJson(Formatting formatting = Formatting.Indented)
        {
            return JsonConvert.SerializeObject(this, formatting);
        }

        public static SerializableState FromJson(string jsonString, Type stateType)
        {
            // Finds the overload that takes a single string, closes it over stateType at runtime
            // and invokes it, for callers that only hold the type as a value.
            return typeof(SerializableState).GetMethod(nameof(FromJson), new Type[] { typeof(string) })
                .MakeGenericMethod(stateType)
                    .Invoke(null, new object[] { jsonString }) as SerializableState;
        }

        public static T FromJson<T>(string fromJson) where T : SerializableState, new()
        {
            if(string.IsNullOrEmpty(fromJson))
                return new T();

            try
            {
                return JsonConvert.DeserializeObject<T>(fromJson);
            }
            catch(Exception e)
            {
                Debug.LogError($"Tried to deserialize SerializableState, but failed.\n{e}");
                // A parse failure returns null, so callers have to handle that case.
                return null;
            }
        }

        bool DoesKeyReferenceChildState(string key, out SerializableState subDict, out string subKey)
        {
            // Splits at the first dot only; any later dots stay in subKey.
            int i = key.IndexOf('.');

            if (i == -1)
            {
                subDict = null;
                subKey = null;
                return false;
            }

            string dictName = "";
            subKey = "";

            try
            {
                dictName = key.Substring(0, i);
                subKey = key.Substring(i + 1);
            }
            catch
            {
                Debug.LogError("SaveDictionary: Cannot parse dictionary string '" + key + "'");
            }

            subDict = GetState(dictName);

            return true;
        }
    }
}
