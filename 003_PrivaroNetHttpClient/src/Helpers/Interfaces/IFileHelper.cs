/*
 * Declares the file operations HttpClientHelper uses to stage a download in a temp file, check its
 * length, and persist or delete it.
 */
namespace Privaro.Net.HttpClient.Helpers.Interfaces
{
    public interface IFileHelper
    {
        string GetTempFilePath(string filename);

        void DeleteFile(string fileName);

        string GetFileLength(string filename);

        void PersistFile(string sourceFileName, string destFileName, bool append);

    }
}
