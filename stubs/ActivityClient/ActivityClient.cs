// Stand-in for the client program that produces the activity MCActivity shows (not in this
// repository): it publishes one ActivityLog over TCP at the URL that MCActivity.exe.config names,
// and writes into it the events read from standard input, one a line:
//   state connecting|connected|disconnecting|disconnected
//   command <text>          (an empty text clears it)
//   rate <text>
//   begin <task>|<process>|<step>
//   end <task>
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Xml;
using MCActivity;

static class ActivityClient
{
    static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: ActivityClient.exe <path to MCActivity.exe.config>");
            return 2;
        }
        var config = new XmlDocument();
        config.Load(args[0]);
        var uri = new Uri(((XmlElement)config.SelectSingleNode("//system.runtime.remoting//wellknown")).GetAttribute("url"));

        var log = new ActivityLog();
        ChannelServices.RegisterChannel(new TcpChannel(new Hashtable { ["port"] = uri.Port, ["name"] = "activity" }, null, null), false);
        RemotingServices.Marshal(log, uri.AbsolutePath.TrimStart('/'));
        Console.WriteLine("ActivityLog published at " + uri);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1);
            string[] parts = rest.Split('|');
            switch (verb)
            {
                case "state":
                    log.State = (ActivityState)Enum.Parse(typeof(ActivityState), rest, true);
                    break;
                case "command":
                    log.Command = rest;
                    break;
                case "rate":
                    log.Rate = rest;
                    break;
                case "begin":
                    log.BeginTask(parts[0], parts.Length > 1 ? parts[1] : "", parts.Length > 2 ? parts[2] : "");
                    break;
                case "end":
                    log.EndTask(rest);
                    break;
                default:
                    Console.Error.WriteLine("unknown event: " + line);
                    break;
            }
        }
        return 0;
    }
}
