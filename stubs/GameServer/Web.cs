// Stand-in backend: the web side (login and Facebook register endpoints, patch files served from the data folder).
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

namespace GameServer
{
    /// <summary>
    /// Answers HTTP requests on one listener, sharing the Store with the game side, whose methods
    /// take its own lock. Start opens the listener and a background thread that hands each accepted
    /// request to the thread pool. Stop closes the listener, which makes GetContext throw and ends
    /// that thread, then waits up to two seconds for it. Handle picks the handler by method and
    /// path: POST login, Facebook sign-up and e-mail forms get an anonymous object serialized as
    /// JSON, whose "error" is 0 on success. GET under PatchPath reads the file at that relative
    /// path under the full data folder. Any other request gets 404, an exception gets 500, and the
    /// response is closed either way.
    /// </summary>
    public class WebServer
    {
        public const string LoginPath = "/skyroute/web/game/login/";
        public const string RegisterFacebookPath = "/skyroute/web/game/registerfb/";
        public const string RegisterPath = "/skyroute/web/game/register/";
        public const string ForgotPasswordPath = "/app/web/game/forgotpassword/";
        public const string ResendEmailPath = "/app/web/game/resendemail/";
        public const string PatchPath = "/patch/";

        readonly Store mStore;
        readonly string mDataFolder;
        readonly HttpListener mListener = new HttpListener();
        Thread mThread;

        public WebServer(Store store, string dataFolder, string address, int port)
        {
            mStore = store;
            mDataFolder = Path.GetFullPath(dataFolder);
            mListener.Prefixes.Add("http://" + address + ":" + port + "/");
        }

        public void Start()
        {
            mListener.Start();
            mThread = new Thread(Run) { IsBackground = true, Name = "GameServer.Web" };
            mThread.Start();
        }

        public void Stop()
        {
            try { mListener.Stop(); mListener.Close(); } catch (ObjectDisposedException) { }
            if (mThread != null) mThread.Join(2000);
        }

        void Run()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = mListener.GetContext(); }
                catch (Exception) { return; }   // stopped
                // Requests are short (a file or a JSON answer): each one goes to the thread pool.
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                string path = context.Request.Url.AbsolutePath;
                if (context.Request.HttpMethod == "POST" && path == LoginPath)
                    Json(response, Login(ReadForm(context.Request)));
                else if (context.Request.HttpMethod == "POST" && path == RegisterFacebookPath)
                    Json(response, RegisterFacebook(ReadForm(context.Request)));
                else if (context.Request.HttpMethod == "POST" && (path == RegisterPath || path == ForgotPasswordPath || path == ResendEmailPath))
                    Json(response, Mail(path, ReadForm(context.Request)));
                else if (context.Request.HttpMethod == "GET" && path.StartsWith(PatchPath, StringComparison.Ordinal))
                    ServeFile(response, Uri.UnescapeDataString(path.Substring(PatchPath.Length)));
                else
                    response.StatusCode = 404;
            }
            catch (Exception e)
            {
                Console.WriteLine("GameServer web: " + e.Message);
                response.StatusCode = 500;
            }
            try { response.Close(); } catch (Exception) { }
        }

        static NameValueCollection ReadForm(HttpListenerRequest request)
        {
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                return HttpUtility.ParseQueryString(reader.ReadToEnd());
        }

        /// <summary>
        /// The login form (version, email, password, id_type) or the Facebook one (version, id_type,
        /// fb_id): an account for the email and a non-empty password, or for a registered Facebook id.
        /// </summary>
        object Login(NameValueCollection form)
        {
            string fbId = form["fb_id"];
            Account account;
            if (!string.IsNullOrEmpty(fbId))
            {
                if (!mStore.IsFacebookRegistered(fbId))
                    return new { error = 2, message = "Facebook account not registered" };
                account = mStore.SignIn("fb:" + fbId);
            }
            else
            {
                string email = form["email"];
                if (string.IsNullOrEmpty(email))
                    return new { error = 1, message = "Please enter your email" };
                if (string.IsNullOrEmpty(form["password"]))
                    return new { error = 1, message = "Please enter your password" };
                account = mStore.SignIn(email);
            }
            return new { error = 0, account_id = account.Id, auth_password = account.AuthPassword };
        }

        /// <summary>fb_id and alpha_code: the alpha-test gate stays closed, every code is refused.</summary>
        object RegisterFacebook(NameValueCollection form)
        {
            return new { error = 1, message = "Invalid alpha code" };
        }

        /// <summary>
        /// The e-mail forms (email, and a password for sign-up): sign-up takes an email nobody uses; the reset and
        /// the resent confirmation go to an email the store knows. The mail itself is not sent.
        /// </summary>
        object Mail(string path, NameValueCollection form)
        {
            string email = form["email"];
            if (string.IsNullOrEmpty(email))
                return new { error = 1, message = "Please enter your email" };
            if (path == RegisterPath)
            {
                if (string.IsNullOrEmpty(form["password"]))
                    return new { error = 1, message = "Please enter your password" };
                if (!mStore.Register(email))
                    return new { error = 2, message = "The email " + email + " is already registered" };
                return new { error = 0, message = "A confirmation e-mail was sent to " + email };
            }
            if (!mStore.IsRegistered(email))
                return new { error = 3, message = "No account uses the email " + email };
            if (path == ForgotPasswordPath)
                return new { error = 0, message = "A password reset e-mail was sent to " + email };
            return new { error = 0, message = "The confirmation e-mail was sent again to " + email };
        }

        static void Json(HttpListenerResponse response, object value)
        {
            byte[] body = JsonSerializer.SerializeToUtf8Bytes(value);
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        /// <summary>The file at that path under the data folder; 404 when missing or outside the folder.</summary>
        void ServeFile(HttpListenerResponse response, string relative)
        {
            string root = mDataFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? mDataFolder : mDataFolder + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(mDataFolder, relative));
            if (!full.StartsWith(root, StringComparison.Ordinal) || !File.Exists(full))
            {
                response.StatusCode = 404;
                return;
            }
            byte[] body = File.ReadAllBytes(full);
            response.ContentType = "application/octet-stream";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
