/*
 * Wraps an SSH.NET SFTP client so that each public operation opens its own password-authenticated
 * connection, does one remote action, disconnects and reports the outcome instead of throwing. The
 * connection uses the host, port, user name and password given to the constructor. The
 * long-returning methods give 0 on success, -2 when the file or folder to act on is missing, and
 * -1 when an exception was caught, with its message kept in ErrorMessage. ListFiles returns a bool
 * and leaves its matches in Files. Nothing is held open between calls, so they need no order, but
 * ErrorMessage and Files are overwritten by later calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using System.Text.RegularExpressions;

namespace FTPSecure
{
    public class SFTP
    {
        private string _host = "";
        private string _userName = "";
        private string _password = "";

        /// <summary>
        /// Set only in the catch blocks, so after a later success it still holds the message of the
        /// most recent failure.
        /// </summary>
        private string _errorMessage = "";
        /// <summary>
        /// Returned when the local file to upload, or the remote file or folder to act on, does not
        /// exist.
        /// </summary>
        private const long FTP_NO_SOURCE = -2;
        private const long FTP_ERROR = -1;
        private const long FTP_OK = 0;

        public string ErrorMessage
        {
            get {return _errorMessage;}
        }

        /// <summary>
        /// Cleared at the start of every ListFiles call, so it holds only the full remote paths of
        /// the latest listing.
        /// </summary>
        private List<string> _files;
        /// <summary>
        /// Returns the list itself rather than a copy, so a caller holding it sees the next
        /// ListFiles call clear and refill it.
        /// </summary>
        public List<string> Files
        {
            get { return _files; }
        }

        private int _port;

        /// <summary>
        /// Only stores the settings; no connection is made until an operation runs.
        /// </summary>
        public SFTP(string host, int port, string userName, string password)
        {
            _host = host;
            _port = port;
            _userName = userName;
            _password = password;
            _errorMessage = "";
            _files = new List<string>();
        }

        /// <summary>
        /// Checks the local file before connecting, so a missing source returns -2 without any
        /// network traffic.
        /// </summary>
        public long UploadFile(string localFileName, string hostFileName)
        {
            long retVal = FTP_OK;
            try
            {
                if (File.Exists(localFileName))
                {
                    ConnectionInfo connectionInfo = new ConnectionInfo(_host, _port, _userName, new AuthenticationMethod[]{
                        new PasswordAuthenticationMethod(_userName, _password)
                    });
                    using (SftpClient client = new SftpClient(connectionInfo))
                    {
                        client.Connect();
                        using (FileStream fs = File.OpenRead(localFileName))
                        {
                            // Passing true lets the upload replace a remote file that already has
                            // that name.
                            client.UploadFile(fs, hostFileName, true);
                        }
                        // Reached only when the upload succeeds; if it throws, leaving the using
                        // block still disposes the client.
                        client.Disconnect();
                    }
                }
                else
                {
                    retVal = FTP_NO_SOURCE;
                }
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                retVal = FTP_ERROR;
            }
            return retVal;
        }

        /// <summary>
        /// The remote file is checked only after connecting, so the local file is created or
        /// truncated only when there is something to download.
        /// </summary>
        public long DownloadFile(string localFileName, string hostFileName)
        {
            long retVal = FTP_OK;
            try
            {
                using (SftpClient client = new SftpClient(new ConnectionInfo(_host, _port, _userName, new AuthenticationMethod[]{
                    new PasswordAuthenticationMethod(_userName, _password)
                })))
                {
                    client.Connect();
                    if (client.Exists(hostFileName))
                    {
                        // File.Create replaces any existing local file of that name.
                        using (Stream fileStream = File.Create(localFileName))
                        {
                            client.DownloadFile(hostFileName, fileStream);
                        }
                    }
                    else
                    {
                        retVal = FTP_NO_SOURCE;
                    }
                    client.Disconnect();
                }
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                retVal = FTP_ERROR;
            }
            return retVal;
        }

        /// <summary>
        /// Only the source is checked; a problem with the new name, such as a clash with an
        /// existing entry, comes back from the server as an exception and so returns -1.
        /// </summary>
        public long RenameFile(string hostFileName, string newHostFileName)
        {
            long retVal = FTP_OK;
            try
            {
                using (SftpClient client = new SftpClient(new ConnectionInfo(_host, _port, _userName, new AuthenticationMethod[]{
                    new PasswordAuthenticationMethod(_userName, _password)
                })))
                {
                    client.Connect();
                    if (client.Exists(hostFileName))
                    {
                        client.RenameFile(hostFileName, newHostFileName);
                    }
                    else
                    {
                        retVal = FTP_NO_SOURCE;
                    }
                    client.Disconnect();
                }
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                retVal = FTP_ERROR;
            }
            return retVal;
        }

        /// <summary>
        /// The file is checked with Exists before deleting, so a missing file gives -2 rather than
        /// a server error.
        /// </summary>
        public long DeleteFile(string hostFileName)
        {
            long retVal = FTP_OK;
            try
            {
                using (SftpClient client = new SftpClient(new ConnectionInfo(_host, _port, _userName, new AuthenticationMethod[]{
                    new PasswordAuthenticationMethod(_userName, _password)
                })))
                {
                    client.Connect();
                    if (client.Exists(hostFileName))
                    {
                        client.DeleteFile(hostFileName);
                    }
                    else
                    {
                        retVal = FTP_NO_SOURCE;
                    }
                    client.Disconnect();
                }
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                retVal = FTP_ERROR;
            }
            return retVal;
        }

        /// <summary>
        /// An existing folder at any level is left as it is, so an already complete path returns 0.
        /// Input that is empty or only slashes splits into no parts, so nothing is created and the
        /// call returns 0.
        /// </summary>
        public long CreateFolder(string hostFolderName)
        {
            long retVal = FTP_OK;
            try
            {
                string folder = hostFolderName.StartsWith("/") ? "/" : "";
                // Each part of the path is created in turn, from the top down, so missing parents
                // exist before their children. For "a/b/c" the checks are "a", then "a/b", then
                // "a/b/c", relative to the login folder; for "/a/b" they are "/a", then "/a/b".
                // A path that does not exist is created rather than reported as FTP_NO_SOURCE.
                List<string> folders = hostFolderName.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                
                using (SftpClient client = new SftpClient(new ConnectionInfo(_host, _port, _userName, new AuthenticationMethod[]{
                    new PasswordAuthenticationMethod(_userName, _password)
                })))
                {
                    client.Connect();
                    foreach (string subFolder in folders)
                    {
                        // The separator is added only after the first part; an absolute path
                        // keeps its leading "/".
                        if (folder.Length > 0 && !folder.EndsWith("/")) folder += "/";
                        folder += subFolder;
                        // If a file rather than a folder already has this name, Exists is true, so
                        // nothing is created here and creating the next part fails, returning -1.
                        if (!client.Exists(folder))
                            client.CreateDirectory(folder);
                    }
                    client.Disconnect();
                }
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                retVal = FTP_ERROR;
            }
            return retVal;
        }

        /// <summary>
        /// Any refusal by the server to remove the folder arrives as an exception and is returned
        /// as -1.
        /// </summary>
        public long DeleteFolder(string hostFolderName)
        {
            long retVal = FTP_OK;
            try
            {
                using (SftpClient client = new SftpClient(new ConnectionInfo(_host, _port, _userName, new AuthenticationMethod[]{
                    new PasswordAuthenticationMethod(_userName, _password)
                })))
                {
                    client.Connect();
                    if (client.Exists(hostFolderName))
                    {
                        client.DeleteDirectory(hostFolderName);
                    }
                    else
                    {
                        retVal = FTP_NO_SOURCE;
                    }
                    client.Disconnect();
                }
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                retVal = FTP_ERROR;
            }
            return retVal;
        }

        /// <summary>
        /// Lists a single folder, without descending into subfolders, and keeps the files whose
        /// names match the wildcard pattern. It returns true even when nothing matches, so an empty
        /// Files with true means no match rather than an error.
        /// </summary>
        public bool ListFiles(string folder, string fileName)
        {
            bool retVal = true;
            _files.Clear();
            try
            {
                using (SftpClient client = new SftpClient(new ConnectionInfo(_host, _port, _userName, new AuthenticationMethod[]{
                    new PasswordAuthenticationMethod(_userName, _password)
                })))
                {
                    client.Connect();
                    List<ISftpFile> files = client.ListDirectory(folder).ToList();
                    // Matching ignores case, so "*.csv" accepts both "a.csv" and "B.CSV".
                    Regex pattern = new Regex(WildcardToRegex(fileName), RegexOptions.IgnoreCase);
                    foreach (ISftpFile file in files)
                    {
                        // Subfolders are skipped, including any "." and ".." entries, so only
                        // files can be added.
                        if (!file.IsDirectory )
                        {
                            // The name alone is matched, but the full remote path is stored.
                            if (pattern.IsMatch(file.Name))
                                _files.Add(file.FullName);
                        }
                    }
                    client.Disconnect();
                }
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Escaping first makes every regex metacharacter literal. The escaped "\*" and "\?" are
        /// then turned back into ".*" and ".". The anchors force a match on the whole name, so
        /// "rep?.txt" becomes "^rep.\.txt$", which matches "rep1.txt" but not "rep12.txt".
        /// </summary>
        private string WildcardToRegex(string pattern)
        {
            return "^" + Regex.Escape(pattern).
            Replace("\\*", ".*").
            Replace("\\?", ".") + "$";
        }
    }
}
