// Stands in for the platform's definition factory: definitions read from and written to their type's attributes.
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
                definition.ReadFrom(attributes.gen_from_cfg() ?? new DataItem());
            }
            return definition;
        }

        /// <summary>Writes the definition into its type's attributes and returns them.</summary>
        public static DataItem WriteDefinition(DefinitionObject definition)
        {
            DataItem gen = GetGendata(definition);
            using (var attributes = new AttributeMgr(definition.ObjType))
            {
                attributes.gen_to_cfg(gen);
            }
            return gen;
        }

        /// <summary>The type's attributes with the definition's values put in, without storing them.</summary>
        public static DataItem GetGendata(DefinitionObject definition)
        {
            DataItem gen;
            using (var attributes = new AttributeMgr(definition.ObjType))
            {
                gen = attributes.gen_from_cfg() ?? new DataItem();
            }
            definition.WriteTo(gen);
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
                    .Where(d => d.ObjType != null)
                    .GroupBy(d => d.ObjType)
                    .ToDictionary(g => g.Key, g => g.First().GetType());
            }
            Type type;
            return objType != null && _DefinitionTypes.TryGetValue(objType, out type) ? (DefinitionObject)Activator.CreateInstance(type) : null;
        }
    }
}
