// Example: a native caller's part through FTPManaged (009): upload a file, list, download it back.
// The server comes from SFTP_HOST, SFTP_PORT, SFTP_USER and SFTP_PASSWORD (tools/sftp-server.sh).
using System;
using System.IO;
using NativeToManagedInterop;

string host = Environment.GetEnvironmentVariable("SFTP_HOST");
// SFTP_PORT falls back to 22 when it is unset; a value that is not a number makes int.Parse throw.
int port = int.Parse(Environment.GetEnvironmentVariable("SFTP_PORT") ?? "22");
string user = Environment.GetEnvironmentVariable("SFTP_USER");
string password = Environment.GetEnvironmentVariable("SFTP_PASSWORD");

var ftp = new FTPManaged();
// One error string is passed by ref to every call and is printed only once, at the end, when it is
// not empty.
string error = "";
var upload = Path.GetTempFileName();
File.WriteAllText(upload, $"uploaded at {DateTime.Now:O}");

Console.WriteLine($"CreateFolder: {ftp.CreateFolder(host, port, user, password, "example/out", ref error)}");
Console.WriteLine($"UploadFile:   {ftp.UploadFile(host, port, user, password, upload, "example/out/hello.txt", ref error)}");

string files = "";
// ListFiles takes the count by ref as a ValueType, so a boxed int is passed and the value the call
// sets is printed.
ValueType count = 0;
Console.WriteLine($"ListFiles:    {ftp.ListFiles(host, port, user, password, "example/out", "*.txt", ref files, ref count, ref error)} count {count}: {files}");

// The download goes to a separate path, so the comparison below reads two distinct files.
var download = upload + ".back";
Console.WriteLine($"DownloadFile: {ftp.DownloadFile(host, port, user, password, download, "example/out/hello.txt", ref error)}");
Console.WriteLine($"same bytes:   {File.ReadAllText(download) == File.ReadAllText(upload)}");
if (error.Length > 0) Console.WriteLine($"error: {error}");
File.Delete(upload);
File.Delete(download);
