// Stand-in replacement for the unserved Westwind.Scripting package, written from its callers
// (DeviceCodeEvaluator, MqBrokerDeserializerEvaluator) over the served Microsoft.CodeAnalysis.CSharp.
// Only class compilation is here: CompileClass / CompileClassToType compile a complete source file
// (usings included) against References and load the assembly into AlternateAssemblyLoadContext.
using System.Runtime.Loader;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace Westwind.Scripting
{
    public class CSharpScriptExecution
    {
        /// <summary>Keeps the last compiled source in GeneratedClassCode.</summary>
        public bool SaveGeneratedCode { get; set; }

        /// <summary>Accepted for the callers; this stand-in never caches, every call compiles.</summary>
        public bool DisableAssemblyCaching { get; set; }

        /// <summary>Where the compiled assembly is loaded; the default context when null.</summary>
        public AssemblyLoadContext AlternateAssemblyLoadContext { get; set; }

        public List<MetadataReference> References { get; } = new List<MetadataReference>();

        // Kept for AddNamespaces; class compiles take their usings from the code itself.
        private readonly List<string> _namespaces = new List<string>();

        public string GeneratedClassCode { get; private set; }

        public bool Error { get; private set; }
        public string ErrorMessage { get; private set; }

        public void AddNamespaces(params string[] namespaces)
        {
            foreach (var ns in namespaces)
            {
                if (!string.IsNullOrWhiteSpace(ns) && !_namespaces.Contains(ns))
                {
                    _namespaces.Add(ns);
                }
            }
        }

        /// <summary>Compiles the code and returns an instance of its first public class, or null on error.</summary>
        public object CompileClass(string code)
        {
            var type = CompileClassToType(code);
            if (type == null)
            {
                return null;
            }

            try
            {
                return Activator.CreateInstance(type);
            }
            catch (Exception ex)
            {
                SetError(ex.GetBaseException().Message);
                return null;
            }
        }

        /// <summary>Compiles the code and returns its first public class, or null on error.</summary>
        public Type CompileClassToType(string code)
        {
            Error = false;
            ErrorMessage = null;
            if (SaveGeneratedCode)
            {
                GeneratedClassCode = code;
            }

            try
            {
                var tree = CSharpSyntaxTree.ParseText(code ?? string.Empty, new CSharpParseOptions(LanguageVersion.Latest));
                // Each compile gets its own assembly name, so earlier script assemblies still loaded
                // (and so among the callers' references) never clash with it.
                var compilation = CSharpCompilation.Create("WestwindScript_" + Guid.NewGuid().ToString("N"), new[] { tree },
                    References.Distinct(),
                    new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary,
                        optimizationLevel: OptimizationLevel.Release, allowUnsafe: true));

                using var ms = new MemoryStream();
                var result = compilation.Emit(ms);
                if (!result.Success)
                {
                    SetError(string.Join(Environment.NewLine,
                        result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error).Select(d => d.ToString())));
                    return null;
                }

                ms.Position = 0;
                var assembly = AlternateAssemblyLoadContext != null
                    ? AlternateAssemblyLoadContext.LoadFromStream(ms)
                    : AssemblyLoadContext.Default.LoadFromStream(ms);

                var type = assembly.GetExportedTypes().FirstOrDefault(t => t.IsClass && !t.IsNested && !t.IsAbstract);
                if (type == null)
                {
                    SetError("The code holds no public class.");
                }

                return type;
            }
            catch (Exception ex)
            {
                SetError(ex.GetBaseException().Message);
                return null;
            }
        }

        private void SetError(string message)
        {
            Error = true;
            ErrorMessage = message;
        }
    }
}
