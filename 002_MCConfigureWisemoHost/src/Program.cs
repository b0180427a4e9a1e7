/*
 * Takes a host name from the first command-line argument, writes it into a host configuration XML
 * file under the common application data folder, and then restarts a Windows service so it picks
 * up the change. The edit is made on a temporary copy that carries the original's access rules and
 * then replaces the original, so an error before the final rename leaves the original in place.
 * The restart only runs when the file was changed, and starting relies on the stop step having
 * created the shared service controller. Copy, move and delete retry on IO errors, and failures
 * are appended to a log file whose folder comes from the registry.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Diagnostics;
using System.ServiceProcess;
using Microsoft.Win32;
using System.Xml;

namespace MCConfigureWisemoHost
{
  class Program
  {
    /// <summary>
    /// Stays null until StopWisemoHostService runs, so StartWisemoHostService must only be called
    /// after it.
    /// </summary>
    private static ServiceController _wisemoHostService = null;

    static void Main(string[] args)
    {
      string hostname = "";
      try
      {
        // With no arguments this throws, and the empty catch leaves hostname empty so the
        // missing-parameter message is logged instead; an empty-string argument takes the same
        // path.
        hostname = args[0];
      }
      catch
      {
      }
 
      if (hostname.Length > 0)
      {
        if (SetWisemoHostName(hostname))
        {
          // The service is restarted only when the file was rewritten, and starting is skipped if
          // stopping failed.
          if (StopWisemoHostService())
          {
            StartWisemoHostService();
          }
        }
      }
      else {
        LogException("Missing hostname parameter.");
      }
    }

    private static bool StopWisemoHostService()
    {
      bool result = false;
      try
      {
        _wisemoHostService = new ServiceController("WsmHostAgent");
        // An already stopped service counts as success so the caller still starts it.
        if (_wisemoHostService.Status == ServiceControllerStatus.Stopped)
        {
          result = true;
        }
        else
        { // service is running
          TimeSpan timeout = TimeSpan.FromMilliseconds(30000);
          _wisemoHostService.Stop();
          // Throws if the service has not stopped within 30 seconds, which lands in the catch and
          // returns false.
          _wisemoHostService.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
          result = true;
        }
      }
      catch (Exception ee)
      {
        LogException("Error StopWisemoHostService : " + ee.Message);
      }
      return result;
    }

    private static void StartWisemoHostService()
    {
      try
      {
        TimeSpan timeout = TimeSpan.FromMilliseconds(30000);
        // Start errors are only logged; Main gets no result from this step.
        _wisemoHostService.Start();
        _wisemoHostService.WaitForStatus(ServiceControllerStatus.Running, timeout);
      }
      catch (Exception ee)
      {
        LogException("Error StartWisemoHostService : " + ee.Message);
      }
    }
    
    private static bool SetWisemoHostName(string hostname)
    {
      bool result = false;
      string hostFileName = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\WiseMo\\WiseMo RSM\\Remote Desktop Host\\host.xml";
      try
      {
        // A missing file returns false without logging, so no restart happens.
        if (File.Exists(hostFileName))
        {
          string tempfilename = hostFileName + ".tmp.xml";
          if (File.Exists(tempfilename))
          {
            DeleteFile(tempfilename);
          }
          CopyFile(hostFileName, tempfilename);
          // Gives the temporary copy the original's access rules, so the file that replaces the
          // original keeps the same permissions.
          File.SetAccessControl(tempfilename, File.GetAccessControl(hostFileName, AccessControlSections.Access));

          XmlDocument xmldoc = new XmlDocument();
          xmldoc.Load(tempfilename);

          XmlElement xel = (XmlElement)xmldoc.SelectSingleNode("/wisemohost/configuration/local_configuration/host_computer/hostname/naming");
          if (xel != null)
          {
            // Skips the write when the mode already matches and the stored name equals the
            // argument ignoring case; for example stored "PC01" and argument "pc01" count as
            // unchanged, so the result stays false and the service is not restarted.
            if (!((xel.GetAttribute("naming_mode").Equals("naming_mode_enter_or_leave_blank", StringComparison.OrdinalIgnoreCase)) && (xel.GetAttribute("hostname").Equals(hostname, StringComparison.OrdinalIgnoreCase))))
            {
              xel.SetAttribute("naming_mode", "naming_mode_enter_or_leave_blank");
              xel.SetAttribute("hostname", hostname);

              XmlWriterSettings settings = new XmlWriterSettings();
              // UTF-8 without a byte order mark, tab indentation and LF line endings.
              settings.Encoding = new UTF8Encoding(false);
              settings.Indent = true;
              settings.IndentChars = "\t";
              settings.NewLineChars = "\n";
              settings.NewLineHandling = NewLineHandling.Replace;
              // The writer is disposed before the rename so its handle on the temporary file is
              // released.
              using (XmlWriter writer = XmlWriter.Create(tempfilename, settings))
              {
                xmldoc.Save(writer);
              }

              RenameFile(tempfilename, hostFileName, true);
              result = true;
            }
          }
          // Reached when the naming node is absent or nothing changed; the unused copy is removed.
          if (!result)
          {
            DeleteFile(tempfilename);
          }
        }
      }
      catch (Exception ee)
      {
        LogException("Error SetWisemoHostName : " + ee.Message + "(hostFileName:" + hostFileName + ")");
        try
        {
          // Cleanup after a failure; any error here is ignored so the original message stays the
          // only log entry.
          if (File.Exists(hostFileName + ".tmp.xml"))
          {
            DeleteFile(hostFileName + ".tmp.xml");
          }
        }
        catch
        {
        }
      }
      return result;
    }

    private static void LogException(string buffer)
    {
      try
      {
        // Returns null when the key or value is absent, and then nothing is logged at all.
        object obj = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\PRIVARO\\MediaContact Client\\Current Version", "PATH_INSTALL", null);
        if (obj != null)
        {
          bool initFile = false;
          string pathTmp = obj.ToString() + "\\Tmp";
          string logFileName = pathTmp + "\\MCConfigureWisemoHostLog.txt";
          if (!System.IO.Directory.Exists(pathTmp))
          {
            System.IO.Directory.CreateDirectory(pathTmp);
            // A newly created folder implies a new log file, so permissions are set on it below.
            initFile = true;
          }
          else
          {
            initFile = !File.Exists(logFileName);
          }
          // Opens in append mode, creating the file if needed; permissions are applied only on
          // first creation.
          StreamWriter writer = new StreamWriter(logFileName, true, Encoding.UTF8);
          if (initFile)
          {
            SetFullAccessToEveryone(logFileName);
          }
          // Each entry is local time, process id and message, ending with CRLF.
          writer.Write(String.Format("{0} {1} {2}\r\n", DateTime.Now.ToString(), Process.GetCurrentProcess().Id.ToString(), buffer));
          writer.Close();
        }
      }
      catch
      {
      }
    }

    private static void SetFullAccessToEveryone(string fileName)
    {
      FileSecurity fSecurity = new FileSecurity();
      SecurityIdentifier everyOne = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
      fSecurity.AddAccessRule(new FileSystemAccessRule(everyOne, FileSystemRights.FullControl, AccessControlType.Allow));
      File.SetAccessControl(fileName, fSecurity);
    }
   
    private static void CopyFile(string sourceFileName, string destinationFileName)
    {
      // Only IOException is retried: up to 10 attempts with a one-second pause after each failure,
      // then the last exception is rethrown; other exceptions propagate at once.
      int retryCount = 0;
      while (true)
      {
        try
        {
          File.Copy(sourceFileName, destinationFileName, true);
          break;
        }
        catch (IOException ee)
        {
          Thread.Sleep(1000); // wait 1 seconde
          retryCount++;
          if (retryCount == 10)
          {
            throw ee;
          }
        }
      }
    }
    
    private static void RenameFile(string sourceFileName, string destinationFileName, bool deleteDestFileIfExists)
    {
      int retryCount = 0;
      while (true)
      {
        try
        {
          // The delete sits inside the retry loop, so if it succeeded but the move failed, the
          // next attempt finds no destination and only retries the move.
          if (deleteDestFileIfExists && File.Exists(destinationFileName))
          {
            DeleteFile(destinationFileName);
          }
          File.Move(sourceFileName, destinationFileName);
          break;
        }
        catch (IOException ee)
        {
          Thread.Sleep(1000); // wait 1 seconde
          retryCount++;
          if (retryCount == 10)
          {
            throw ee;
          }
        }
      }
    }

    private static void DeleteFile(string fileName)
    {
      int retryCount = 0;
      while (true)
      {
        try
        {
          File.Delete(fileName);
          break;
        }
        catch (IOException ee)
        {
          Thread.Sleep(1000); // wait 1 seconde
          retryCount++;
          if (retryCount == 10)
          {
            throw ee;
          }
        }
      }
    }
  }
}
