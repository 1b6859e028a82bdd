/*
 * Runs a Canvas Ruby script in a new IronRuby engine. The script is wrapped in generated Ruby that
 * loads the executing assembly, extends the load path and adds extra requires and includes. The
 * wrapper also patches Elysium::Canvas::Session.open so that it hands back the C# session supplied
 * through the current_session scope variable. RunScript writes the task as JSON to a temporary
 * file, passes its path as ARGV, and deletes the file when the run ends.
 * FindFirstComponentDefinition runs the same script in traversing mode and reads the result from a
 * Session.FoundFirstServiceInScriptException that propagates out of the engine.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using IronRuby;
using Microsoft.Scripting.Hosting;
using Elysium;
using System.Collections.Generic;
using Elysium.Notification;

namespace Elysium.Canvas
{
    public class Runner
    {
        public Logger Logger { get; private set; }

        /// <summary>
        /// Canvas ランタイムの設定
        /// </summary>
        internal CanvasConfiguration Configuration { get; set; }

        /// <summary>
        /// Each list is emitted verbatim into the wrapper ahead of the user script. Each load path
        /// becomes a $LOAD_PATH line, each require entry a require line and each include entry an
        /// include line.
        /// </summary>
        public List<string> AdditionalLoadPathList { get; set; }
        public List<string> AdditionalRequireList { get; set; }
        public List<string> AdditionalIncludeList { get; set; }

        /// <summary>
        /// All three additional lists start empty, so by default the wrapper adds only the fixed
        /// IronRuby library paths.
        /// </summary>
        public Runner(CanvasConfiguration config, Logger logger)
        {
            Configuration = config;
            Logger = logger;
            AdditionalLoadPathList = new List<string>();
            AdditionalRequireList = new List<string>();
            AdditionalIncludeList = new List<string>();
        }

        /// <summary>
        ///  Canvas セッションのサービス検索ユーティリティ
        ///  実行するとスクリプトが最初に検索する「サービス」を返す
        ///  検索できなかった場合はnullを返す
        /// </summary>
        /// <returns></returns>
        public ComponentDefinition FindFirstComponentDefinition(Session session, string rawScript)
        {
            // The task has InputFile "input" and no OutputDir, and it is serialized for the script
            // exactly as in a normal run.
            var task = new ScenarioTask { InputFile = "input" };
            var eventId = new EventId();
            try
            {
                // Passing true makes the patched Session.open set finding_first_service_mode. If
                // the script returns normally, no component was reported, and any exception other
                // than the found-service one also yields null.
                RunScript(session, rawScript, task, eventId,true);
                // スクリプトでサービスが呼ばれなかった場合はnullを返す
                return null;
            }
            catch (Elysium.Canvas.Session.FoundFirstServiceInScriptException ex)
            {
                // スクリプトで最初に呼ばれたサービスを返す
                return ex.FirstComponentDefinitionInScript;
            }
            catch (Exception)
            {
                // rubyスクリプトエラーはnullを返す
                return null;
            }
        }

        public void RunScript(Session session, string rawScript, ScenarioTask task ,EventId eventId, bool traversingMode=false)
        {
            // Strips the canvas and plugin/report requires, because the wrapper instead requires
            // the assembly and defines CANVAS with a no-op Plugin::Report.
            string script = RemoveRequireLines(rawScript);

            // The using block deletes the temporary JSON file even when the engine throws and the
            // exception is rethrown below.
            using(var tempFile = new AutoRemoveTemporaryFile())
            {
                string taskJsonPath = tempFile.Path;
                // This path ends up as ARGV[0], which Session.ParseConfig can read back into
                // inputfile and outputdir values.
                File.WriteAllText(taskJsonPath, task.ToJson());

                string ironRubyPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "IronRuby");
                if (!Directory.Exists(ironRubyPath))
                {
                    // The fallback is three directories above the assembly folder, then
                    // Canvas\IronRuby. Its existence is not checked.
                    ironRubyPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"..\..\..\Canvas\IronRuby"));
                }

                StringBuilder additionalLoadPath = new StringBuilder();
                AdditionalLoadPathList.ForEach(delegate(string path)
                {
                    additionalLoadPath.AppendLine("$LOAD_PATH << '" + path + "'");
                });

                StringBuilder additionalRequire = new StringBuilder();
                AdditionalRequireList.ForEach(delegate(string path)
                {
                    additionalRequire.AppendLine("require '" + path + "'");
                });

                StringBuilder additionalInclude = new StringBuilder();
                AdditionalIncludeList.ForEach(delegate(string path)
                {
                    // A null include entry produces a bare "include " line.
                    additionalInclude.AppendLine("include " + (path ?? ""));
                });


                // Uses the first eight characters of a new GUID, for example "3f2a9c1e" from
                // "3f2a9c1e-…". The session global then gets a name that differs on every call.
                string variableName = System.Guid.NewGuid().ToString().Substring(0, 8);
                // Order of the generated script: require the assembly {0}, extra load paths {5},
                // the IronRuby lib paths, requires {6} and includes {7}, then the session wrapper
                // {3}, then the ARGV reset, and the user script {1} last. Literal braces here must
                // be doubled for string.Format. The wrapper text is formatted separately with {0}
                // as the traversal flag and {1} as the variable suffix. ARGV is removed first so
                // it can be reassigned as a constant.
                string wrapperScript = string.Format(@"require '{0}'

{5}$LOAD_PATH << '{4}\ironruby'
$LOAD_PATH << '{4}\ruby\1.9.1'

{6}{7}
{3}

Object.class_eval {{ remove_const(:ARGV) }}
ARGV = ['{2}']
{1}", Assembly.GetExecutingAssembly().FullName, script, taskJsonPath, string.Format(canvasSessionWrapper, (traversingMode ? "true" : "false"), variableName), ironRubyPath, additionalLoadPath, additionalRequire, additionalInclude);

                // Elysium.Canvas.Sessionを設定する
                var engine = Ruby.CreateEngine();
                var scope = engine.CreateScope();
                // The wrapper copies this variable into $CURRENT_SESSION_xxxxxxxx. The patched
                // open then hands it to the block and sets the global to nil.
                scope.SetVariable("current_session", session);

                try
                {
                    engine.Execute(wrapperScript, scope);
                }
                catch (Canvas.Session.FoundFirstServiceInScriptException)
                {
                    // 内部リザルトで用いる「例外」なので
                    // このコンテキストではなにもしないで上位にリダイレクトする
                    throw;
                }
                catch (Exception ex)
                {
                    // Only Ruby-side failures carry RubyExceptionData. For those, the message and
                    // each backtrace frame go to both the session notifier and the logger under
                    // this eventId.
                    IronRuby.Runtime.RubyExceptionData rubyExceptionData = IronRuby.Runtime.RubyExceptionData.GetInstance(ex);
                    if (rubyExceptionData != null)
                    {
                        session.LogInfo(ex.Message);
                        Logger.LogError(ex.Message, eventId);
                        foreach (var backtrace in rubyExceptionData.Backtrace)
                        {
                            session.LogInfo(backtrace.ToString());
                            Logger.LogError(backtrace.ToString(), eventId);
                        }
                    }

                    // エラーリストがスクリプトで取得できるよう、例外のエラーリストをセッションログにたし込む
                    // Other exceptions are not logged here, only rethrown.
                    if (ex is CanvasRpcException rpcException)
                    {
                        rpcException.CanvasRpcResult.ErrorList.ForEach(delegate(CanvasRpcResult.Error error)
                        {
                            session.LogInfo(error.Message);
                            Logger.LogError(error.Message, eventId);
                        });
                    }

                    // Rethrowing with a bare throw keeps the original exception and stack for the
                    // caller. For FindFirstComponentDefinition, this means the result becomes
                    // null.
                    throw;
                }
            }
        }

        /// <summary>
        /// サービスが自ら再接続を試みる際にスクリプトを置き換えて接続するための文字列
        /// </summary>
        private readonly string canvasSessionWrapper = @"
$CURRENT_SESSION_{1} = current_session

class Elysium::Canvas::Session
  class << self
    alias_method :original_open, :open
  end

  def self.open(&block)
    session = $CURRENT_SESSION_{1}
    $CURRENT_SESSION_{1} = nil
    session.finding_first_service_mode = {0}
    block.call(session)
    return session
  end

  def open_enfeditor_server_session(input_file, &block)
    server_session = nil
    rpc_client = nil
    begin
      enfeditor = create_component('enfeditor')
      enfeditor['inputfile'] = input_file
      enfeditor['relative_scriptfile'] = 'ee_server.rb'
      channel = connection.create_model
      rpc_client = enfeditor.execute_async(channel)
      url = Elysium::Canvas::Job.wait_for_drb_uri(connection, worker_group)
      require 'drb'
      server_session = DRbObject.new_with_uri(url)
      enf_loaded = false
      counter = 0
      while !enf_loaded
        enf_loaded = server_session.enf_loaded?
        counter += 1
        sleep 0.1
        if counter > 100
          raise 'Failed to load ENF'
        end
      end
      block.call(server_session)
    rescue Exception => ex
      begin
        log_info(ex.message.to_s)
        log_info(ex.backtrace.to_s)
      rescue
      end
      raise ex
    ensure
      server_session.terminate unless server_session.nil?
      rpc_client.retrieve unless rpc_client.nil?
    end    
  end
end

module CANVAS
  include Elysium::Canvas

  module Plugin
    class Report
      def initialize(session); end
      def publish(directory); end
    end
  end
end";

        /// <summary>
        /// Removes only lines that begin exactly with one of the four forms, so an indented require
        /// is kept. Every kept line is re-terminated with Environment.NewLine, and empty input
        /// yields an empty string.
        /// </summary>
        private string RemoveRequireLines(string rawScript)
        {
            var sb = new StringBuilder();

            var source = new StringReader(rawScript);
            while (true)
            {
                var line = source.ReadLine();
                if (line == null) break;

                if (line.StartsWith("require 'canvas'")) continue;
                if (line.StartsWith("require \"canvas\"")) continue;
                if (line.StartsWith("require 'plugin/report'")) continue;
                if (line.StartsWith("require \"plugin/report\"")) continue;

                sb.AppendLine(line);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Canvasのセッションを開始する
        /// </summary>
        /// <returns></returns>
        public Session OpenSession(EventId eventId)
        {
            // The event id is advanced before the session is built with it. The boolean from
            // ConnectToQueueHost is not checked here.
            eventId.Increment();
            var session = new Session(eventId, Configuration);
            session.ConnectToQueueHost();
            return session;
        }

        /// <summary>
        /// GetTempFileName creates an empty file on disk. Dispose deletes it and swallows any
        /// failure, so disposal does not throw.
        /// </summary>
        private class AutoRemoveTemporaryFile : IDisposable
        {
            public string Path { get; private set; }

            public AutoRemoveTemporaryFile()
            {
                Path = System.IO.Path.GetTempFileName();
            }

            public void Dispose()
            {
                try
                {
                    File.Delete(Path);
                }
                catch { }
            }
        }
    }
}
