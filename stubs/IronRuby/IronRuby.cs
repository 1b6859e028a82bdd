// Stand-in for IronRuby, a whole language engine that no registry serves. It keeps only the members
// that 001's Runner, Session, ClientComponent and SubProcess use. The hosting (ScriptRuntime,
// ScriptEngine, ScriptScope) is the DynamicLanguageRuntime package's; the language behind the
// engine runs no Ruby: compiling a script throws NotSupportedException, so Runner's Ruby jobs end
// there and are followed through the code (README).
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using Microsoft.Scripting.Runtime;

namespace IronRuby
{
	public static class Ruby
	{
		public static ScriptEngine CreateEngine()
		{
			var setup = new ScriptRuntimeSetup();
			setup.LanguageSetups.Add(new LanguageSetup(typeof(Runtime.RubyContext).AssemblyQualifiedName, "IronRuby", new[] { "IronRuby", "Ruby", "rb" }, new[] { ".rb" }));
			return new ScriptRuntime(setup).GetEngine("Ruby");
		}
	}
}

namespace IronRuby.Runtime
{
	public sealed class RubyContext : LanguageContext
	{
		public RubyContext(ScriptDomainManager manager, IDictionary<string, object> options) : base(manager)
		{
		}

		public override ScriptCode CompileSourceCode(SourceUnit sourceUnit, CompilerOptions options, ErrorSink errorSink)
		{
			throw new NotSupportedException("The IronRuby stand-in runs no Ruby script.");
		}
	}

	/// <summary>The Ruby side of an exception: none here, as no Ruby code runs.</summary>
	public sealed class RubyExceptionData
	{
		public IEnumerable Backtrace { get; } = new object[0];

		public static RubyExceptionData GetInstance(Exception exception) => null;
	}
}

namespace IronRuby.Builtins
{
	/// <summary>A Ruby string.</summary>
	public sealed class MutableString
	{
		private readonly string value;

		public MutableString(string value)
		{
			this.value = value;
		}

		public override string ToString() => value;
	}

	/// <summary>A Ruby hash.</summary>
	public sealed class Hash : Dictionary<object, object>
	{
	}
}
