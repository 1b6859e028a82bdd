/*
 * Stores a network drive mapping (letter, UNC path and an optional user with an AES-encrypted
 * password), builds "net use" command lines from it and runs them through the shell named by
 * ComSpec. AesPassword keeps the ciphertext, key and IV as hyphenated hex strings. Encrypt makes a
 * fresh key and IV on each call, and decrypt reverses it. The password is decrypted into the mount
 * command only when the user name and all three password parts are set.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;

namespace Elysium.JalsatoRemoteWindowsService
{
    public class DriveMountSetting
    {
        public string Letter { get; set; }
        public string UncPath { get; set; }
        public string UserName { get; set; }
        public AesPassword Password { get; set; }

        /// <summary>
        /// The parameterless form starts with an empty password object rather than null.
        /// </summary>
        public DriveMountSetting()
        {
            this.Password = new AesPassword();
        }

        public DriveMountSetting(string letter, string uncPath, string userName, AesPassword password)
        {
            this.Letter = letter;
            this.UncPath = uncPath;
            this.UserName = userName;
            this.Password = password;
        }

        /// <summary>
        /// Both the letter and the path are needed; without either, MountCommand and UnmountCommand
        /// return null.
        /// </summary>
        public bool Mountable()
        {
            return !string.IsNullOrEmpty(this.Letter) && !string.IsNullOrEmpty(this.UncPath);
        }

        /// <summary>
        /// A password with only some of its three parts set counts as not configured, so the
        /// command leaves the credentials off.
        /// </summary>
        public bool MountUserConfigured()
        {
            return !string.IsNullOrEmpty(this.UserName) && !AesPassword.IsNullOrEmpty(this.Password) && this.Password.Configured();
        }

        /// <summary>
        /// True only when all four values are blank; the password counts as blank when it is null
        /// or all its parts are empty.
        /// </summary>
        public bool Empty()
        {
            return string.IsNullOrEmpty(Letter) && string.IsNullOrEmpty(UncPath) && string.IsNullOrEmpty(UserName)
                && AesPassword.IsNullOrEmpty(Password);
        }

        /// <summary>
        /// Letter and path are always copied, even when blank. User name and password are copied
        /// only together and only when the assignee's credentials are complete, otherwise the
        /// current ones stay. The password object is shared, not copied.
        /// </summary>
        public void Assign(DriveMountSetting assignee)
        {
            this.Letter = assignee.Letter;
            this.UncPath = assignee.UncPath;
            if (assignee.MountUserConfigured())
            {
                this.UserName = assignee.UserName;
                this.Password = assignee.Password;
            }
        }

        public string MountCommand()
        {
            if (!this.Mountable())
            {
                return null;
            }

            if (this.MountUserConfigured())
            {
                var cPassword = this.Password.decrypt();
                // The decrypted password sits in plain text in the returned string, as in "net use
                // {letter} {path} {password} /user:{name}".
                return string.Format("net use {0} {1} {2} /user:{3}", this.Letter, this.UncPath, cPassword, this.UserName);
            }
            else
            {
                return string.Format("net use {0} {1}", this.Letter, this.UncPath);
            }
        }

        public string UnmountCommand()
        {
            if (!this.Mountable())
            {
                return null;
            }

            // Only the letter is used, but Mountable still requires a path as well.
            return string.Format("net use {0} /delete", this.Letter);
        }

        /// <summary>
        /// Runs MountCommand through %ComSpec% /c; false when it exits with a positive code.
        /// </summary>
        public bool Mount(out string message)
        {
            // Piping an empty echo gives the command a line of standard input, so a prompt reads
            // that line instead of waiting in the hidden window.
            return RunCommand("echo \"\" | " + MountCommand(), out message);
        }

        /// <summary>
        /// Runs UnmountCommand through %ComSpec% /c; false when it exits with a positive code.
        /// </summary>
        public bool Unmount(out string message)
        {
            return RunCommand(UnmountCommand(), out message);
        }

        private static bool RunCommand(string command, out string message)
        {
            // ComSpec names the command interpreter, and "/c" makes it run the one command and
            // exit.
            var startInfo = new ProcessStartInfo(Environment.GetEnvironmentVariable("ComSpec"), "/c " + command)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var p = Process.Start(startInfo))
            {
                // Standard error is drained in the background while standard output is read, so
                // neither pipe can fill up and stall the child. The message is output followed by
                // error text.
                var error = p.StandardError.ReadToEndAsync();
                message = p.StandardOutput.ReadToEnd() + error.Result;
                p.WaitForExit();
                // Zero or a negative exit code counts as success: exit code 0 gives true and 2
                // gives false.
                return p.ExitCode <= 0;
            }
        }

        public static bool IsNullOrEmpty(DriveMountSetting dms)
        {
            if (dms == null)
            {
                return true;
            }
            if (dms.Empty())
            {
                return true;
            }
            return false;
        }
    }

    public class AesPassword
    {
        public string EncryptedPassword { get; set; }
        public string Key { get; set; }
        public string IV { get; set; }

        public AesPassword()
        {
        }

        public bool Configured()
        {
            return !string.IsNullOrEmpty(EncryptedPassword) && !string.IsNullOrEmpty(Key) && !string.IsNullOrEmpty(IV);
        }

        public bool Empty()
        {
            return string.IsNullOrEmpty(this.EncryptedPassword) && string.IsNullOrEmpty(this.Key) && string.IsNullOrEmpty(this.IV);
        }

        /// <summary>
        /// All three parts must be set, which MountCommand checks first through Configured. It uses
        /// the same default AES mode and padding as Encrypt, and reading with a StreamReader
        /// matches the StreamWriter used in Encrypt.
        /// </summary>
        public string decrypt()
        {
            String plaintext = "";

            var bCipherText = HexStringToByte(this.EncryptedPassword);
            var bKey = HexStringToByte(this.Key);
            var bIV = HexStringToByte(this.IV);

            using (Aes aes = System.Security.Cryptography.Aes.Create())
            {
                // The number of hex pairs in Key sets the AES key size; a length AES does not
                // accept throws here.
                aes.Key = bKey;
                aes.IV = bIV;
                ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                using (MemoryStream mSDecrypt = new MemoryStream(bCipherText))
                {
                    using (CryptoStream cSDecrypt = new CryptoStream(mSDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader swDecrypt = new StreamReader(cSDecrypt))
                        {
                            plaintext = swDecrypt.ReadToEnd();
                        }
                    }
                }
            }

            return plaintext;
        }

        public static bool IsNullOrEmpty(AesPassword p)
        {
            if (p == null)
            {
                return true;
            }
            if (p.Empty())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A null or empty input gives an empty AesPassword, which Configured reports as false.
        /// Aes.Create makes a random key and IV, so each result carries its own key.
        /// </summary>
        public static AesPassword Encrypt(string plainPassword)
        {
            if (string.IsNullOrEmpty(plainPassword))
            {
                return new AesPassword();
            }

            using (Aes aes = System.Security.Cryptography.Aes.Create())
            {
                ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                byte[] bCipherText;

                using (MemoryStream mSEncrypt = new MemoryStream())
                {
                    using (CryptoStream cSEncrypt = new CryptoStream(mSEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(cSEncrypt))
                        {
                            swEncrypt.Write(plainPassword);
                        }
                        // Disposing the writer first closes the CryptoStream, which writes the
                        // final padded block; ToArray still works on the closed MemoryStream.
                        bCipherText = mSEncrypt.ToArray();
                    }
                }

                return new AesPassword
                {
                    EncryptedPassword = ByteToStringWithHyphen(bCipherText),
                    Key = ByteToStringWithHyphen(aes.Key),
                    IV = ByteToStringWithHyphen(aes.IV)
                };

            }
        }

        private static string ByteToStringWithHyphen(byte[] data)
        {
            // Gives uppercase hex pairs joined by hyphens, e.g. bytes {10, 27, 255} become
            // "0A-1B-FF".
            return BitConverter.ToString(data);
        }

        private static byte[] HexStringToByte(string hexString)
        {
            // Splitting on '-' undoes ByteToStringWithHyphen: "0A-1B-FF" gives {0x0A, 0x1B, 0xFF},
            // each pair parsed in base 16.
            var split = hexString.Split('-');
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(split);
            }
            byte[] array = new byte[split.Length];

            for (var x = 0; x < split.Length; x++)
            {
                array[x] = Convert.ToByte(split[x], 16);
            }

            return array;
        }

    }
}
