/*
 * Covers the settings wrappers of both libraries, the product name and version, password
 * encryption and drive mounting. The settings tests write keys with Set on a SettingsEnvironment,
 * load a wrapper, and check both what it reads and the files it writes back. The no-folder test
 * drives the ELY_SETTING_UTILITY_DIR variable directly. The drive tests build net use commands
 * from a letter, UNC path, user and encrypted password, then mount and unmount through a ComSpec
 * stub that keeps its state in a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Elysium.JalsatoRemoteWindowsService;
using Elysium.Tests.Helpers;
using Elysium.WorkerNode;
using Xunit;
using SlaveNodeSettings = Elysium.SlaveNode.SettingUtilityWrapper;
using WorkerNodeSettings = Elysium.WorkerNode.SettingUtilityWrapper;

namespace Elysium.Tests.WorkerNodeLibrary
{
	public class SettingsAndDriveTests
	{
		[Fact]
		public void WorkerNodeSettingsReadFoldersAndKeepTheLanguageChoicePerUser()
		{
			using (var settings = new SettingsEnvironment())
			{
				settings.Set("DefinitionDirectory", "/opt/definitions");
				// The third argument scopes a key to the WorkerNode section; keys without it are
				// common values.
				settings.Set("LogDirectory", "/var/log/nodes", "WorkerNode");
				settings.Set("Language", "en", "WorkerNode");
				var wrapper = WorkerNodeSettings.Load();
				Assert.True(wrapper.IsLoaded());
				Assert.Equal(settings.Folder(), wrapper.SettingsDirectory);
				Assert.Equal("/opt/definitions", wrapper.DefinitionDirectory);
				Assert.Equal("/var/log/nodes", wrapper.LogDirectory);
				// An unset license file reads as null.
				Assert.Null(wrapper.LicenseFile);
				Assert.Equal("en", wrapper.Language);
				// Setting Language saves at once into a per-user settings.ini under
				// WorkerNode/user, so a fresh Load already sees ja.
				wrapper.Language = "ja";
				Assert.Equal("ja", WorkerNodeSettings.Load().Language);
				Assert.True(File.Exists(Path.Combine(settings.Folder("WorkerNode", "user"), "settings.ini")));

				var cad = new List<Tuple<string, string, string, string>> { Tuple.Create("145", "NX12", "CadInstallDir", "/opt/nx") };
				// CAD settings round-trip as the same ordered tuples: CAD id, version, keyword,
				// value.
				Assert.True(wrapper.WriteAllCadSettings(cad));
				Assert.Equal(cad, WorkerNodeSettings.Load().CadSettings);
			}
		}

		[Fact]
		public void SlaveNodeSettingsReadTheCommonValuesAndCadSettings()
		{
			using (var settings = new SettingsEnvironment())
			{
				settings.Set("ComponentModuleDirectory", "/opt/modules");
				settings.Set("LicenseServer", "127.0.0.1");
				var wrapper = new SlaveNodeSettings(ProductInfo.Name(), ProductInfo.ExVersion());
				Assert.True(wrapper.IsLoaded());
				Assert.Equal(settings.Folder(), wrapper.SettingsDirectory);
				Assert.Equal("/opt/modules", wrapper.ComponentModuleDirectory);
				Assert.Equal("127.0.0.1", wrapper.LicenseServer);
				// With no key set, the custom component directory defaults to CustomComponents
				// under the environment root.
				Assert.Equal(Path.Combine(settings.Root.Path, "CustomComponents"), wrapper.CustomComponentDirectory);
				Assert.True(wrapper.WriteAllCadSettings(new List<Tuple<string, string, string, string>> { Tuple.Create("114", "V5R28", "CadInstallDir", "/opt/catia") }));
				Assert.Equal("/opt/catia", new SlaveNodeSettings(ProductInfo.Name(), ProductInfo.ExVersion()).CadSettings[0].Item4);
			}
		}

		[Fact]
		public void SettingsCannotLoadWithoutTheirFolder()
		{
			// With the variable unset, or pointing at a folder that does not exist, neither
			// wrapper loads. The variable is process-wide, so finally resets it.
			Environment.SetEnvironmentVariable("ELY_SETTING_UTILITY_DIR", null);
			Assert.False(WorkerNodeSettings.Load().IsLoaded());
			Environment.SetEnvironmentVariable("ELY_SETTING_UTILITY_DIR", "/nonexistent/settings");
			try
			{
				Assert.False(new SlaveNodeSettings("WorkerNode", "EX8.2").IsLoaded());
			}
			finally
			{
				Environment.SetEnvironmentVariable("ELY_SETTING_UTILITY_DIR", null);
			}
		}

		[Fact]
		public void ProductInfoNamesTheSettingsKey()
		{
			Assert.Equal("WorkerNode", ProductInfo.Name());
			Assert.Equal("EX8.2", ProductInfo.ExVersion());
		}

		[Fact]
		public void PasswordEncryptsAndDecryptsIntoTheMountCommand()
		{
			var password = AesPassword.Encrypt("s3cret");
			Assert.True(password.Configured());
			// The ciphertext must not contain the plain text, decrypt restores it, and encrypting
			// an empty string counts as unset.
			Assert.DoesNotContain("s3cret", password.EncryptedPassword);
			Assert.Equal("s3cret", password.decrypt());
			Assert.True(AesPassword.IsNullOrEmpty(AesPassword.Encrypt("")));

			var dms = new DriveMountSetting("Z:", @"\\server\share", "bob", password);
			// With user and password set, the command is net use, the letter, the UNC path, the
			// password, then /user:name; unmounting needs only the letter.
			Assert.Equal(@"net use Z: \\server\share s3cret /user:bob", dms.MountCommand());
			Assert.Equal("net use Z: /delete", dms.UnmountCommand());
			var withoutUser = new DriveMountSetting("Z:", @"\\server\share", "bob", new AesPassword());
			// With no configured password, both the password and the user are left out of the
			// command.
			Assert.Equal(@"net use Z: \\server\share", withoutUser.MountCommand());
			// A letter alone is not mountable, and an all-empty setting gives a null mount
			// command.
			Assert.False(new DriveMountSetting { Letter = "Z:" }.Mountable());
			Assert.True(DriveMountSetting.IsNullOrEmpty(new DriveMountSetting()));
			Assert.Null(new DriveMountSetting().MountCommand());
		}

		[Fact]
		public void DriveMountsAndUnmountsThroughComSpec()
		{
			using (var temp = new TempFolder())
			{
				// ComSpec points at the cmd stub, and ELY_NET_USE_STATE gives it a file for
				// mounted drives. A second mount therefore hits "already in use", and a second
				// unmount hits "could not be found".
				Environment.SetEnvironmentVariable("ComSpec", WorkerNodeStandIn.Stub("cmd"));
				Environment.SetEnvironmentVariable("ELY_NET_USE_STATE", temp.File("net-use.txt"));
				try
				{
					var source = new DriveSource { MappedDriveLetter = "Y:", MappedDriveUncPath = @"\\server\share" };
					IDriveMountSetting drive = new DriveMountSettingAdapter(source);
					Assert.True(drive.Mountable);
					Assert.False(drive.Empty);
					string message;
					Assert.True(drive.Mount(out message));
					// Mono splits Process arguments like a POSIX shell, so the UNC path's backslashes do not reach net.
					Assert.StartsWith("Y: ", File.ReadAllText(temp.File("net-use.txt")));
					Assert.False(drive.Mount(out message));
					Assert.Contains("already in use", message);
					Assert.True(drive.Unmount(out message));
					Assert.False(drive.Unmount(out message));
					Assert.Contains("could not be found", message);
				}
				finally
				{
					Environment.SetEnvironmentVariable("ELY_NET_USE_STATE", null);
				}
			}
		}

		/// <summary>
		/// Holds the source properties, so the adapter is built with only a letter and UNC path
		/// while user and password fields stay null.
		/// </summary>
		private class DriveSource : IDriveMountSettingSource
		{
			public string MappedDriveLetter { get; set; }
			public string MappedDriveUncPath { get; set; }
			public string MappedUserName { get; set; }
			public string MappedUserPassword { get; set; }
			public string MappedUserPasswordKey { get; set; }
			public string MappedUserPasswordIv { get; set; }
		}
	}
}
