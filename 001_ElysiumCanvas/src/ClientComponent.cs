/*
 * Wraps one request to run a named component through the master service over RabbitMQ. Callers
 * fill parameters through the string indexer. File keys go into FileResource entries, the target
 * CAD and output folder into their own fields, and all other keys into the primary parameter list
 * of one ParameterSet. Execute or ExecuteAsync packs that set with session data into a
 * JobConfiguration and sends it. When the reply arrives, OnRetrieved writes the reported top
 * output file into the outputfile entry, which the copy methods then read. So parameters must be
 * set before execution, and copying is meaningful only after the reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Elysium.Notification;
using RabbitMQ.Client;
using RabbitMQ.Client.MessagePatterns;
using Newtonsoft.Json;

namespace Elysium.Canvas
{
	/// <remarks>JsonキューからPoPしたジョブについて担当コンポーネントを指定して実施を依頼するジョブを表現しています。
	///
	/// 典型的には、inputfileにCADファイル、outputfileのPhysicalPath（dir=以外のパラメータ）を
	/// 指定して、Executeメンソッドを呼び出すだけでCADの再現が行われます。
	/// 
	/// outputfileのDirectoryプロパティにフォルダを指定することによってformatプロパティを
	/// 推測して変換処理を実施し、フォルダにファイルを出力することもできます。
	/// </remarks>
	public class ClientComponent
	{
		/// <summary>
		/// このコンポーネントの識別名を格納します。
		/// </summary>
		private readonly ServiceIdentifier _serviceIdentifier;

		/// <summary>
		/// Canvasセッション情報を格納します。
		/// </summary>
		private readonly Session _session;

		/// <summary>
		/// このジョブの識別子を格納します。
		/// </summary>
		private readonly EventId _eventId;

		/// <summary>
		/// コンポーネントに送信するパラメータセットを格納します。
		/// </summary>
		private readonly ParameterSet _parameterSet;

		/// <summary>
		/// コンポーネントのインスタンスを生成します。
		/// </summary>
		/// <param name="session">コンポーネントを呼び出すセッション</param>
		/// <param name="identifier">コンポーネントの識別子</param>
		/// <param name="eventId">このジョブの識別子</param>
		public static ClientComponent Create(Session session, ServiceIdentifier identifier, EventId eventId)
		{
            // Logs the creation under the given event id, then builds the instance exactly as the
            // constructor does.
            session.LogInfo("Creating component " + identifier.ServiceId, eventId);
			return new ClientComponent(session, identifier, eventId);
		}


		/// <summary>
		/// ClientComponentインスタンスを生成します。
		/// </summary>
		/// <param name="session">コンポーネントを呼び出すセッション</param>
		/// <param name="identifier">コンポーネント識別名</param>
		/// <param name="eventId">このジョブの識別子</param>
		public ClientComponent(Session session, ServiceIdentifier identifier, EventId eventId)
		{
			this._session = session;
			this._serviceIdentifier = identifier;
            // A new EventId is built from the argument instead of storing the caller's instance.
            this._eventId = new EventId(eventId);
			this._parameterSet = new ParameterSet();
		}

		/// <summary>
		/// このコンポーネントの識別子を取得します。
		/// </summary>
		public EventId EventId
		{
			get { return _eventId; }
		}

		/// <summary>
		/// 指定したパラメータを取得したり、パラメータに値を設定したりします。
		/// inputfileをキーに指定した場合のデータ型はFileResourceです。inputfileキーへの代入方法については、
		/// FileResourceのコメントを参照してください。outputfileをキーに指定した場合のデータ型はFileResourceで、
		/// 戻り値のPhysicalPathに処理の成果物へのフルパスが代入されます。
		/// outputfileキーへの値の代入方法は、FileResourceのコメントを参照してください。
		/// </summary>
		/// <param name="key">パラメータキー</param>
		/// <returns>指定したキーに関連するパラメータの値</returns>
		public object this[string key]
		{
			get
			{
				// Reading outputfile returns the live FileResource, creating an empty one if none
				// exists, so after execution its PhysicalPath holds the path set by OnRetrieved.
				if (key == ParameterSet.KeyOutputfile)
				{
					return GetFileResource(key);
				}
				else if (key == ParameterSet.KeyProcess)
				{
					// Each read of the Process key appends a new SubProcess to the parameter set
					// and returns it, so two reads add two entries.
					var sub = new SubProcess();
					this._parameterSet.SubProcessList.Add(sub);
					return sub;
				}

				return null;
			}
			set
			{
                string valueString = value as String;
                if (valueString == null && value.GetType() == typeof(IronRuby.Builtins.MutableString)) 
                {
                    // NOTE: Rubyで指定されたパラメータでは、value.GetType().FullName == "IronRuby.Builtins.MutableString"となり、
                    // 上記のvalueString == nullの条件では、objectからvalueStringへの変換に失敗してしまう。

                    // 暫定処理として、value.GetType() == typeof(IronRuby.Builtins.MutableString)で判別した結果、
                    // valueStringに代入しているが、
                    // value.GetType().FullName == "IronRuby.Builtins.MutableString"でも判別できると思われる。
                    valueString = value.ToString();                    
                }

				// In first-service discovery mode, assigning the string input stops the script by
				// throwing an exception that carries this component's definition, fetched from the
				// master service; no parameter is stored.
				if (_session.FindingFirstServiceMode && valueString == "input")
				{
					using (IModel channel = _session.Connection.CreateModel())
					{
						var masterServiceRpcClient = MasterServiceRpcClient.Create(channel, _session.WorkerGroup);
						throw new Session.FoundFirstServiceInScriptException()
						{
							FirstComponentDefinitionInScript = masterServiceRpcClient.FindComponentDefinition(_serviceIdentifier)
						};
                    }
                }
                // The inputfile, sourcefile, targetfile and outputfile keys accept a path string
                // or a FileResource; values of any other type are ignored for these keys.
                if (key == ParameterSet.KeyInputfile)
				{
					SetFileResourceValue(key, value);
				}
				else if (key == ParameterSet.KeySourcefile)
				{
                    SetFileResourceValue(key, value);
                }
				else if (key == ParameterSet.KeyTargetfile)
				{
                    SetFileResourceValue(key, value);
                }
				else if (key == ParameterSet.KeyOutputFolder)
				{
					// Non-string values for output_folder are ignored.
					if (valueString != null) 
					{
						this._parameterSet.OutputFolder = valueString;
					}
				}
				else if (key == ParameterSet.KeyOutputfile)
		        {
                    SetFileResourceValue(key, value);
				}
				else if (key == ParameterSet.KeyToCad)
				{
					if (valueString != null)
					{
						// solidworksから指定された場合はswに読みかえる
						if (valueString == "solidworks") valueString = "sw";
						// inventor is shortened to inv in the same way.
						if (valueString == "inventor") valueString = "inv";

						this._parameterSet.ToCad = valueString;
					}
				}
				else
				{
					// Any other key is stored as text via ToString and replaces an earlier value
					// stored under the same key.
					this._parameterSet.AddPrimaryParameter(key, value.ToString());
				}
			}
		}

        /// <summary>
        /// A string path changes the PhysicalPath of the existing entry in place, so a FileResource
        /// object assigned earlier sees the new path; a FileResource value replaces the entry
        /// outright.
        /// </summary>
        private void SetFileResourceValue(string key, object value)
        {
            string filePath = value as string;
            if (filePath != null)
            {
                _parameterSet.UpdateFileResource(key, filePath);
            }
            var fileResource = value as FileResource;
            if (fileResource != null)
            {
                _parameterSet.UpdateFileResource(key, fileResource);
            }
        }

        private FileResource GetFileResource(string key)
        {
            return _parameterSet.GetFileResource(key);
        }

		public string ServiceId
		{
			get { return _serviceIdentifier.ServiceId; }
		}

		/// <summary>
		/// ジョブを実行します。処理が完了するまで戻りません。
		/// </summary>
		public void Execute()
		{
            this._session.LogInfo("Executing component " + this.ServiceId, this._eventId);
            var jobConfiguration = CreateJobConfiguration();
            using (IModel channel = _session.Connection.CreateModel())
			{
				var client = MasterServiceRpcClient.Create(channel, _session.WorkerGroup);
				client.OnRetrieved += OnRetrieved;
				// Waits for the reply; OnRetrieved runs before this returns, so the outputfile
				// path is already updated even when the job failed.
				var result = client.ExecuteJob(jobConfiguration);
				if (!result.Succeeded)
				{
                    // Only the first error's message becomes the exception text, null when the
                    // list is empty; the full result is passed along too.
                    string errorMessage = result.ErrorList.Any() ? result.ErrorList[0].Message : null;
                    throw new CanvasRpcException(result, errorMessage);
				}
            }
	    }

        /// <summary>
        /// Bundles the parameter set, the session's shared work directory and id, the event id
        /// number as client component index, and the optional directory suffix.
        /// </summary>
        private JobConfiguration CreateJobConfiguration()
        {
            return new JobConfiguration
            {
                ServiceIdentifier = this._serviceIdentifier,
                ParameterSet = this._parameterSet,
                WorkingDirectory = this._session.SharedWorkdir,
                ClientComponentIndex = this._eventId.Id,
                ComponentWorkingDirectorySuffix = this.ComponentWorkingDirectorySuffix,
                SessionId = this._session.Id
            };
        }

        /// <summary>
        /// Sends the job without waiting and returns the client; the caller owns the channel and
        /// must call RetrieveCanvasRpcResult on the returned client for the reply to be read and
        /// OnRetrieved to fire.
        /// </summary>
        public MasterServiceRpcClient ExecuteAsync(IModel channel)
		{
            this._session.LogInfo("Executing component " + this.ServiceId, this._eventId);
            var jobConfiguration = CreateJobConfiguration();
            var client = MasterServiceRpcClient.Create(channel, _session.WorkerGroup);
			client.OnRetrieved += OnRetrieved;
			client.CallAsync(Constants.RpcMethod.EnqueueJob, jobConfiguration);
			return client;
		}

        public ElybatchExecResult ElybatchExecResult { get; set; }

        /// <summary>
        /// Stores the reported batch result; when the reply carries none the property becomes null
        /// and the outputfile path stays as it was.
        /// </summary>
        private void OnRetrieved(object sender, MasterServiceRpcClient.RetrievedEventArgs args)
        {
            if (args != null)
            {
                this.ElybatchExecResult = args.RpcResult.ElybatchExecResult;
                if (this.ElybatchExecResult != null)
                {
                    _parameterSet.UpdateFileResource(ParameterSet.KeyOutputfile, this.ElybatchExecResult.OutputTopFilePath);
                }
            }
        }

        public void CopyTopOutputFileTo(string targetDirectory)
        {
            if (this._session.Notifier != null)
            {
                this._session.Notifier.NotifyInfo("Copying top output file to " + targetDirectory);
            }

            if (targetDirectory == null) { throw new Exception("target directory of CopyResultTo is not specified"); }
            // The directory is created if missing, and the copy is skipped when no output path has
            // been set yet.
            Directory.CreateDirectory(targetDirectory);
            var outputFileResource = _parameterSet.GetFileResource(ParameterSet.KeyOutputfile);
            if (outputFileResource != null)
            {
                outputFileResource.CopyTo(targetDirectory);
            }
        }

		public void CopyResultTo(string targetDirectory)
        {
            if (this._session.Notifier != null)
            {
                this._session.Notifier.NotifyInfo("Copying result filest to " + targetDirectory);
            }

            if (targetDirectory == null) { throw new Exception("target directory of CopyResultTo is not specified"); }
			// ターゲットディレクトリが存在しない場合はディレクトリを生成する。（存在する場合は何も行わない）
			Directory.CreateDirectory(targetDirectory);

			// Copies everything beside the output file: for an output at work/out/a.prt, all files
			// and subfolders of work/out go to the target. With no output path set,
			// GetDirectoryName returns null and nothing is copied.
			string sourceDirectory = Path.GetDirectoryName(_parameterSet.GetFileResource(ParameterSet.KeyOutputfile).PhysicalPath);
			if (sourceDirectory == null) return;

			// ファイルのコピー
			foreach (var file in Directory.GetFiles(sourceDirectory))
			{
				var fileName = Path.GetFileName(file);
                if (fileName != null)
                {
                    // Top-level files overwrite existing ones, as DirectoryCopy does for the files
                    // of the subfolders.
                    File.Copy(file, Path.Combine(targetDirectory, fileName), true);
                }
			}

			// ディレクトリのコピー
			foreach (var directory in Directory.GetDirectories(sourceDirectory))
			{
				// Each subfolder keeps its name under the target and is copied with all its
				// contents.
				var directoryName = Path.GetFileName(directory);
                if (directoryName != null)
                {
                    this.DirectoryCopy(directory, Path.Combine(targetDirectory, directoryName));
                }
			}
		}

		/// <summary>
		/// Recursively copies a folder tree, creating destination folders as needed; files are
		/// copied first, then each subfolder in turn.
		/// </summary>
		private void DirectoryCopy(string sourceDirName, string destDirName)
		{
			DirectoryInfo dir = new DirectoryInfo(sourceDirName);

			// If the destination directory doesn't exist, create it.
			if (!Directory.Exists(destDirName))
			{
				Directory.CreateDirectory(destDirName);
			}

			foreach (FileInfo file in dir.GetFiles())
			{
				string tempPath = Path.Combine(destDirName, file.Name);
				// An existing destination file is overwritten, as at the top level.
				file.CopyTo(tempPath, true);
			}

			foreach (DirectoryInfo subdir in dir.GetDirectories())
			{
				string tempPath = Path.Combine(destDirName, subdir.Name);
				DirectoryCopy(subdir.FullName, tempPath);
			}
		}

        /// <summary>
        /// Passed unchanged into the job configuration; null unless the caller sets it.
        /// </summary>
        public string ComponentWorkingDirectorySuffix { get; set; }
    }
}
