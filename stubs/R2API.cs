// Small working replacement for R2API: the string table, the content lists that the game (here the
// example and the tests) reads, the reflection helper and the network compatibility attribute.
using System;
using System.Collections.Generic;
using System.Reflection;
using EntityStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace R2API
{
    public static class LanguageAPI
    {
        /// <summary>Writes the game's string table; a later add of a token replaces it.</summary>
        public static void Add(string key, string value) => Language.strings[key] = value;
    }

    public static class ContentAddition
    {
        public static readonly List<Type> entityStates = new List<Type>();
        public static readonly List<SkillDef> skillDefs = new List<SkillDef>();
        public static readonly List<SkillFamily> skillFamilies = new List<SkillFamily>();
        public static readonly List<GameObject> bodyPrefabs = new List<GameObject>();
        public static readonly List<SurvivorDef> survivorDefs = new List<SurvivorDef>();

        public static void AddEntityState<T>(out bool wasAdded) where T : EntityState
        {
            wasAdded = !entityStates.Contains(typeof(T));
            if (wasAdded) entityStates.Add(typeof(T));
        }

        public static void AddSkillDef(SkillDef skillDef) => skillDefs.Add(skillDef);

        public static void AddSkillFamily(SkillFamily skillFamily) => skillFamilies.Add(skillFamily);

        public static void AddBody(GameObject bodyPrefab) => bodyPrefabs.Add(bodyPrefab);

        public static void AddSurvivorDef(SurvivorDef survivorDef) => survivorDefs.Add(survivorDef);
    }
}

namespace R2API.Utils
{
    public static class Reflection
    {
        /// <summary>Sets an instance field of any access by its name.</summary>
        public static void SetFieldValue<TValue>(this object instance, string fieldName, TValue value)
        {
            instance.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(instance, value);
        }
    }

    public enum CompatibilityLevel { EveryoneMustHaveMod }

    public enum VersionStrictness { DifferentModVersionsAreOk }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
    public class NetworkCompatibility : Attribute
    {
        public NetworkCompatibility(CompatibilityLevel compatibility, VersionStrictness versionStrictness) { }
    }
}

namespace R2API.Networking.Interfaces
{
    internal class Marker { }
}

namespace R2API.ContentManagement
{
    internal class Marker { }
}
