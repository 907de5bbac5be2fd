/*
 * Tests SocketClient over real TCP on the loopback interface. Each test opens a TcpListener on a
 * port the system picks and, except the last, starts a background peer that sends back what it
 * reads in reverse order. The client is driven only through its events and its
 * SendEvent/ReceiveEvent buffers. Handlers store results in locals, and WaitFor polls those locals
 * from the test thread. The order a test needs is: connect, then set the buffers and post a
 * receive, then send. The last test connects to a port whose listener has already stopped and
 * expects a refused connection.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityPluginForWindowsPhone;
using Xunit;

namespace Game.Tests
{
    public class SocketClientTests
    {
        /// <summary>
        /// Polls the condition every 10 ms and fails the test through Assert once 5 seconds pass
        /// without it becoming true.
        /// </summary>
        static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(5);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(10);
            }
        }

        /// <summary>The peer: accepts one client, reads count bytes and writes them back reversed.</summary>
        static Thread Echo(TcpListener listener, int count)
        {
            // Reads exactly count bytes, looping because one Read may return fewer, then writes
            // them back reversed. The 200 ms sleep keeps the connection open after the write,
            // before the using block disposes it.
            Thread echo = new Thread(() =>
            {
                using (TcpClient peer = listener.AcceptTcpClient())
                {
                    NetworkStream stream = peer.GetStream();
                    byte[] buffer = new byte[count];
                    int read = 0;
                    while (read < count) read += stream.Read(buffer, read, count - read);
                    Array.Reverse(buffer);
                    stream.Write(buffer, 0, count);
                    Thread.Sleep(200);
                }
            });
            // As a background thread, the peer does not keep the test process alive if it is still
            // blocked in Accept or Read.
            echo.IsBackground = true;
            echo.Start();
            return echo;
        }

        [Fact]
        public void ConnectsSendsAndReceivesOverLoopback()
        {
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint
            // after Start.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Thread echo = Echo(listener, 3);

            SocketClient client = new SocketClient();
            bool connected = false;
            byte[] received = null;
            int sent = 0;
            client.OnConnect += ok => connected = ok;
            client.OnSend += n => sent = n;
            // Copies only count bytes from offset, since buffer is the client's whole 16-byte
            // receive buffer.
            client.OnReceive += (buffer, offset, count) => { received = new byte[count]; Array.Copy(buffer, offset, received, 0, count); };
            client.Connect("127.0.0.1", port);
            // SendEvent must exist before its buffer can be set, so the wait covers both the
            // connect result and the event.
            WaitFor(() => connected && client.SendEvent != null);

            // The receive is posted before the send, so a pending read is in place when the reply
            // arrives. Its 16 bytes leave room for the 3-byte answer.
            client.ReceiveEvent.SetBuffer(new byte[16], 0, 16);
            client.ReceiveAsync();
            client.SendEvent.SetBuffer(new byte[] { 1, 2, 3 }, 0, 3);
            client.SendAsync();

            WaitFor(() => received != null);
            Assert.Equal(3, sent);
            // The bytes 1, 2, 3 come back as 3, 2, 1 after the peer's Array.Reverse.
            Assert.Equal(new byte[] { 3, 2, 1 }, received);
            client.Close();
            echo.Join();
            listener.Stop();
        }

        [Fact]
        public void AConnectListenerCanStartReceivingAndSendingInsideOnConnect()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Thread echo = Echo(listener, 2);

            SocketClient client = new SocketClient();
            Exception thrown = null;
            byte[] received = null;
            client.OnConnect += ok =>
            {
                // Exceptions from the calls made inside the handler are kept in thrown, so the
                // test can assert there were none instead of losing them in the callback.
                try
                {
                    client.ReceiveEvent.SetBuffer(new byte[16], 0, 16);
                    client.ReceiveAsync();
                    client.SendEvent.SetBuffer(new byte[] { 7, 9 }, 0, 2);
                    client.SendAsync();
                }
                catch (Exception e)
                {
                    thrown = e;
                }
            };
            client.OnReceive += (buffer, offset, count) => { received = new byte[count]; Array.Copy(buffer, offset, received, 0, count); };
            client.Connect("127.0.0.1", port);

            WaitFor(() => received != null || thrown != null);
            Assert.Null(thrown);
            // The peer reverses 7, 9, so 9, 7 arrives.
            Assert.Equal(new byte[] { 9, 7 }, received);
            client.Close();
            echo.Join();
            listener.Stop();
        }

        [Fact]
        public void RefusedPortReportsConnectionRefused()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopping the listener leaves a port number that nothing listens on.
            listener.Stop();

            SocketClient client = new SocketClient();
            bool? connected = null;
            SocketClientError? error = null;
            client.OnConnect += ok => connected = ok;
            client.OnError += e => error = e;
            client.Connect("127.0.0.1", port);

            WaitFor(() => error.HasValue);
            // connected starts as null, so this assertion needs OnConnect to have actually
            // reported false.
            Assert.False(connected);
            Assert.Equal(SocketClientError.ConnectionRefused, error);
        }
    }
}
