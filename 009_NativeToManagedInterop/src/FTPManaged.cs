/*
 * Exposes SFTP file and folder operations through flat methods that take every argument as a
 * primitive or string, with ref parameters for outputs. Each method builds a fresh SFTP object
 * from the host, port and credentials, runs one operation on it, and returns that operation's
 * result. When the result signals failure, the SFTP object's ErrorMessage is copied into the
 * caller's errorMessage. No state is kept between calls.
 */
using System;
using FTPSecure;

namespace NativeToManagedInterop
{
    public class FTPManaged
    {
        public int UploadFile(string host, int port, string userName, string password, string localFileName, string hostFileName, ref string errorMessage)
        {
            int res;
            // A new SFTP instance is created per call, so each operation stands alone.
            SFTP sFTP = new SFTP(host, port, userName, password);
            res = (int)sFTP.UploadFile(localFileName, hostFileName);
            // Only -1 counts as failure; any other value is returned unchanged and errorMessage
            // keeps whatever the caller passed in.
            if (res == -1)
                errorMessage = sFTP.ErrorMessage;

            return res;
        }
        public int DownloadFile(string host, int port, string userName, string password, string localFileName, string hostFileName, ref string errorMessage)
        {
            int res;
            SFTP sFTP = new SFTP(host, port, userName, password);
            res = (int)sFTP.DownloadFile(localFileName, hostFileName);
            if (res == -1)
                errorMessage = sFTP.ErrorMessage;

            return res;
        }
        public int RenameFile(string host, int port, string userName, string password, string hostFileName, string newHostFileName, ref string errorMessage)
        {
            int res;
            SFTP sFTP = new SFTP(host, port, userName, password);
            res = (int)sFTP.RenameFile(hostFileName, newHostFileName);
            if (res == -1)
                errorMessage = sFTP.ErrorMessage;

            return res;
        }
        public int DeleteFile(string host, int port, string userName, string password, string hostFileName, ref string errorMessage)
        {
            int res;
            SFTP sFTP = new SFTP(host, port, userName, password);
            res = (int)sFTP.DeleteFile(hostFileName);
            if (res == -1)
                errorMessage = sFTP.ErrorMessage;

            return res;
        }
        public int CreateFolder(string host, int port, string userName, string password, string hostFolderName, ref string errorMessage)
        {
            int res;
            SFTP sFTP = new SFTP(host, port, userName, password);
            res = (int)sFTP.CreateFolder(hostFolderName);
            if (res == -1)
                errorMessage = sFTP.ErrorMessage;

            return res;
        }
        public int DeleteFolder(string host, int port, string userName, string password, string hostFolderName, ref string errorMessage)
        {
            int res;
            SFTP sFTP = new SFTP(host, port, userName, password);
            res = (int)sFTP.DeleteFolder(hostFolderName);
            if (res == -1)
                errorMessage = sFTP.ErrorMessage;

            return res;
        }
        /// <summary>
        /// The bool is marshalled as a single byte for unmanaged callers.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool ListFiles(string host, int port, string userName, string password, string folder, string fileName, ref string files, ref ValueType filesCount, ref string errorMessage)
        {
            SFTP sFTP = new SFTP(host, port, userName, password);
            int i;
            bool result = sFTP.ListFiles(folder, fileName);
            if (!result)
                errorMessage = sFTP.ErrorMessage;
            else
            {
                // filesCount receives a boxed int, so a caller must unbox it as int.
                filesCount = sFTP.Files.Count;
                for (i = 0; i < sFTP.Files.Count; i++)
                {
                    // Names are appended to the incoming files string with "|" between them but
                    // not before the first; from an empty string, ["a.txt","b.txt"] gives
                    // "a.txt|b.txt".
                    if (i > 0)
                        files += "|";
                    files += sFTP.Files[i];
                }
            }

            return result;
        }
    }
}
