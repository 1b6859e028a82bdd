/*
 * Exposes worker-level settings from the Property/WorkerConfiguration element as raw strings, one
 * attribute per property. Every value is read from the node on each access and is null when its
 * attribute is missing. Nothing is parsed, validated or decoded here. The class serves as the
 * source object for several settings interfaces, including the bind address and TLS paths of
 * ICommunicationBaseSource.
 */
using System.Xml;

namespace Elysium.WorkerNode.ServiceConfig
{
	public class WorkerConfiguration : IWorkerConfiguration, IDriveMountSettingSource, ICommunicationBaseSource
	{
		public WorkerConfiguration(XmlNode xmlNode)
		{
			this.xmlNode = xmlNode;
		}

		public string LicenseFile => xmlNode.Attributes["license_file"]?.Value?.ToString();
		public string BindAddress => xmlNode.Attributes["bind_address"]?.Value?.ToString();
		public string TlsCertificatePath => xmlNode.Attributes["tls_certificate_path"]?.Value?.ToString();
		public string TlsPrivateKeyPath => xmlNode.Attributes["tls_private_key_path"]?.Value?.ToString();
		public string LocalWorkFolderPath => xmlNode.Attributes["local_work_folder_path"]?.Value?.ToString();
		/// <summary>
		/// Returned as text; callers must parse the lifetime themselves.
		/// </summary>
		public string WorkFolderMinLifeTime => xmlNode.Attributes["work_folder_min_life_time"]?.Value?.ToString();
		public string MappedDriveLetter => xmlNode.Attributes["mapped_drive"]?.Value?.ToString();
		public string MappedDriveUncPath => xmlNode.Attributes["mapped_drive_unc"]?.Value?.ToString();
		public string MappedUserName => xmlNode.Attributes["mapped_username"]?.Value?.ToString();
		/// <summary>
		/// The password and its key and iv attributes are passed through exactly as stored.
		/// </summary>
		public string MappedUserPassword => xmlNode.Attributes["mapped_user_password"]?.Value?.ToString();
		public string MappedUserPasswordKey => xmlNode.Attributes["mapped_user_password_key"]?.Value?.ToString();
		public string MappedUserPasswordIv => xmlNode.Attributes["mapped_user_password_iv"]?.Value?.ToString();

		readonly XmlNode xmlNode;
	}
}
