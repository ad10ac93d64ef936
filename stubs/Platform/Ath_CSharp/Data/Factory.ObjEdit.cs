// Stands in for the platform's definition factory: a type's definition read from its attributes (*HZ_<type>*/GEN).
using System;
using System.Collections.Generic;
using System.Linq;
using Cpl_Net;
using PLATIUM.Model.Data.Objects;

namespace Ath_CSharp.Data
{
    public static partial class Factory
    {
        private static Dictionary<string, Type> _DefinitionTypes;

        /// <summary>The definition of the type as its attributes hold it now; null for a type without a definition class.</summary>
        public static DefinitionObject ReadDefinition(string objType)
        {
            DefinitionObject definition = CreateDefinition(objType);
            if (definition == null)
            {
                return null;
            }
            using (var attributes = new AttributeMgr(objType))
            {
                definition.Data = attributes.gen_from_cfg() ?? new DataItem();
            }
            return definition;
        }

        /// <summary>The definition's data with its type, written to the type's attributes.</summary>
        public static DataItem WriteDefinition(DefinitionObject definition)
        {
            DataItem gen = GetGendata(definition);
            if (definition?.Type != null)
            {
                new AttributeMgr(definition.Type).gen_to_cfg(gen);
            }
            return gen;
        }

        /// <summary>The definition's data with its type, without storing it.</summary>
        public static DataItem GetGendata(DefinitionObject definition)
        {
            DataItem gen = definition?.Data?.Clone() ?? new DataItem();
            if (definition?.Type != null)
            {
                gen.set("TYPE", definition.Type);
            }
            return gen;
        }

        /// <summary>The platform's types that load here (the views need WPF, which may be missing).</summary>
        private static Type[] LoadableTypes()
        {
            try
            {
                return typeof(DefinitionObject).Assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                return e.Types;
            }
        }

        /// <summary>Whether the type is a definition class that can be made (one that cannot load here is none).</summary>
        private static bool IsDefinition(Type type)
        {
            try
            {
                return typeof(DefinitionObject).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        private static DefinitionObject CreateDefinition(string objType)
        {
            if (_DefinitionTypes == null)
            {
                _DefinitionTypes = LoadableTypes()
                    .Where(t => t != null && t.Namespace == typeof(Factory).Namespace && t.Name.EndsWith("Definition") && IsDefinition(t))
                    .Select(t => (DefinitionObject)Activator.CreateInstance(t))
                    .Where(d => d.Type != null)
                    .GroupBy(d => d.Type)
                    .ToDictionary(g => g.Key, g => g.First().GetType());
            }
            Type type;
            return objType != null && _DefinitionTypes.TryGetValue(objType, out type) ? (DefinitionObject)Activator.CreateInstance(type) : null;
        }
    }
}
