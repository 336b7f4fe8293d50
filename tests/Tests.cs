/*
 * Tests the receive thread, the broadcast sender and the command loop using redirected console
 * streams and real UDP packets. The receive test reads printed lines after a one-second wait. The
 * send test listens on port 9528 with a receive timeout, so a SocketException shows that no
 * further packet came.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using GatewayIPTool;
using Xunit;

public class Tests
{
    [Fact]
    public void RecvThreadPrintsEachReplyAndDropsBadOne()
    {
        var output = new StringWriter();
        Console.SetOut(output);
        var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        // The UdpClient is passed as the thread start argument, and as a background thread it does
        // not keep the test process alive.
        new Thread(Tool.RecvThread) { IsBackground = true }.Start(udp);
        var sender = new UdpClient();
        // The first message begins like a search reply but is not JSON; the three later replies
        // must still print, so the bad one is dropped without ending the thread.
        foreach (var m in new[] {
            "LMGateway/searchReply, not JSON",
            "{\"topic\":\"LMGateway/searchReply\",\"mac\":\"00:11:22:33:44:01\",\"ip\":\"192.168.1.10\",\"mask\":\"255.255.255.0\",\"gateway\":\"192.168.1.1\"}",
            "{\"topic\":\"LMGateway/gwsetReply\",\"mac\":\"00:11:22:33:44:01\",\"result\":\"invalid address\"}",
            "{\"topic\":\"LMGateway/rebootReply\",\"mac\":\"00:11:22:33:44:02\",\"result\":\"ok\"}" })
        {
            var b = Encoding.UTF8.GetBytes(m);
            sender.Send(b, b.Length, (IPEndPoint)udp.Client.LocalEndPoint);
        }
        Thread.Sleep(1000);
        var text = output.ToString();
        Assert.Contains("Gateway 00:11:22:33:44:01 ip 192.168.1.10 mask 255.255.255.0 gateway 192.168.1.1\n", text);
        Assert.Contains("Gateway 00:11:22:33:44:01 set: invalid address\n", text);
        Assert.Contains("Gateway 00:11:22:33:44:02 reboot: ok\n", text);
    }

    [Fact]
    public void UdpSendBroadcastsNumTimes()
    {
        var listener = new UdpClient();
        listener.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        listener.Client.Bind(new IPEndPoint(IPAddress.Any, 9528));
        listener.Client.ReceiveTimeout = 1500;
        Tool.UdpSend(new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)), "hello", 2);
        var from = new IPEndPoint(IPAddress.Any, 0);
        Assert.Equal("hello", Encoding.UTF8.GetString(listener.Receive(ref from)));
        Assert.Equal("hello", Encoding.UTF8.GetString(listener.Receive(ref from)));
        // With a count of 2, a third receive must run into the 1500 ms timeout, which raises
        // SocketException.
        Assert.Throws<SocketException>(() => listener.Receive(ref from));

        // a stop, then a new start (which clears isStop) while the old sender sleeps: the old one sends no more
        new Thread(() => Tool.UdpSend(new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)), "old", 3)).Start();
        Assert.Equal("old", Encoding.UTF8.GetString(listener.Receive(ref from)));
        Tool.stopUdp();
        typeof(Tool).GetField("isStop", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Assert.Throws<SocketException>(() => listener.Receive(ref from));
    }

    [Fact]
    public void ShortCommandPrintsCommandListOnly()
    {
        var output = new StringWriter();
        Console.SetOut(output);
        // Each line has too few words for its command, so Main prints the command list twice and
        // returns when input runs out.
        Console.SetIn(new StringReader("set 00:11:22:33:44:01 10.9.0.50\nreboot\n"));
        Program.Main();
        var list = "Commands: search | stop | set <mac> <ip> <mask> <gateway> | reboot <mac> | quit\n";
        Assert.Equal(list + list, output.ToString());
    }
}
