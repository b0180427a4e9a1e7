/*
 * Integration tests for the SFTP wrapper class and for FTPManaged, run against a live server named
 * by the SFTP_* variables. Each test instance gets a uniquely named remote folder and a local
 * temporary folder. A separate SSH.NET SftpClient prepares files and checks the results
 * independently of the classes under test. The asserted return codes are 0 for success, -2 for a
 * missing source and -1 for a failure with an error message. Dispose removes the remote folder,
 * and its /tmp counterpart, recursively.
 */
using System;
using System.IO;
using System.Linq;
using FTPSecure;
using NativeToManagedInterop;
using Renci.SshNet;
using Xunit;

namespace Privaro.Tests;

/// <summary>
/// Runs against the OpenSSH server that tools/test.sh starts on loopback (SFTP_* variables).
/// </summary>
public class SftpTests : IDisposable
{
    static readonly string Host = Environment.GetEnvironmentVariable("SFTP_HOST");
    /// <summary>
    /// When SFTP_PORT is unset, port 22 is used.
    /// </summary>
    static readonly int Port = int.Parse(Environment.GetEnvironmentVariable("SFTP_PORT") ?? "22");
    static readonly string User = Environment.GetEnvironmentVariable("SFTP_USER");
    static readonly string Password = Environment.GetEnvironmentVariable("SFTP_PASSWORD");

    /// <summary>
    /// The name is relative, so it resolves under the SFTP user's working directory; the GUID keeps
    /// parallel or repeated runs apart.
    /// </summary>
    readonly string dir = "t-" + Guid.NewGuid().ToString("N");
    readonly string local = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// Field initializers run before the constructor, which connects this client and creates the
    /// test folder.
    /// </summary>
    readonly SftpClient client = new(Host, Port, User, Password);

    public SftpTests()
    {
        client.Connect();
        client.CreateDirectory(dir);
    }

    public void Dispose()
    {
        // The /tmp path is checked too, because the folder test also creates an absolute path
        // there.
        foreach (var path in new[] { dir, "/tmp/" + dir })
            if (client.Exists(path)) Remove(path);
        client.Dispose();
        Directory.Delete(local, true);
    }

    /// <summary>
    /// Directories are emptied depth-first before being deleted. Entries "." and ".." are skipped,
    /// which would otherwise recurse into the folder itself or its parent.
    /// </summary>
    void Remove(string path)
    {
        foreach (var entry in client.ListDirectory(path).Where(e => e.Name != "." && e.Name != ".."))
            if (entry.IsDirectory) Remove(entry.FullName); else client.DeleteFile(entry.FullName);
        client.DeleteDirectory(path);
    }

    /// <summary>
    /// A null password falls back to the configured one; the failure tests pass a wrong password
    /// instead.
    /// </summary>
    SFTP Sftp(string password = null) => new(Host, Port, User, password ?? Password);

    string LocalFile(string name, string text)
    {
        var path = Path.Combine(local, name);
        File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public void Files_upload_overwrite_download_rename_and_delete()
    {
        var sftp = Sftp();
        Assert.Equal(0, sftp.UploadFile(LocalFile("a.txt", "first"), dir + "/a.txt"));
        // A second upload to the same path succeeds and replaces the content.
        Assert.Equal(0, sftp.UploadFile(LocalFile("a.txt", "second"), dir + "/a.txt"));
        Assert.Equal("second", client.ReadAllText(dir + "/a.txt"));

        var back = Path.Combine(local, "back.txt");
        Assert.Equal(0, sftp.DownloadFile(back, dir + "/a.txt"));
        Assert.Equal("second", File.ReadAllText(back));

        Assert.Equal(0, sftp.RenameFile(dir + "/a.txt", dir + "/b.txt"));
        Assert.False(client.Exists(dir + "/a.txt"));
        Assert.Equal(0, sftp.DeleteFile(dir + "/b.txt"));
        Assert.False(client.Exists(dir + "/b.txt"));
        Assert.Equal("", sftp.ErrorMessage);
    }

    [Fact]
    public void Folders_are_created_nested_absolute_or_relative_and_deleted()
    {
        var sftp = Sftp();
        // The missing intermediate folder x is created along with y.
        Assert.Equal(0, sftp.CreateFolder(dir + "/x/y"));
        Assert.True(client.Exists(dir + "/x/y"));
        Assert.Equal(0, sftp.CreateFolder("/tmp/" + dir + "/p/q"));
        Assert.True(client.Exists("/tmp/" + dir + "/p/q"));
        // Creating a folder that already exists still returns 0.
        Assert.Equal(0, sftp.CreateFolder(dir + "/x/y"));

        // Only the leaf is removed, and its parent x stays.
        Assert.Equal(0, sftp.DeleteFolder(dir + "/x/y"));
        Assert.False(client.Exists(dir + "/x/y"));
        Assert.True(client.Exists(dir + "/x"));
    }

    [Fact]
    public void ListFiles_matches_wildcards_without_case_and_lists_only_files()
    {
        foreach (var name in new[] { "a.txt", "B.TXT", "ab.txt", "c.log" })
            client.WriteAllText(dir + "/" + name, name);
        // This directory matches *.txt, and the test checks that it is left out of the listing.
        client.CreateDirectory(dir + "/d.txt");
        var sftp = Sftp();
        var home = client.WorkingDirectory;

        Assert.True(sftp.ListFiles(dir, "*.txt"));
        // Files holds absolute paths under the home directory. The case-insensitive sort gives
        // a.txt, ab.txt, B.TXT whatever order the server lists them in.
        Assert.Equal(new[] { "a.txt", "ab.txt", "B.TXT" }.Select(n => $"{home}/{dir}/{n}"), sftp.Files.OrderBy(f => f.ToLowerInvariant()));
        // "?" matches exactly one character, so ab.txt drops out, and the upper/lower-case mix in
        // the pattern is ignored.
        Assert.True(sftp.ListFiles(dir, "?.TxT"));
        Assert.Equal(new[] { "a.txt", "B.TXT" }.Select(n => $"{home}/{dir}/{n}"), sftp.Files.OrderBy(f => f.ToLowerInvariant()));
        // A pattern that matches nothing still succeeds, with an empty list.
        Assert.True(sftp.ListFiles(dir, "none*"));
        Assert.Empty(sftp.Files);
    }

    [Fact]
    public void Missing_sources_give_no_source_and_change_nothing()
    {
        var sftp = Sftp();
        // A missing local file gives -2, and nothing appears remotely.
        Assert.Equal(-2, sftp.UploadFile(Path.Combine(local, "missing"), dir + "/m.txt"));
        Assert.False(client.Exists(dir + "/m.txt"));
        var target = Path.Combine(local, "target");
        Assert.Equal(-2, sftp.DownloadFile(target, dir + "/missing"));
        Assert.False(File.Exists(target));
        Assert.Equal(-2, sftp.RenameFile(dir + "/missing", dir + "/other"));
        Assert.Equal(-2, sftp.DeleteFile(dir + "/missing"));
        Assert.Equal(-2, sftp.DeleteFolder(dir + "/missing"));
        // A missing source is reported by its code, not by an error message.
        Assert.Equal("", sftp.ErrorMessage);
    }

    [Fact]
    public void Failures_give_error_with_message_and_an_empty_listing()
    {
        client.WriteAllText(dir + "/a.txt", "a");
        var sftp = Sftp();
        Assert.True(sftp.ListFiles(dir, "*"));
        Assert.Single(sftp.Files);

        // Files is emptied on failure, even though the previous listing had one entry.
        Assert.False(sftp.ListFiles(dir + "/missing", "*"));
        Assert.Empty(sftp.Files);
        Assert.NotEqual("", sftp.ErrorMessage);

        var wrong = Sftp("wrong-password");
        // A failed login gives -1, and no file is written.
        Assert.Equal(-1, wrong.UploadFile(LocalFile("w.txt", "w"), dir + "/w.txt"));
        Assert.NotEqual("", wrong.ErrorMessage);
        Assert.False(client.Exists(dir + "/w.txt"));
    }

    [Fact]
    public void FTPManaged_returns_codes_sets_the_message_only_on_error_and_joins_the_listing()
    {
        // FTPManaged takes the connection details on every call and reports errors through a ref
        // message.
        var ftp = new FTPManaged();
        string message = "untouched";
        foreach (var name in new[] { "a", "b", "c" })
            Assert.Equal(0, ftp.UploadFile(Host, Port, User, Password, LocalFile(name, name), dir + "/" + name, ref message));
        Assert.Equal(-2, ftp.DeleteFile(Host, Port, User, Password, dir + "/missing", ref message));
        // A -2 result leaves the message unchanged.
        Assert.Equal("untouched", message);

        string files = "";
        // The count is a boxed ValueType passed by ref, and it is unboxed to int for the
        // assertion.
        ValueType count = 0;
        Assert.True(ftp.ListFiles(Host, Port, User, Password, dir, "?", ref files, ref count, ref message));
        var home = client.WorkingDirectory;
        // The listing comes back joined with '|' and is sorted before comparing.
        Assert.Equal(string.Join("|", new[] { "a", "b", "c" }.Select(n => $"{home}/{dir}/{n}")), string.Join("|", files.Split('|').OrderBy(f => f)));
        Assert.Equal(3, (int)count);

        Assert.Equal(0, ftp.DownloadFile(Host, Port, User, Password, Path.Combine(local, "copy"), dir + "/b", ref message));
        Assert.Equal("b", File.ReadAllText(Path.Combine(local, "copy")));
        Assert.Equal(0, ftp.RenameFile(Host, Port, User, Password, dir + "/c", dir + "/d", ref message));
        Assert.Equal(0, ftp.CreateFolder(Host, Port, User, Password, dir + "/e/f", ref message));
        Assert.Equal(0, ftp.DeleteFolder(Host, Port, User, Password, dir + "/e/f", ref message));
        Assert.Equal("untouched", message);

        // A wrong password returns -1 and overwrites the message.
        Assert.Equal(-1, ftp.DeleteFile(Host, Port, User, "wrong-password", dir + "/a", ref message));
        Assert.NotEqual("untouched", message);
    }
}
