/*
 * Resolves serialized type names only against assemblies already loaded in the current AppDomain:
 * first by exact assembly full name, then by simple name alone, so a stream written with another
 * version of the assembly can still bind.
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;

namespace PrineNex.Common.Utils
{
    public class SerializationBinder : System.Runtime.Serialization.SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            // Try to find the assembly by its full name

            foreach (Assembly assembly in assemblies)
            {
                if (assemblyName == assembly.FullName)
                {
                    return assembly.GetType(typeName);
                }
            }
            // Try to load an appropriate type by assembly name only
            foreach (Assembly assembly in assemblies)
            {
                AssemblyName asmname = assembly.GetName();
                if (assemblyName.StartsWith(asmname.Name + ","))
                {
                    // The first name match wins, even if that assembly lacks the type.
                    return assembly.GetType(typeName);
                }
            }
            return null;
        }
    }

 }
