/*
 * Compiles C# source into a library held in memory, and turns a Type into the name it takes in C#
 * source. GetTypeCodeSnipet recurses through generic arguments, using GetFullName to cut each
 * argument's assembly-qualified name out of the bracket list in Type.FullName.
 */
using System;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using System.Text;
using System.Collections.Generic;


namespace Zenvizo.Data
{
    /// <summary>
    /// Provides compilation services used in different context (compile_on_fly, reflection from assembly or ...)
    /// </summary>
    internal static class Compilation
    {
        /// <summary>
        /// Compiles the assembly.
        /// </summary>
        /// <param name="assemblyContent">Content of the assembly.</param>
        /// <param name="result">The result.</param>
        /// <param name="referencedAssemblies">Referenced assemblies. At least mscorlib, and System must be specified</param>
        public static void CompileAssembly(string assemblyContent, string[] referencedAssemblies, out CompilerResults result)
        {
            CSharpCodeProvider provider = new CSharpCodeProvider();
            CompilerParameters parameters = new CompilerParameters();
            // The library is built only in memory; the CompilerResults carry the loaded assembly
            // and the error list.
            parameters.GenerateExecutable = false;
            parameters.GenerateInMemory = true;
            // No warnings: the callers count every entry of the results as a compilation error.
            parameters.WarningLevel = 0;

            // Each reference is added once, so a name listed twice is skipped.
            foreach (string assembly in referencedAssemblies)
            {
                if (!parameters.ReferencedAssemblies.Contains(assembly))
                {
                    parameters.ReferencedAssemblies.Add(assembly);
                }
            }

            result = provider.CompileAssemblyFromSource(parameters, assemblyContent);
            provider.Dispose();
        }

        /// <summary>
        /// Returns the text inside the index-th top-level bracket group, with its brackets
        /// stripped, or an empty string when there are fewer groups. bracketLevel tracks nesting,
        /// so the inner brackets of a generic argument don't start a new group.
        /// </summary>
        private static string GetFullName(string fullNames, int index)
        {
            int firstIndex = 0;
            int lastIndex = 0;
            int i = 0;
            int counter = -1;
            int bracketLevel = 0;
            bool find = false;
            while (i < fullNames.Length)
            {
                if (fullNames[i] == '[')
                {
                    bracketLevel++;
                    if (!find)
                    {
                        counter++;
                        firstIndex = i;
                    }
                    find = true;
                }
                else if (fullNames[i] == ']')
                {
                    bracketLevel--;

                    if (bracketLevel == 0)
                    {
                        find = false;
                        lastIndex = i;
                    }
                }

                // Checked after each character: once group number index has closed, it is cut out.
                // For "[A, x],[B, y]" and index 1, the result is "B, y".
                if ((counter == index) && (find == false))
                {
                    return fullNames.Substring(firstIndex + 1, lastIndex - firstIndex - 1);
                }

                i++;
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the type code snipet.
        /// </summary>
        /// <param name="type">The type.</param>
        public static string GetTypeCodeSnipet(Type type)
        {
            // A nested type's '+' becomes '.', as C# writes it.
            if (!type.IsGenericType)
            {
                return type.FullName.Replace("+",".");
            }
            else
            {
                string[] split = type.FullName.Split('`');

                // For List<int>, FullName is "System.Collections.Generic.List`1[[System.Int32,
                // mscorlib, ...]]": split[0] is the type name, and the digits before the first '['
                // give 1 argument.
                int numberOfGenericArguments = int.Parse(split[1].Substring(0, split[1].IndexOf('[')));

                // Dropping the outer brackets leaves "[System.Int32, mscorlib, ...]", one bracket
                // group per argument.
                string arguments = type.FullName.Substring(type.FullName.IndexOf('[') + 1);
                arguments = arguments.Remove(arguments.Length - 1, 1);

                StringBuilder snipet = new StringBuilder();
                // A nested generic type's '+' becomes '.', as in the non-generic branch.
                snipet.AppendFormat("{0}<", split[0].Replace("+", "."));

                if (numberOfGenericArguments > 0)
                {
                    for (int i = 0; i < numberOfGenericArguments; i++)
                    {
                        string fullName = GetFullName(arguments, i);

                        // Each argument is resolved and rendered recursively, so an argument that
                        // is itself generic gets its own angle brackets.
                        Type fullNameType = Type.GetType(fullName);

                        snipet.AppendFormat("{0},", GetTypeCodeSnipet(fullNameType));
                    }

                    // Drops the comma after the last argument.
                    snipet.Remove(snipet.Length - 1, 1);
                }

                snipet.Append(">");

                return snipet.ToString();
            }
        }
    }
}
