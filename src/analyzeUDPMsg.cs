/*
 * Parses a gateway reply's JSON and prints one console line for it; each method reads mac plus the
 * fields of its own reply type from the root object.
 */
using System;
using System.Text.Json;

namespace GatewayIPTool
{
    internal class analyzeUDPMsg
    {
        public static void SearchReply(string json)
        {
            var r = JsonDocument.Parse(json).RootElement;
            // Parse throws on text that is not JSON and GetProperty throws on a missing field, so
            // a bad reply leaves before anything is written.
            Console.WriteLine("Gateway " + r.GetProperty("mac") + " ip " + r.GetProperty("ip") + " mask " + r.GetProperty("mask") + " gateway " + r.GetProperty("gateway"));
        }

        public static void GwSetReply(string json)
        {
            var r = JsonDocument.Parse(json).RootElement;
            Console.WriteLine("Gateway " + r.GetProperty("mac") + " set: " + r.GetProperty("result"));
        }

        public static void RebootReply(string json)
        {
            var r = JsonDocument.Parse(json).RootElement;
            Console.WriteLine("Gateway " + r.GetProperty("mac") + " reboot: " + r.GetProperty("result"));
        }
    }
}
