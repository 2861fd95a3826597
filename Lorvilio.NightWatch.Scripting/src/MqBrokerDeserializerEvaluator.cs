/*
 * Compiles C# deserializer source text at runtime with Westwind.Scripting's CSharpScriptExecution,
 * loading the results into collectible AssemblyLoadContexts. GetInstance compiles the class named
 * in a collector config and returns its instance, after replacing the shared runtime context kept
 * in a field. Compile only checks that source compiles; it uses a throwaway context that it
 * unloads afterwards, and it returns the error text or null. Both paths build the script through
 * PrepareExecutionContext, which adds metadata references to the loaded assemblies, and through
 * PrependUsings, which puts using directives ahead of the source. Dispose unloads the shared
 * context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Runtime.Loader;
using Microsoft.CodeAnalysis;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Commons.Logging;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.MqBrokerMessages;
using Westwind.Scripting;

namespace Lorvilio.NightWatch.Scripting
{
    public class MqBrokerDeserializerEvaluator : IDisposable
    {
        /// <summary>
        /// Namespaces that AddReferences passes to every script through AddNamespaces; the static
        /// constructor fills the list once.
        /// </summary>
        public static string[] DefaultNamespaces;
        private readonly INightWatchLogger _log;

        /// <summary>
        /// Collectible context that holds the assembly compiled by the latest GetInstance call;
        /// each call replaces it, and Dispose unloads it.
        /// </summary>
        private AssemblyLoadContext _runtimeLoadContext;

        static MqBrokerDeserializerEvaluator()
        {
            DefaultNamespaces = new[]
            {
                "System",
                "System.Text",
                "System.Reflection",
                "System.IO",
                "System.Net",
                "System.Net.Http",
                "System.Collections",
                "System.Collections.Generic",
                "System.Collections.Concurrent",
                "System.Text.RegularExpressions",
                "System.Threading.Tasks",
                "System.Linq"
            };
        }

        public MqBrokerDeserializerEvaluator(INightWatchLogger logger = null)
        {
            // Without a logger, the NullNightWatchLogger instance scoped to this class is used.
            _log = logger ?? NullNightWatchLogger.Instance.ForContext<MqBrokerDeserializerEvaluator>();
        }

        /// <summary>
        /// Returns each distinct, non-blank namespace declared by any type in t's assembly;
        /// DefaultUsings turns these into using directives.
        /// </summary>
        private List<string> GetNamespaces(Type t)
        {
            return t.Assembly.GetTypes().Select(e => e.Namespace).Where(n => !string.IsNullOrWhiteSpace(n)).Distinct()
                .ToList();
        }

        /// <summary>
        /// Returns null unless the config selects the Class deserializer type and carries non-blank
        /// source code.
        /// </summary>
        public MqMessageDeserializerBase GetInstance(MqDataCollectorConfigBase config)
        {
            if (config.MessageDeserializerType != MqMessageDeserializerTypes.Class)
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(config.DeserializerClassSourceCode))
            {
                return null;
            }

            // Asks the context from any earlier call to unload and creates a fresh one before
            // compiling.
            EnsureLoadContext();

            var script = PrepareExecutionContext(_runtimeLoadContext);

            var code = PrependUsings(config.DeserializerClassSourceCode);

            dynamic obj = (MqMessageDeserializerBase)script.CompileClass(code);

            // A compile failure is only logged here; the value from CompileClass is still
            // returned.
            if (script.Error)
            {
                _log.Error("[Get instance] Can not compile deserializer. Error=" + script.ErrorMessage);
            }

            return obj;
        }


        /// <summary>
        /// Returns null for blank input or successful compilation, otherwise the compiler's error
        /// message; nothing compiled here is kept.
        /// </summary>
        public string Compile(string code)
        {
            if (string.IsNullOrWhiteSpace(code))
            {
                return null;
            }

            // Each call gets a unique name built from a GUID with its dashes removed; true makes
            // the context collectible so the finally block can unload it.
            var loadContext = new AssemblyLoadContext($"NwLoadContext_Tmp_{Guid.NewGuid().ToString().Replace("-", "")}", true);

            try
            {
                var script = PrepareExecutionContext(loadContext);

                var fullCode = PrependUsings(code);

                script.CompileClassToType(fullCode);

                if (script.Error)
                {
                    _log.Error("[Compile] Can not compile deserializer. Error=" + script.ErrorMessage);
                    return script.ErrorMessage;
                }

                return null;
            }
            finally
            {
                // Runs whether compilation succeeded, failed or threw, so no temporary context
                // outlives the call.
                loadContext.Unload();
            }
        }

        private CSharpScriptExecution PrepareExecutionContext(AssemblyLoadContext loadContext)
        {
            var script = new CSharpScriptExecution { SaveGeneratedCode = true, DisableAssemblyCaching = true };
            // Compiled assemblies load into the given context instead of the default one, so
            // unloading that context can release them.
            script.AlternateAssemblyLoadContext = loadContext; // let alternate load context in current app!
            AddReferences(script);

            return script;
        }

        /// <summary>
        /// Assemblies are de-duplicated by full name. The typeof calls in TypeExtensions load
        /// assemblies that nothing has touched yet, so scripts can still reference them.
        /// Collectible assemblies (earlier scripts) are skipped: their metadata is freed when their
        /// context unloads, which would crash a compile still reading it.
        /// </summary>
        private void AddReferences(CSharpScriptExecution script)
        {
            var loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies()
                .Where(x => !x.IsCollectible).DistinctBy(x => x.FullName);
            foreach (var asm in loadedAssemblies)
            {
                AddAssembly(script, asm);
            }

            var types = TypeExtensions();
            foreach (var t in types)
            {
                AddAssembly(script, t.Assembly);
            }

            script.AddNamespaces(DefaultNamespaces);
        }

        /// <summary>
        /// Builds a Roslyn reference from the assembly's in-memory metadata, so no file path is
        /// needed. Returns false for null, when the runtime cannot supply raw metadata, or on any
        /// exception, which is logged.
        /// </summary>
        private unsafe bool AddAssembly(CSharpScriptExecution script, Assembly assembly)
        {
            if (assembly == null)
            {
                return false;
            }

            try
            {
                unsafe
                {
                    if (!assembly.TryGetRawMetadata(out byte* blob, out var length))
                    {
                        _log.Debug("[Add assembly] Can not get raw metadata for assembly '" + assembly.FullName + "'");
                        return false;
                    }

                    // ModuleMetadata reads the blob through the raw pointer, and AssemblyMetadata
                    // wraps it into the reference type the compilation accepts.
                    var reference = AssemblyMetadata.Create(ModuleMetadata.CreateFromMetadata((IntPtr)blob, length))
                        .GetReference();

                    script.References.Add(reference);
                }
            }
            catch (Exception e)
            {
                _log.Error(e, "Can not add assembly");
                return false;
            }

            return true;
        }



        /// <summary>
        /// Starts with four base namespaces, then adds every namespace from the assemblies of
        /// INightWatchLogger, MqCustomMessageDeserializerBase, Device and JsonConvert.
        /// </summary>
        private List<string> DefaultUsings()
        {
            var usings = new List<string>
            {
                "System",
                "System.Linq",
                "System.Collections.Generic",
                "System.Dynamic"
            };

            usings.SafeAddRange(GetNamespaces(typeof(INightWatchLogger)));
            usings.SafeAddRange(GetNamespaces(typeof(MqCustomMessageDeserializerBase)));
            usings.SafeAddRange(GetNamespaces(typeof(Device)));
            usings.SafeAddRange(GetNamespaces(typeof(Newtonsoft.Json.JsonConvert)));

            return usings;
        }

        /// <summary>
        /// Blank code comes back unchanged. Each entry loses ';' at its ends and any "using " text,
        /// so "using System.Text;" and "System.Text" both become "using System.Text;".
        /// </summary>
        private string PrependUsings(string code)
        {
            if (string.IsNullOrWhiteSpace(code))
            {
                return code;
            }

            var usings = new System.Text.StringBuilder();
            foreach (var des in DefaultUsings())
            {
                if (!string.IsNullOrWhiteSpace(des))
                {
                    usings.AppendLine($"using {des.Trim(';').Replace("using ", "")};");
                }
            }

            // The directives come first, then a blank line, then the caller's source unchanged.
            var fullCode = usings.ToString() + "\r\n" + code;
            return fullCode;
        }





        private void EnsureLoadContext()
        {
            if (_runtimeLoadContext != null)
            {
                _runtimeLoadContext.Unload();
            }

            // Every call reuses this context name; AssemblyLoadContext names need not be unique.
            _runtimeLoadContext = new AssemblyLoadContext("LorvilioNightWatchScriptingContext", true);
        }


        /// <summary>
        /// Yielded lazily; each type names one assembly that AddReferences references: the dynamic
        /// binder, ExpandoObject, models, logging, broker messages, Json.NET and the two MathNet
        /// libraries.
        /// </summary>
        internal static IEnumerable<Type> TypeExtensions()
        {
            yield return typeof(Microsoft.CSharp.RuntimeBinder.RuntimeBinderException);  // ensure loading microsoft runtime assembly used by scripts internally

            yield return typeof(System.Dynamic.ExpandoObject);  // ensure loading microsoft dynamic assembly used by scripts internally

            yield return typeof(Device);  // LorvilioMqModel


            yield return typeof(INightWatchLogger); // NightWatch

            yield return typeof(MqMessageDeserializerBase); // MqBroker

            yield return typeof(Newtonsoft.Json.JsonConvert); //  nust json

            yield return typeof(MathNet.Numerics.Constants);    // math net numerics

            yield return typeof(MathNet.Spatial.Euclidean.CoordinateSystem); // math net spatial
        }

        /// <summary>
        /// A second call finds the field null and does nothing.
        /// </summary>
        public void Dispose()
        {
            _runtimeLoadContext?.Unload();
            _runtimeLoadContext = null;
        }
    }
}
