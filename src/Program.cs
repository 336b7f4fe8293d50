/*
 * Runs a console loop that turns each typed command into a JSON message with a topic and hands it
 * to Tool; the word count and first word pick the command, and other input prints the command
 * list.
 */
using System;
using System.Text.Json;

namespace GatewayIPTool
{
    internal class Program
    {
        public static void Main()
        {
            string line;
            while ((line = Console.ReadLine()) != null && line != "quit")
            {
                // Empty entries are removed, so repeated spaces do not change the word count; a
                // set or reboot with too few words prints the list.
                var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 1 && w[0] == "search")
                    Tool.startUdp(JsonSerializer.Serialize(new { topic = "LMGateway/search" }), 3);
                else if (w.Length == 1 && w[0] == "stop")
                    Tool.stopUdp();
                else if (w.Length == 5 && w[0] == "set")
                    Tool.startOneUdp(JsonSerializer.Serialize(new { topic = "LMGateway/gwset", mac = w[1], ip = w[2], mask = w[3], gateway = w[4] }));
                else if (w.Length == 2 && w[0] == "reboot")
                    Tool.startOneUdp(JsonSerializer.Serialize(new { topic = "LMGateway/reboot", mac = w[1] }));
                else
                    Console.WriteLine("Commands: search | stop | set <mac> <ip> <mask> <gateway> | reboot <mac> | quit");
            }
        }
    }
}
