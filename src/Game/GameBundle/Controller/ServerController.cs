/*
 * Drives the client side of the game server connection: an HTTP login (password or Facebook)
 * returns an account id and auth password, which open a socket whose first reply is parsed by
 * OnActive. After that reply come channel and character commands, then in-game packets. Outgoing
 * commands are queued in mSendBuffer after Request reserves space, and incoming bytes gather in
 * mRecvBuffer and go to whichever parser mOnParse holds. Socket callbacks only record results
 * under locks, and OnSocketConnect, OnSocketError and OnSocketTransfer, run through AddOnUpdate,
 * act on them. Disconnect clears connection state and resets the shared resource services.
 */
namespace Game.GameBundle.Controller
{
    using Game.GameBundle.Network;
    using Game.GameBundle.UI;
    using UnityEngine;
    using System.Collections;
    using Libraries;
    using System;
    using System.Collections.Generic;
    using Game.GameBundle.DataModel;
    using System.Linq;
    using Facebook.Unity;

public class ServerController : BaseGame.BaseController
{
    /// <summary>
    /// Commands are written as Int16 ids equal to these implicit values (CHANNEL_LIST 0 through
    /// DELETE_PLAYER 12), so reordering or inserting members changes the wire ids; MAX (13) sizes
    /// the channel packet table.
    /// </summary>
    private enum ServerCommand
    {
        CHANNEL_LIST,
        CHANNEL_JOIN,
        CHANNEL_LEAVE,
        PLAYER_SLOT_AMOUNT,
        PLAYER_LIST,
        LOAD_PLAYER_INFO,
        LOAD_PLAYER_LIST,
        UNLOCK_PLAYER_SLOT,
        LOAD_PLAYER_SLOT,
        LOAD_APPEARANCE_DEFAULTS,
        LOAD_APPEARANCE_COLOR,
        CREATE_PLAYER,
        DELETE_PLAYER,
        MAX,
    };

    // Network
    private DataBuffer mRecvBuffer;
    /// <summary>
    /// Outgoing commands accumulate here; Request grows it in 4096-byte steps and OnSend drops the
    /// bytes the socket reports as sent.
    /// </summary>
    private DataBuffer mSendBuffer;
    private UnityPluginForWindowsPhone.SocketClient mSocket;
    private readonly object mConnectLock = new object();
    /// <summary>
    /// 0 while a connect is pending, 1 after success, 2 after failure; written by the OnConnect
    /// callback and consumed by OnSocketConnect.
    /// </summary>
    private int mConnecteState = 0;
    private bool mConnected = false;
    private readonly object mReceiveLock = new object();
	private readonly object mSendLock = new object();
	private readonly object mSocketErrorLock = new object();
	private bool mSocketError = false;
    /// <summary>
    /// True while OnSocketTransfer is registered for updates; SetTransfer keeps the two in step.
    /// </summary>
    private bool mIsTransfer = false;
    /// <summary>
    /// -1 means no channel is joined; OnJoinChannel sets it on success and Disconnect resets it.
    /// </summary>
    private int mChannel = -1;
	private UnityPluginForWindowsPhone.SocketClientError mSocketErrorFlag;
    /// <summary>
    /// The current parser for received bytes: OnActive after connecting, then the channel table's
    /// Parse, then the in-game table's Parse once a channel is joined.
    /// </summary>
    private Action<DataBuffer> mOnParse;
    private PacketManager mChannelPacketManager;
    private PacketManager mPacketManager;
    /// <summary>
    /// True once the handshake reply reported mode 0.
    /// </summary>
    private bool mIsActive = false;
    private int mChannelMax;
    private int mPlayerMax;
    private int[] mChannelOnline;
    private int mAccountId;
    private string mPassword;
    /// <summary>
    /// Receive state: a positive value is a completed read not yet parsed, 0 is idle, -1 is a read
    /// in flight, and -2 means reading is paused because the parser stopped running; ParseState
    /// resumes from -2.
    /// </summary>
    private int mReceiveBytes = 0;
    /// <summary>
    /// Send state: a positive value is the bytes the last send finished, 0 is idle, and -1 is a
    /// send in flight.
    /// </summary>
    private int mSendBytes = 0;
	private List<string> perms = new List<string>(){"public_profile", "email", "user_friends"};
    private PacketEvent mPacketEvent;

    public ServerController(BaseGame.IBundle bd)
        : base(bd)
    {
    }

    public override void OnInit()
    {
        // The receive buffer starts at 8192 bytes and the send buffer at 4096; Request may resize
        // the send buffer later.
        this.mRecvBuffer = new DataBuffer(256 * 32);
        this.mSendBuffer = new DataBuffer(256 * 16);

        this.mConnected = false;
		this.mSocketError = false;
        this.mIsTransfer = false;

        // The in-game packet table has 250 entries and is handed to the bundle through
        // BIND_PACKET, so its handlers are registered outside this class.
        this.mPacketManager = new PacketManager(250);

        this.mBundle.Dispatch((int)BaseGame.CommandName.BIND_PACKET, this.mPacketManager);

        this.mChannelPacketManager = new PacketManager((int)ServerCommand.MAX);
        // The second argument matches the fixed byte count each handler reads, e.g. 66 for
        // CHANNEL_JOIN = 1+1+2+2+60 and 4 for the Int32 slot amount; entries given 0 either read
        // nothing or check lengths themselves.
        this.mChannelPacketManager.AddPacket((int)ServerCommand.CHANNEL_LIST, 0, this.OnListChannel);
        this.mChannelPacketManager.AddPacket((int)ServerCommand.CHANNEL_JOIN, 66, this.OnJoinChannel);
        this.mChannelPacketManager.AddPacket((int)ServerCommand.CHANNEL_LEAVE, 0, this.OnLeaveChannel);
        this.mChannelPacketManager.AddPacket((int)ServerCommand.PLAYER_SLOT_AMOUNT, 4, this.OnPlayerSlotAmount);
        this.mChannelPacketManager.AddPacket((int)ServerCommand.LOAD_PLAYER_INFO, 0, this.OnLoadPlayerInfo);
        this.mChannelPacketManager.AddPacket((int)ServerCommand.LOAD_PLAYER_LIST, 7, this.OnPlayerList);
        this.mChannelPacketManager.AddPacket((int)ServerCommand.LOAD_PLAYER_SLOT, 0, this.OnLoadPlayerSlot);
        this.mChannelPacketManager.AddPacket((int)ServerCommand.LOAD_APPEARANCE_DEFAULTS, 0, this.OnLoadAppearanceDefault);
        this.mChannelPacketManager.AddPacket((int)ServerCommand.LOAD_APPEARANCE_COLOR, 0, this.OnLoadAppearanceColor);
        this.mChannelPacketManager.AddPacket((int)ServerCommand.CREATE_PLAYER, 1, this.OnCreatePlayer);
        this.mChannelPacketManager.AddPacket((int)ServerCommand.DELETE_PLAYER, 3, this.OnDeletePlayer);
        this.mChannelPacketManager.AddPacket((int)ServerCommand.UNLOCK_PLAYER_SLOT, 6, this.OnUnlockPlayerSlot);

        this.mPacketEvent = new PacketEvent();
    }

    public PacketEvent GetPacketEvent()
    {
        return this.mPacketEvent;
    }

    public PacketBinder CreateBinder()
    {
        return new PacketBinder(this.mPacketEvent);
    }

    public override void OnDestroy()
    {
		// LOGIN is dispatched before Disconnect because Disconnect resets mIsActive and mChannel,
		// which this dispatch reports; the last argument is true here and false from Logout and
		// from a connection reset.
		this.mBundle.Dispatch((int)BaseGame.CommandName.LOGIN, false, this.mIsActive, this.mChannel != -1, true);
		this.Disconnect();
    }

    private void OnSocketError()
    {
        // Connect registers this as an update handler; it returns early until the OnError callback
        // sets mSocketError.
        lock (this.mSocketErrorLock)
        {
            if (!this.mSocketError)
            {
                return;
            }

			switch (this.mSocketErrorFlag)
			{
			case UnityPluginForWindowsPhone.SocketClientError.ConnectionReset:
				// A reset reports the lost session (second argument true) together with the active
				// and in-channel state, then tears the connection down.
				this.mBundle.Dispatch((int)BaseGame.CommandName.LOGIN, true, this.mIsActive, this.mChannel != -1, false);
				this.Disconnect();
				break;
			case UnityPluginForWindowsPhone.SocketClientError.ConnectionRefused:
                this.mBundle.Dispatch((int)BaseGame.CommandName.CONNECT, false, "ไม่สามารถเชื่อมต่อกับเซิฟเวอร์ได้");
				break;
			default:
                break;
			}
			
			// After any error, including kinds the switch ignores, the handler unregisters itself
			// and clears the flag; Connect registers it again for the next socket.
			this.RemoveOnUpdate(OnSocketError);
            this.mSocketError = false;
        }
    }

    /// <summary>
    /// Resumes parsing on demand: it marks the in-game table running, parses what is already
    /// buffered, and posts the next read only if the parser left Running set. It does not change
    /// mReceiveBytes.
    /// </summary>
    public void ParseNext()
    {
        this.mPacketManager.Running = true;
        this.mOnParse(this.mRecvBuffer);

        if (this.mPacketManager.Running)
        {
            this.mSocket.ReceiveAsync(this.mRecvBuffer.Size, this.mRecvBuffer.Free);
        }
    }

    /// <summary>
    /// Lets listeners pause and resume the in-game parser; resuming restarts reading only when
    /// OnReceive had parked the state at -2, so a read already in flight is not doubled.
    /// </summary>
    public void ParseState(bool state)
    {
        this.mPacketManager.Running = state;
        
        if (this.mPacketManager.Running && this.mReceiveBytes == -2)
        {
            this.mReceiveBytes = -1;
            this.mSocket.ReceiveAsync(this.mRecvBuffer.Size, this.mRecvBuffer.Free);
        }
    }

    /// <summary>
    /// Runs on each update while transfer is on; receiving is handled before sending.
    /// </summary>
    private void OnSocketTransfer()
    {
        this.OnReceive();
        this.OnSend();
    }

    private void OnReceive()
    {
        // Example: a read of 120 bytes sets mReceiveBytes to 120. This grows Size by 120 and
        // parses. It then either posts the next read at Size into the Free tail (state -1) or
        // parks at -2 if a handler cleared Running.
        lock (this.mReceiveLock)
        {
            if (this.mReceiveBytes > 0)
            {
                this.mRecvBuffer.Size += this.mReceiveBytes;
                this.mOnParse(this.mRecvBuffer);

                if (this.mPacketManager.Running)
                {
                    this.mReceiveBytes = -1;
                    this.mSocket.ReceiveAsync(this.mRecvBuffer.Size, this.mRecvBuffer.Free);
                }
                else
                {
                    this.mReceiveBytes = -2;
                }
            }
            else if (this.mReceiveBytes == 0)
            {
                // State 0 is set by SetTransfer, so the first update after connecting posts the
                // first read.
                this.mReceiveBytes = -1;
                this.mSocket.ReceiveAsync(this.mRecvBuffer.Size, this.mRecvBuffer.Free);
            }
        }
    }

    private void OnSend()
    {
        lock (this.mSendLock)
        {
            // Example: with 30 bytes queued and a send reporting 30, Skip and Flush drop them. If
            // more was queued meanwhile, the remainder is sent at once; otherwise the state
            // returns to 0.
            if (this.mSendBytes > 0)
            {
                this.mSendBuffer.Skip(this.mSendBytes);
                this.mSendBuffer.Flush();

                if (this.mSendBuffer.Length > 0)
                {
                    this.mSendBytes = -1;
                    this.mSocket.SendAsync(this.mSendBuffer.Position, this.mSendBuffer.Length);
                }
                else
                {
                    this.mSendBytes = 0;
                }
            }
            else if (this.mSendBytes != -1 && this.mSendBuffer.Length > 0)
            {
                // A send starts only when none is in flight (-1) and something is queued, so at
                // most one SendAsync is outstanding.
                this.mSendBytes = -1;
                this.mSocket.SendAsync(this.mSendBuffer.Position, this.mSendBuffer.Length);
            }
        }
    }

    public void Connect(string ip, int port)
    {
        // Disconnect runs first so that an existing connection is closed and its state reset
        // before the new socket replaces it.
        this.Disconnect();

        this.mSocket = new UnityPluginForWindowsPhone.SocketClient();

        // The socket callbacks only store results under the matching locks; the update handlers
        // read them under the same locks and do the work.
        this.mSocket.OnConnect += (flag) =>
        {
            lock (this.mConnectLock)
            {
                this.mConnecteState = flag ? 1 : 2;
                this.mConnected = flag;
            }
        };

        this.mSocket.OnReceive += (data, offset, bytes) =>
        {
            lock (this.mReceiveLock)
            {
                this.mReceiveBytes = bytes;
            }
        };

        this.mSocket.OnSend += (bytes) =>
        {
            lock (this.mSendLock)
            {
                this.mSendBytes = bytes;
            }
        };

		this.mSocket.OnError += (flag) =>
		{
			lock (this.mSocketErrorLock)
			{
				this.mSocketError = true;
				this.mSocketErrorFlag = flag;
			}
		};

        // Cleared before connecting so that a state left by an earlier socket is not taken as this
        // attempt's result.
        this.mConnecteState = 0;

        this.AddOnUpdate(this.OnSocketConnect);
        this.AddOnUpdate(this.OnSocketError);

        this.mSocket.Connect(ip, port);
    }

    private void OnSocketConnect()
    {
        lock (this.mConnectLock)
        {
            // Runs once the callback has reported; it unregisters itself, and on failure it does
            // nothing further here.
            if (this.mConnecteState > 0)
            {
                this.mConnecteState = 0;
                this.RemoveOnUpdate(this.OnSocketConnect);

                if (this.mConnected)
                {
                    try
                    {
                        // Binds the socket's receive and send events to the whole backing arrays,
                        // so reads and sends are addressed by offsets into these buffers.
                        this.mSocket.ReceiveEvent.SetBuffer(this.mRecvBuffer.Buffer, 0, this.mRecvBuffer.Max);
                        this.mSocket.SendEvent.SetBuffer(this.mSendBuffer.Buffer, 0, this.mSendBuffer.Max);

                        // The first reply after connecting is the handshake, which OnActive
                        // parses.
                        this.mOnParse = this.OnActive;

                        this.mBundle.Dispatch((int)BaseGame.CommandName.CONNECT, true);
                        this.SetTransfer(true);
                        // Reserves 100 bytes for the credentials: the account id as text and the
                        // auth password, each written as a 50-byte field.
                        this.Request(100);

                        this.mSendBuffer.WriteUTF8Bytes(mAccountId.ToString(), 50);
                        this.mSendBuffer.WriteUTF8Bytes(mPassword, 50);
                    }
                    catch (Exception)
                    {
                        this.mBundle.Dispatch((int)BaseGame.CommandName.NOTICE, false, "มีปัญหาเกี่ยวกับการเชื่อมต่อ กรุณาลองใหม่อีกครั้ง");
                    }
                }
            }
            
        }
    }

    public void Disconnect()
    {
        // Only acts on a connected socket, so a second call, or a call before a connection
        // succeeds, does nothing.
        if (this.mConnected)
        {
            this.mConnected = false;
            this.SetTransfer(false);
            this.mIsActive = false;
            this.mChannel = -1;
            this.mRecvBuffer.Clear();
            this.mSendBuffer.Clear();
            this.mSocket.Close();
            this.mSocket = null;

            // Resets each resource service and asks Unity to unload assets that are no longer
            // referenced.
            Service.AppearanceResource.Instance.Reset();
            Service.EquipmentResource.Instance.Reset();
            Service.ItemResource.Instance.Reset();
            Service.MapResource.Instance.Reset();
            Service.SpineResource.Instance.Reset();
            Service.UIResource.Instance.Reset();
            Service.MMOResource.Instance.Reset();
            Service.SystemResource.Instance.Reset();
            Service.FurnitureResource.Instance.Reset();
            Service.BuildingResource.Instance.Reset();
            Service.MaterialResource.Instance.Reset();
            Service.EmotionResource.Instance.Reset();

            Resources.UnloadUnusedAssets();
        }
    }

    public DataBuffer GetBufferSender()
    {
        return this.mSendBuffer;
    }

    /// <summary>
    /// Ensures room for length more bytes. If the total would reach 32767, it calls OnSend first so
    /// completed bytes can be dropped or a send started. Growth example: Size 4000 plus 300 gives
    /// 4300, which exceeds Max 4096, so max steps from 4096 to 8192. Shrink example: with Max 8192
    /// and a total of 100, 400 is below 8192, so the buffer halves to 4096. It halves at most once
    /// per call.
    /// </summary>
    public void Request(int length)
    {
        int size = this.mSendBuffer.Size + length;
        int max = 0;

        if (size >= 32767)
        {
            this.OnSend();
            size = this.mSendBuffer.Size + length;
        }

        if (size > this.mSendBuffer.Max)
        {
            max = 256 * 16;

            for (; size > max; max += 256 * 16) ;
        }
        else if (this.mSendBuffer.Max >= 256 * 32 && size * 4 < this.mSendBuffer.Max)
        {
            max = this.mSendBuffer.Max / 2;
        }

        if (max > 0)
        {
            this.mSendBuffer.Resize(max);

        }
    }

    /// <summary>
    /// Password login over HTTP: an identifier containing "@" is sent with id_type 0 and anything
    /// else with id_type 1.
    /// </summary>
    public void Login(string username, string password)
    {
        var con = username.Contains("@") ? 0 : 1;
        WWWForm form = new WWWForm();
        form.AddField("version", "201506110003");
        form.AddField("email", username);
        form.AddField("password", password);
        form.AddField("id_type", con);

        this.AddHttpRequest("http://" + Service.SystemResource.Instance.GetConfigString("server") + "/skyroute/web/game/login/", new System.Action<WWW>((request) =>
        {
            if (!String.IsNullOrEmpty(request.error))
            {
                this.mBundle.Dispatch((int)BaseGame.CommandName.NOTICE, false, request.error);
                return;
            }

            Hashtable response = (Hashtable)Libraries.JSON.JsonDecode(request.text);
            // The decoded error number is cast from double to int; a null decode result is
            // reported with a fixed notice instead.
            int errorCode = response == null ? 0 : (int)(double)response["error"];
            if (response == null) {
                this.mBundle.Dispatch((int)BaseGame.CommandName.NOTICE, false, "ขณะนี้ปิดปรับปรุงเซิฟเวอร์ กรุณาลองใหม่ภายหลัง");
            } else if (errorCode > 0) {
                string message = (string)response["message"];
                this.mBundle.Dispatch((int)BaseGame.CommandName.NOTICE, false, message);
            } else {
                // On success it stores the account id and auth password that OnSocketConnect later
                // sends, then connects to the same configured server host on port 13000.
                this.mAccountId = (int)(double)response["account_id"];
                this.mPassword = (string)response["auth_password"];

                this.Connect(Service.SystemResource.Instance.GetConfigString("server"), 13000);
            }
        }), form, false);
    }

	/// <summary>
	/// Facebook login with the read permissions in perms; OnFBLogin continues with the user id.
	/// </summary>
	public void FBLogin() {
		FB.LogInWithReadPermissions(perms, OnFBLogin);
	}

    /// <summary>
    /// Shares a screenshot, first requesting publish_actions through a second login when the
    /// current token lacks it.
    /// </summary>
    public void CallFBLoginForPublish() {
        if (AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
        {
            Debug.Log("have publish actions");
			StartCoroutine(ShareScreenShot());
        }
        else
        {
            Debug.Log("no publish actions");
            var permissions = new List<string>() { "publish_actions" };
            FB.LogInWithPublishPermissions(permissions, OnFBSceenshot);
        }

    }

	void OnFBLogin(ILoginResult result) {
		if (FB.IsLoggedIn) {
			// AccessToken class will have session details
			var aToken = AccessToken.CurrentAccessToken;
			// Print current access token's User ID
			Debug.Log(aToken.UserId);
			// Print current access token's granted permissions
			foreach (string perm in aToken.Permissions) {
				Debug.Log(perm);
				DebugLogPanel.DebugShow (perm);
            }
			FBLoginConnect( aToken.UserId );
		} else {
			Debug.Log("User cancelled login");
		}
	}

    void OnFBSceenshot(ILoginResult result) {
        if (FB.IsLoggedIn) {
            // AccessToken class will have session details
            var aToken = AccessToken.CurrentAccessToken;
            // Print current access token's User ID
            Debug.Log(aToken.UserId);
            // Print current access token's granted permissions
            foreach (string perm in aToken.Permissions) {
                Debug.Log(perm);
                DebugLogPanel.DebugShow (perm);
            }
            StartCoroutine(ShareScreenShot());
        } else {
            Debug.Log("User cancelled login");
        }
    }

	/// <summary>
	/// Same server login as Login but keyed by Facebook id. A positive error code opens the
	/// alpha-code panel, and the code entered there goes to FBRegisterConnect, which calls back
	/// here on success.
	/// </summary>
	private void FBLoginConnect( string fbId ) {
		WWWForm form = new WWWForm();
		form.AddField("version", "201506110003");
		form.AddField("id_type", 1);
		form.AddField("fb_id", fbId);
		
		this.AddHttpRequest("http://" + Service.SystemResource.Instance.GetConfigString("server") + "/skyroute/web/game/login/", new System.Action<WWW>((request)=>
          {
			if (!String.IsNullOrEmpty(request.error))
			{
				Debug.Log("!String.IsNullOrEmpty(request.error)"+request.error);
				mBundle.Dispatch((int)BaseGame.CommandName.NOTICE, false, request.error);
				return;
			}
			Hashtable response = (Hashtable)Libraries.JSON.JsonDecode(request.text);
			int errorCode = response == null ? 0 : (int)(double)response["error"];
            if (response == null) {
				Debug.Log("response == null");
				mBundle.Dispatch((int)BaseGame.CommandName.NOTICE, false, "ขณะนี้ปิดปรับปรุงเซิฟเวอร์ กรุณาลองใหม่ภายหลัง");
			} else if (errorCode > 0) {
				Debug.Log("FB Registing...");
                AlphaTestPanel.OnShowAlphatest(( pevt, pargs ) => {
                    string _output = (string) pargs[0];
                    FBRegisterConnect( fbId, _output );
                });
			} else {
				mAccountId = (int)(double)response["account_id"];
	            mPassword = (string)response["auth_password"];

				this.Connect(Service.SystemResource.Instance.GetConfigString("server"), 13000);
				Debug.Log("FB Connecting...");
			}
		}), form, false);
	}

	private void FBRegisterConnect( string fbId, string alphaCode ) {
		WWWForm form = new WWWForm();
        form.AddField("fb_id", fbId);
		form.AddField("alpha_code", alphaCode);
        // The panel is cleared before the request; on success it is hidden and the login is
        // retried through FBLoginConnect.
        AlphaTestPanel.Clear();
		this.AddHttpRequest("http://" + Service.SystemResource.Instance.GetConfigString("server") + "/skyroute/web/game/registerfb/", new System.Action<WWW>((request)=>
          {
			if (!String.IsNullOrEmpty(request.error))
			{
				Debug.Log("!String.IsNullOrEmpty(request.error"+request.error);
				AlertPanel.AlertShow( 3, "ผิดพลาด", "ไม่สามารถเชื่อมต่อกับเซฟเวอร์ได้", true, false );
				return;
			}
			Hashtable response = (Hashtable)Libraries.JSON.JsonDecode(request.text);
			int errorCode = response == null ? 0 : (int)(double)response["error"];

			if (response == null) {
				Debug.Log("response == null");
				AlertPanel.AlertShow( 3, "ผิดพลาด", "ไม่สามารถเชื่อมต่อกับเซฟเวอร์ได้", true, false );
			} else {
				Debug.Log("errorCode : " + errorCode);
				// Unlike the login handlers, any non-zero code counts as failure here, including
				// negative ones.
				if (errorCode != 0) {
					Debug.Log("errorCode != 0"+ (string)response["message"]);
					AlertPanel.AlertShow( 3, "ผิดพลาด", (string)response["message"], true, false );
				} else {
					Debug.Log ("FB Register");
					AlphaTestPanel.AlphaTestHide();
					FBLoginConnect( fbId );
				}
			}
			
		}), form, true);
	}
	
	/// <summary>
	/// Requests the user's first name, last name and email from the Graph API; the callback only
	/// logs them.
	/// </summary>
	private void FetchFBProfile() {
		FB.API("/me?fields=first_name,last_name,email", HttpMethod.GET, FetchProfileCallback, new Dictionary<string, string>() );
	}
	
	private void FetchProfileCallback( IGraphResult result ) {
		Debug.Log( result.RawResult );
		var dict = (Dictionary<string, object>)result.ResultDictionary;
		Debug.Log("Profile: first name: " + dict["first_name"]);
		Debug.Log("Profile: last name: " + dict["last_name"]);
		Debug.Log("Profile: id: " + dict["id"]);
	}

	public IEnumerator ShareScreenShot() 
	{
		// Waits until the frame has finished rendering so that ReadPixels captures the complete
		// screen.
		yield return new WaitForEndOfFrame();
		int width = Screen.width;
		int height = Screen.height;
		// An RGB24 texture without mipmaps receives the whole screen, which is encoded as a PNG
		// and uploaded to me/photos.
		Texture2D tex = new Texture2D( width, height, TextureFormat.RGB24, false );
		tex.ReadPixels( new Rect( 0, 0, width, height), 0, 0);
		tex.Apply();
		
		byte[] screenshot = tex.EncodeToPNG();
		
		var wwwForm = new WWWForm();
		wwwForm.AddBinaryData( "image", screenshot, "Screenshot.png" );
		FB.API("me/photos", HttpMethod.POST, APICallback, wwwForm );
	}
	
	private void APICallback( IGraphResult result ) {
		Debug.Log("Share Success");
	}

    /// <summary>
    /// Same LOGIN dispatch as OnDestroy but with the last argument false, sent before Disconnect
    /// resets the state it reports.
    /// </summary>
    public void Logout()
    {
        this.mBundle.Dispatch((int)BaseGame.CommandName.LOGIN, false, this.mIsActive, this.mChannel != -1, false);
        this.Disconnect();
    }

    /// <summary>
    /// Switches parsing to the channel command table and empties both buffers, dropping unparsed
    /// input and unsent commands.
    /// </summary>
    public void SetOnChannel()
    {
        this.mOnParse = this.mChannelPacketManager.Parse;
        this.mRecvBuffer.Clear();
        this.mSendBuffer.Clear();
    }

    /// <summary>
    /// Sends CHANNEL_LEAVE and dispatches TOKEN_CLEAR immediately, without waiting for the reply
    /// that OnLeaveChannel handles.
    /// </summary>
    public void LeaveChannel()
    {
        this.LeaveChannel(this.mChannel);
        this.mBundle.Dispatch((int)BaseGame.CommandName.TOKEN_CLEAR);
    }

    public int GetChannel()
    {
        return this.mChannel;
    }

    public int GetChannelMax()
    {
        return this.mChannelMax;
    }

    public int[] GetChannelOnline()
    {
        return this.mChannelOnline;
    }

    /// <summary>
    /// Adds or removes OnSocketTransfer only on a real change, so repeated calls never register it
    /// twice. Starting resets both states to 0, so the first update posts a read and sends any
    /// queued data.
    /// </summary>
    public void SetTransfer(bool state)
    {
        if (!this.mIsTransfer && state)
        {
            this.mReceiveBytes = 0;
            this.mSendBytes = 0;

            this.AddOnUpdate(this.OnSocketTransfer);
        }
        else if (this.mIsTransfer && !state)
        {
            this.RemoveOnUpdate(this.OnSocketTransfer);
        }

        this.mIsTransfer = state;
    }

    /// <summary>
    /// Each command reserves 2 bytes for its Int16 id plus its payload, then writes them; they go
    /// out on a later OnSend.
    /// </summary>
    public void ListChannel()
    {
        this.Request(2);
        this.mSendBuffer.WriteInt16((int)ServerCommand.CHANNEL_LIST);
    }

    public void JoinChannel(int channel, int slot)
    {
        // 4 = 2-byte id + channel byte + slot byte; the values are cast to byte, so only their low
        // 8 bits are sent (256 becomes 0).
        this.Request(4);
        this.mSendBuffer.WriteInt16((int)ServerCommand.CHANNEL_JOIN);
        this.mSendBuffer.WriteByte((byte)channel);
        this.mSendBuffer.WriteByte((byte)slot);
    }

    public void LeaveChannel(int channel)
    {
        this.Request(2);
        this.mSendBuffer.WriteInt16((int)ServerCommand.CHANNEL_LEAVE);
    }

    public void LoadPlayerInfo(int slot)
    {
        this.Request(3);
        this.mSendBuffer.WriteInt16((int)ServerCommand.LOAD_PLAYER_INFO);
        this.mSendBuffer.WriteByte((byte)slot);
    }

    public void LoadCharacterList()
    {
        this.Request(2);
        this.mSendBuffer.WriteInt16((int)ServerCommand.LOAD_PLAYER_LIST);
    }

    public void LoadPlayerSlots()
    {
        this.Request(2);
        this.mSendBuffer.WriteInt16((int)ServerCommand.LOAD_PLAYER_SLOT);
    }

    public void LoadAppearanceDefault()
    {
        this.Request(2);
        this.mSendBuffer.WriteInt16((int)ServerCommand.LOAD_APPEARANCE_DEFAULTS);
    }

    public void LoadAppearanceColor()
    {
        this.Request(2);
        this.mSendBuffer.WriteInt16((int)ServerCommand.LOAD_APPEARANCE_COLOR);
    }

    public void CreatePlayer(PacketCreatePlayer player)
    {
        // Space is the 2-byte id plus the marshalled size of PacketCreatePlayer.
        this.Request(2 + Packet.SizeOfStructure<PacketCreatePlayer>());
        this.mSendBuffer.WriteInt16((int)ServerCommand.CREATE_PLAYER);
        this.mSendBuffer.WriteStructure(player);
    }

    public void DeletePlayer(int slot)
    {
        this.Request(3);
        this.mSendBuffer.WriteInt16((int)ServerCommand.DELETE_PLAYER);
        this.mSendBuffer.WriteByte((byte)slot);
    }

    public void UnlockPlayerSlot(int slot)
    {
        this.Request(3);
        this.mSendBuffer.WriteInt16((int)ServerCommand.UNLOCK_PLAYER_SLOT);
        this.mSendBuffer.WriteByte((byte)slot);
    }

    /// <summary>
    /// Handshake reply: it needs 304 bytes, made of an Int64 server tick (8), an Int16 mode (2), an
    /// Int32 state (4) and a 290-byte message. Shorter input returns so the next read can add to
    /// it.
    /// </summary>
    private void OnActive(DataBuffer buffer)
    {
        if (buffer.Length < 2 + 4 + 290 + 8)
        {
            return;
        }
        Service.SystemTime.ServerStartTick = buffer.ReadInt64();
        // The client tick is taken as the server tick is read so the two can be paired.
        Service.SystemTime.ClientStartTick = Service.SystemTime.TickCount;

        int mode = buffer.ReadInt16();
        int state = buffer.ReadInt32();
        string message = buffer.ReadUTF8Bytes(290);

        // Anything received after the reply is discarded.
        buffer.Clear();

        this.mIsActive = mode == 0;

        this.mBundle.Dispatch((int)BaseGame.CommandName.NOTICE, this.mIsActive, message, state);

        if (this.mIsActive)
        {
            // Only mode 0 moves on to the channel table; otherwise OnActive stays the parser.
            this.mOnParse = this.mChannelPacketManager.Parse;
        }
    }

    /// <summary>
    /// Returns -1 when too few bytes are buffered. The length counts its own 2 bytes: with 2
    /// channels it is 2 + 2 (player max) + 1 (count) + 2×2 = 9, so after reading it 7 more bytes
    /// must be present.
    /// </summary>
    private int OnListChannel(DataBuffer buffer)
    {
        if (buffer.ReadLength < 2)
        {
            return -1;
        }

        var length = this.mRecvBuffer.ReadInt16();

        if (buffer.ReadLength + 2 < length)
        {
            return -1;
        }

        this.mPlayerMax = this.mRecvBuffer.ReadInt16();
        this.mChannelMax = this.mRecvBuffer.ReadByte();
        this.mChannelOnline = new int[this.mChannelMax];

        for (var i = 0; i < this.mChannelMax; ++i)
        {
            this.mChannelOnline[i] = this.mRecvBuffer.ReadInt16();
        }

        this.mPacketEvent.ListChannel(this.mChannelOnline, this.mChannelMax, this.mPlayerMax);

        return length;
    }

    /// <summary>
    /// Reads a 4-byte Int32 without a length check; the table entry registers 4, the size it reads.
    /// </summary>
    private int OnPlayerSlotAmount(DataBuffer buffer)
    {
        var value = this.mRecvBuffer.ReadInt32();

        this.mPacketEvent.PlayerSlotAmount(value);

        return 4;
    }

    /// <summary>
    /// Reads 66 bytes: channel, slot, an Int16 result (0 means joined), an Int16 state (non-zero
    /// sets the flag) and a 60-byte message.
    /// </summary>
    private int OnJoinChannel(DataBuffer buffer)
    {
        var channel = buffer.ReadByte();
        var slot = buffer.ReadByte();
        var result = buffer.ReadInt16();
        var state = buffer.ReadInt16();
        var message = buffer.ReadUTF8Bytes(60);

        this.mChannel = result == 0 ? channel : -1;

        var flag = state == 0 ? false : true;

        this.mPacketEvent.JoinChannel(this.mChannel != -1, message, flag);

        if (this.mChannel != -1)
        {
            // On success parsing switches to the in-game table; if at least 2 more bytes arrived
            // with this reply, the new parser handles them at once and -1 is returned.
            this.mOnParse = this.mPacketManager.Parse;
            if (buffer.ReadLength >= 2)
            {
                buffer.ReadFlush();
                this.mOnParse(buffer);
                return -1;
            }
            else
            {
                return 0;
            }
        }

        return 0;
    }

    private int OnLeaveChannel(DataBuffer buffer)
    {
        this.mPacketEvent.LeaveChannel();
        return 0;
    }

    private int OnLoadPlayerInfo(DataBuffer buffer)
    {
        // Expects 288 bytes (290 - 2) before reading one PacketPlayerSlot.
        int length = 290 - 2;

        if (buffer.ReadLength < length)
        {
            return -1;
        }

        var slot = buffer.ReadStructure<PacketPlayerSlot>();

        this.mPacketEvent.LoadPlayerInfo(slot);

        return buffer.Length;
    }

    private int OnPlayerList(DataBuffer buffer)
    {
        if (buffer.ReadLength < 7)
        {
            return -1;
        }

        var info = buffer.ReadStructure<PacketPlayerList>();

        this.mPacketEvent.LoadPlayerList(info);

        return 0;
    }

    private int OnLoadPlayerSlot(DataBuffer buffer)
    {
        if (buffer.ReadLength < 2)
        {
            return -1;
        }

        // Example: a count of 3 needs 3 × 288 = 864 bytes after the count; one event is raised per
        // slot as it is read.
        var count = buffer.ReadInt16();

        for (var i = 0; i < count; ++i)
        {
            int length = 290 - 2;

            if (buffer.ReadLength < length)
            {
                return -1;
            }

            var player = buffer.ReadStructure<PacketPlayerSlot>();

            this.mPacketEvent.LoadPlayerSlot(player);
        }

        return buffer.Length;
    }

    private int OnLoadAppearanceDefault(DataBuffer data)
    {
        if (data.ReadLength < 4)
        {
            return -1;
        }

        // Layout: an Int16 gender count and an Int16 type count, then for each pair a gender byte,
        // a type byte, an Int16 count and that many Int32 ids. For example, 2 genders × 3 types
        // gives 6 records, and a record with 5 defaults needs 20 bytes after its 4-byte header.
        int genderCount = data.ReadInt16();
        int appearanceTypeCount = data.ReadInt16();

        for (var i = 0; i < genderCount; ++i)
        {
            for (var j = 0; j < appearanceTypeCount; ++j)
            {
                if (data.ReadLength < 4)
                {
                    return -1;
                }

                int gender = data.ReadByte();
                int appearanceType = data.ReadByte();
                int defaultsCount = data.ReadInt16();

                if (data.ReadLength < defaultsCount * 4)
                {
                    return -1;
                }

                int[] appearances = new int[defaultsCount];

                for (var k = 0; k < defaultsCount; ++k)
                {
                    appearances[k] = data.ReadInt32();
                }

                this.mPacketEvent.LoadAppearanceDefaults(gender, appearanceType, appearances);
            }
        }

        return data.Length;
    }

    private int OnLoadAppearanceColor(DataBuffer data)
    {
        if (data.ReadLength < 2)
        {
            return -1;
        }

        // Layout: an Int16 type count, then for each type a type byte, an Int16 count and that
        // many UInt32 colours; each record's 3-byte header is checked before it is read.
        var appearanceTypeCount = data.ReadInt16();

        for (var i = 0; i < appearanceTypeCount; ++i)
        {
            if (data.ReadLength < 3)
            {
                return -1;
            }

            int appearanceType = data.ReadByte();
            var count = data.ReadInt16();

            if (data.ReadLength < count * 4)
            {
                return -1;
            }

            var colors = new uint[count];

            for (var j = 0; j < count; ++j)
            {
                colors[j] = data.ReadUInt32();
            }

            this.mPacketEvent.LoadAppearanceColor(appearanceType, colors);
        }

        return data.Length;
    }

    private int OnCreatePlayer(DataBuffer buffer)
    {
        if (buffer.ReadLength < 1)
        {
            return -1;
        }

        int result = buffer.ReadByte();
        // Codes 3, 4 and 5 map to their own fixed texts; every other code, success included, keeps
        // this default text, so the result, not the message, tells outcomes apart.
        string message = "ระบบผิดพลาดกรุณาลองใหม่ภายหลัง";

        switch (result)
        {
        case 3:
            message = "ชื่อต้องมีจำนวน 3 ถึง 10 ตัวอักษรเท่านั้น";
            break;
        case 4:
            message = "ชื่อไม่ถูกรูปแบบ";
            break;
        case 5:
            message = "ชื่อนี้มีผู้อื่นใช้แล้ว";
            break;
        }

        this.mPacketEvent.CreatePlayer(result, message);

        return 0;
    }

    private int OnDeletePlayer(DataBuffer buffer)
    {
        if (buffer.ReadLength < 3)
        {
            return -1;
        }

        int slot = buffer.ReadByte();
        int errorState = buffer.ReadInt16();

        // Error state 0 reports success with an empty message; any other value reports failure
        // with a fixed text.
        if (errorState == 0)
        {
            this.mPacketEvent.DeletePlayer(slot, true, string.Empty);
        }
        else
        {
            this.mPacketEvent.DeletePlayer(slot, false, "ระบบเกิดข้อผิดพลาดกรุณาลองใหม่ภายหลัง");
        }

        return 0;
    }

    private int OnUnlockPlayerSlot(DataBuffer data)
    {
        // Needs the 6 bytes registered for this command before reading PacketUnlockPlayerSlot.
        if (data.ReadLength < 6)
        {
            return -1;
        }

        this.mPacketEvent.UnlockPlayerSlot(data.ReadStructure<PacketUnlockPlayerSlot>());

        return 0;
    }
}
}
