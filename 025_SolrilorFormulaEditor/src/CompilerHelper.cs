using System.CodeDom.Compiler;
using System.Linq;
using Microsoft.CSharp;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Compiles C# source (a translated formula) into an assembly file.
    /// </summary>
    public static class CompilerHelper
    {
        /// <summary>
        /// Compiles the source to <paramref name="outputPath"/>; the compiler's errors come back one
        /// a line. True when it compiled without errors.
        /// </summary>
        public static bool Compile(string outputPath, bool generateExecutable, bool includeDebugInformation, string sourceCode,
            string[] referencedAssemblies, out string errors)
        {
            var parameters = new CompilerParameters(referencedAssemblies, outputPath, includeDebugInformation)
            {
                GenerateExecutable = generateExecutable,
                GenerateInMemory = false,
            };
            using (var provider = new CSharpCodeProvider())
            {
                CompilerResults results = provider.CompileAssemblyFromSource(parameters, sourceCode);
                errors = string.Join("\n", results.Errors.Cast<CompilerError>().Select(e => e.ToString()));
                return !results.Errors.HasErrors;
            }
        }
    }
}
