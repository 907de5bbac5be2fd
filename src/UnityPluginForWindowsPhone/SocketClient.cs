/*
 * Wraps an IPv4 TCP socket in the SocketAsyncEventArgs pattern and turns completions into the
 * OnConnect, OnReceive, OnSend and OnError events. Connect must succeed before any send or
 * receive, because the receive and send event args are created only on that path. Each operation
 * checks whether it finished synchronously and, if so, calls its completion handler directly.
 * Events may therefore run on the caller's thread or on a pool thread. Callers attach byte arrays
 * through the exposed event args; the offset-and-count overloads then choose a window in them.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace UnityPluginForWindowsPhone
{
	public class SocketClient
	{
		private Socket mSocket;
		
		private SocketAsyncEventArgs mReceiveEvent, mSendEvent;
		
		/// <summary>
		/// Each event starts with an empty handler, so raising it needs no null check.
		/// </summary>
		public event Action<bool> OnConnect = (a) => { };
		
		public event Action<byte[], int, int> OnReceive = (a, b, c) => { };
		
		public event Action<int> OnSend = (a) => { };
		
		public event Action<SocketClientError> OnError = (a) => { };
		
		public SocketClient()
		{
		}
		
		public SocketAsyncEventArgs ReceiveEvent
		{
			get { return mReceiveEvent; }
		}
		
		public SocketAsyncEventArgs SendEvent
		{
			get { return mSendEvent; }
		}
		
		public void Connect(string ip, int port)
		{
			// NoDelay disables Nagle's algorithm, so small writes go out without waiting to be
			// coalesced.
			mSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			mSocket.NoDelay = true;
			SocketAsyncEventArgs e = new SocketAsyncEventArgs();
			// IPAddress.Parse accepts only a numeric address; a host name throws FormatException.
			e.RemoteEndPoint = new IPEndPoint(IPAddress.Parse(ip), port);
			e.Completed += OnConnectAsync;
			// As with receive and send, a synchronous completion raises no Completed event.
			if (!mSocket.ConnectAsync(e))
			{
				OnConnectAsync(null, e);
			}
		}
		
		public void ReceiveAsync()
		{
			if (!mSocket.ReceiveAsync(mReceiveEvent))
			{
				OnReceiveAsync(null, mReceiveEvent);
			}
		}
		
		public void ReceiveAsync(int offset, int count)
		{
			// Moves the window over the byte array already attached through ReceiveEvent; the
			// receive then fills at most count bytes starting at offset.
			mReceiveEvent.SetBuffer(offset, count);
			if (!mSocket.ReceiveAsync(mReceiveEvent))
			{
				OnReceiveAsync(null, mReceiveEvent);
			}
		}

		public void SendAsync()
		{
			if (!mSocket.SendAsync(mSendEvent))
			{
				OnSendAsync(null, mSendEvent);
			}
		}

		public void SendAsync(int offset, int count)
		{
			mSendEvent.SetBuffer(offset, count);
			if (!mSocket.SendAsync(mSendEvent))
			{
				OnSendAsync(null, mSendEvent);
			}
		}

		private void OnConnectAsync(object sender, SocketAsyncEventArgs e)
		{
			if (e.SocketError == SocketError.Success)
			{
				// The event args are created before OnConnect fires, so a listener may start
				// receiving and sending inside OnConnect.
				mReceiveEvent = new SocketAsyncEventArgs();
				mReceiveEvent.RemoteEndPoint = mSocket.RemoteEndPoint;
				mReceiveEvent.Completed += OnReceiveAsync;

				mSendEvent = new SocketAsyncEventArgs();
				mSendEvent.RemoteEndPoint = mSocket.RemoteEndPoint;
				mSendEvent.Completed += OnSendAsync;

				OnConnect(true);
			}
			else
			{
				// OnConnect(false) fires before OnError, so connect listeners learn of the failure
				// before the error code arrives.
				OnConnect(false);
				OnError((SocketClientError)e.SocketError);
			}
		}
		
		private void OnReceiveAsync(object sender, SocketAsyncEventArgs e)
		{
			// A zero-byte receive is how TCP signals that the peer closed, so it is reported as
			// ConnectionReset whatever SocketError holds.
			if (e.BytesTransferred > 0)
			{
				if (e.SocketError == SocketError.Success)
				{
					OnReceive(e.Buffer, e.Offset, e.BytesTransferred);
				}
				else
				{
					OnError((SocketClientError)e.SocketError);
				}
			}
			else
			{
				OnError(SocketClientError.ConnectionReset);
			}
		}
		
		private void OnSendAsync(object sender, SocketAsyncEventArgs e)
		{
			// A send that moved zero bytes raises no event at all.
			if (e.BytesTransferred > 0)
			{
				if (e.SocketError == SocketError.Success)
				{
					OnSend(e.BytesTransferred);
				}
				else
				{
					OnError((SocketClientError)e.SocketError);
				}
			}
		}
		
		public void Close()
		{
			// Shutdown throws on an unconnected socket, so it runs only while connected. Close
			// then releases the socket, and the field is cleared until the next Connect.
			if (mSocket.Connected)
			{
				mSocket.Shutdown(SocketShutdown.Both);
			}
			mSocket.Close();
			mSocket = null;
		}
	}
}
