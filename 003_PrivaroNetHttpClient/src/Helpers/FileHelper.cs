using Privaro.Net.HttpClient.Helpers.Interfaces;
using System.IO.Abstractions;

namespace Privaro.Net.HttpClient.Helpers;

/// <summary>
/// FileHelper est la classe qui implémente la logique d'utilisation des fichiers du microservice
/// </summary>
public class FileHelper : IFileHelper
{
    private readonly IFileSystem fileSystem;

    public FileHelper(IFileSystem fileSystem)
    {
        this.fileSystem = fileSystem;
    }

    /// <summary>
    /// Méthode de persistance de fichier
    /// </summary>
    /// <param name="sourceFileName">Nom du fichier source</param>
    /// <param name="destFileName">Nom du fichier destination</param>
    /// <param name="append">Booléen indiquant l'action d'append</param>
    public void PersistFile(string sourceFileName, string destFileName, bool append)
    {
        // Up to 10 attempts are made, one second apart, so at most about nine seconds of waiting.
        // The tenth failure rethrows the last exception.
        var counter = 0;
        while (true)
        {
            try
            {
                // Without append, or when there is nothing yet to append to, the source simply
                // replaces any existing destination.
                if (!append || !fileSystem.File.Exists(destFileName))
                {
                    fileSystem.File.Move(sourceFileName, destFileName, true);
                }
                else
                {
                    // Appending works on a copy in the destination's folder, so the destination is
                    // replaced only once the whole source has been added. On failure the
                    // destination stays unchanged.
                    var tempFile = GetTempFilePath(destFileName);
                    fileSystem.File.Copy(destFileName, tempFile);
                    if (AppendFiles(sourceFileName, tempFile))
                    {
                        fileSystem.File.Move(tempFile, destFileName, true);
                    }
                    else
                    {
                        fileSystem.File.Delete(tempFile);
                        // Throwing here sends the failure into the retry loop below. The next
                        // attempt starts again from a fresh copy.
                        throw new IOException($"Append to {destFileName} failed");
                    }
                }
            }
            catch
            {
                counter++;
                if (counter < 10)
                {
                    Thread.Sleep(1_000);
                }
                else
                {
                    throw;
                }
                continue;
            }
            break;
        }
    }

    private bool AppendFiles(string fileName, string destFileName)
    {
        try
        {
            // Returns false rather than throwing when either file is missing or any step fails.
            // The source is deleted only after both streams are closed.
            if (fileSystem.File.Exists(fileName) && fileSystem.File.Exists(destFileName))
            {
                using (var fileStream = fileSystem.File.OpenRead(fileName))
                using (var destStream = fileSystem.FileStream.New(destFileName, FileMode.Append, FileAccess.Write, FileShare.None))
                {
                    fileStream.CopyTo(destStream);
                }
                fileSystem.File.Delete(fileName);
                return true;
            }
            return false;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Méthode de suppression d'un fichier
    /// </summary>
    /// <param name="fileName">Nom du fichier</param>
    public void DeleteFile(string fileName)
    {
        // Same retry rule as PersistFile: 10 attempts, one second apart, and the last failure is
        // rethrown.
        var counter = 0;
        while (true)
        {
            try
            {
                fileSystem.File.Delete(fileName);
            }
            catch
            {
                counter++;
                if (counter < 10)
                {
                    Thread.Sleep(1_000);
                }
                else
                {
                    throw;
                }
                continue;
            }
            break;
        }
    }
    
    
    /// <summary>
    /// Méthode de récupération de la taille d'un fichier
    /// </summary>
    /// <param name="filename">Nom du fichier</param>
    public string GetFileLength(string filename)
    {
        try
        {
            // Any failure, including a missing file, yields "0", so an empty file and an
            // unreadable one look the same.
            return fileSystem.FileInfo.New(filename).Length.ToString();
        }
        catch
        {
            return "0";
        }
    }
    
    /// <summary>
    /// Méthode de récupération du nom d'un fichier temporaire
    /// </summary>
    /// <param name="filename">Nom du fichier</param>
    public string GetTempFilePath(string filename)
    {
        // GetDirectoryName gives null for a root or null path. The "" then leaves a bare random
        // name, relative to the current directory.
        return Path.Combine(Path.GetDirectoryName(filename) ?? "",
            Path.GetRandomFileName());
    }
}
