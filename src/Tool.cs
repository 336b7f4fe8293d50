/*
 * Discovers gateways by UDP broadcast on each usable IPv4 interface and routes their replies.
 * startUdp or startOneUdp binds one UdpClient per interface address and shares it between a
 * receive thread and the sender. Received text is printed and passed to analyzeUDPMsg by the topic
 * it contains. All loops run until stopUdp sets isStop and bumps stops, which each thread compares
 * with the value it saw at start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GatewayIPTool
{
    internal class Tool
    {
        /// <summary>
        /// Keeps interfaces that are up, not receive-only, multicast-capable and not loopback, and
        /// takes only the first IPv4 unicast address of each; with no match it returns an empty
        /// array.
        /// </summary>
        public static string[] GetAvailableIps()
        {
            var availableIps = new List<string>();
            var interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (var i in interfaces)
            {
                if (!i.IsReceiveOnly && i.OperationalStatus == OperationalStatus.Up && i.SupportsMulticast && (i.NetworkInterfaceType != NetworkInterfaceType.Loopback))
                {
                    var properties = i.GetIPProperties();
                    foreach (var j in properties.UnicastAddresses)
                    {
                        if (j.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            availableIps.Add(j.Address.ToString());
                            break;
                        }
                    }
                }
            }
            return availableIps.ToArray();

        }

        private static volatile bool isStop = false;
        private static volatile int stops = 0; // a thread ends at the first stopUdp after it started, even if a new start clears isStop
        private static int remotePort = 9528; //Port

        /// <summary>
        /// Broadcasts info to port 9528 num times and sleeps one second after every send, including
        /// the last, so num = 3 blocks about three seconds and num &lt;= 0 sends nothing. A failed
        /// send is swallowed but still counts.
        /// </summary>
        public static void UdpSend(object o, string info, int num)
        {
            int i = 0;
            int started = stops;
            while (!isStop && started == stops)
            {
                if (i >= num)
                {
                    break;
                }
                try
                {
                    IPEndPoint remoteEP = new IPEndPoint(IPAddress.Broadcast, remotePort);
                    byte[] byteData = Encoding.UTF8.GetBytes(info);

                    UdpClient udp = o as UdpClient;
                    udp.Send(byteData, byteData.Length, remoteEP);
                }
                catch
                {
                }
                i++;
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// The 1000 ms ReceiveTimeout set by the start methods makes Receive throw about once a
        /// second when idle. The empty catch turns that into a recheck of the stop flags, so
        /// without the timeout the thread could block forever after stopUdp.
        /// </summary>
        public static void RecvThread(object o)
        {
            UdpClient udp = o as UdpClient;
            IPEndPoint remoteEP = new IPEndPoint(IPAddress.Broadcast, 0);
            int started = stops;
            while (!isStop && started == stops)
            {
                try
                {
                    byte[] byteData = udp.Receive(ref remoteEP);
                    string json = Encoding.UTF8.GetString(byteData);
                    Console.WriteLine(json);
                    // Tested in this order, so a message with both the search and a reply topic
                    // goes to SearchReply only. Text matching no topic is only printed.
                    if (json.IndexOf("LMGateway/search") > -1)
                    {
                        analyzeUDPMsg.SearchReply(json);
                    }
                    else if (json.IndexOf("LMGateway/gwsetReply") > -1)
                    {
                        analyzeUDPMsg.GwSetReply(json);
                    }
                    else if (json.IndexOf("LMGateway/rebootReply") > -1)
                    {
                        analyzeUDPMsg.RebootReply(json);
                    }

                }
                catch (Exception)
                {

                }
            }
        }

        public static void startUdp(string msg, int num)
        {
            isStop = false;
            var hosts = GetAvailableIps();
            foreach (var h in hosts)
            {
                try
                {
                    IPAddress ipv4;
                    IPAddress.TryParse(h, out ipv4);
                    UdpClient UDPsend = new UdpClient(new IPEndPoint(ipv4, 0));
                    UDPsend.Client.ReceiveTimeout = 1000;
                    Thread recThread = new Thread(new ParameterizedThreadStart(RecvThread));
                    recThread.IsBackground = true;
                    recThread.Start(UDPsend);

                    // Unlike the receive thread, this thread is not background, so the process
                    // stays alive until it finishes its num sends or sees stopUdp.
                    Thread sendThread = new Thread(new ThreadStart(() =>
                    {
                        UdpSend(UDPsend, msg, num);
                    }));
                    sendThread.Start();
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Threads see this only at their next loop check, after up to a one-second sleep or
        /// Receive timeout.
        /// </summary>
        public static void stopUdp()
        {
            isStop = true;
            stops++;
        }

        public static void startOneUdp(string msg)
        {
            isStop = false;
            var hosts = GetAvailableIps();
            foreach (var h in hosts)
            {
                try
                {
                    IPAddress ipv4;
                    IPAddress.TryParse(h, out ipv4);
                    UdpClient UDPsend = new UdpClient(new IPEndPoint(ipv4, 0));
                    UDPsend.Client.ReceiveTimeout = 1000;
                    Thread recThread = new Thread(new ParameterizedThreadStart(RecvThread));
                    recThread.IsBackground = true;
                    recThread.Start(UDPsend);
                    // Runs on the caller's thread, which then sleeps one second, so this call
                    // blocks about one second per interface. The receive thread keeps listening
                    // until stopUdp.
                    UdpSend(UDPsend, msg, 1);
                }
                catch
                {

                }
            }
        }

        public class CustomData
        {
            public string AdditionalInfo { get; set; }
        };
    }
}
