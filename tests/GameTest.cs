/*
 * Serves as the base class for the scene tests. Its constructor resets the fake Engine and the
 * game's static state and sends Console output into a StringWriter. Its helpers load scenes,
 * advance frames or seconds, send button messages, read text and panel positions, and count logged
 * lines. VerifyServer answers purchase verification posts over loopback HTTP so purchases can
 * complete inside a test. All of this state is static or process-wide, so tests run one at a time.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Prime31;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a new install, with the scenes the start builds.
public abstract class GameTest
{
    /// <summary>
    /// Holds all console output since this test's constructor ran; Logged searches it.
    /// </summary>
    readonly StringWriter log = new StringWriter();

    protected GameTest()
    {
        Engine.Reset();
        Console.SetOut(log);
        Scenes.Register();
        // The private static flag is cleared through reflection so the next InAppHandler starts as
        // on a new install.
        typeof(InAppHandler).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        InAppHandler.areAdsDisabled = false;
        AdManager.bannerView = null;
        MoPubAndroidManager.INTERSTITIAL_AD_STATE = MoPubAndroidManager.INTERSTITIAL_STATES.IDLE;
        GoogleIAB.skuDetails.Clear();
        GoogleIAB.ownedPurchases.Clear();
        Constants.InApp_PriceList.Clear();
        Constants.reset();
        Constants.hasPlayedWithPromo = false;
    }

    // As the start does: the billing object, then the menu.
    protected static MainMenu OpenMenu()
    {
        new GameObject("InAppHandler").AddComponent<InAppHandler>();
        Application.LoadLevel("Menu");
        Engine.Frame();
        Engine.Frame();
        return Find<MainMenu>("MainMenu");
    }

    protected static HudScript StartMission(int level)
    {
        Constants.Selected_Level = level;
        Application.LoadLevel("office environment");
        // A tenth of a second lets the mission scene load and start before the HUD is looked up.
        Engine.Run(0.1f);
        return Find<HudScript>("HUD");
    }

    protected static T Find<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }
    protected static string Text(string name) { return Find<TextMesh>(name).text; }
    protected static void Tap(string name, string message, object value = null) { GameObject.Find(name).SendMessage(message, value); }
    /// <summary>
    /// A panel counts as shown only when its local y is exactly 0.
    /// </summary>
    protected static bool Shown(string panel) { return GameObject.Find(panel).transform.localPosition.y == 0; }
    /// <summary>
    /// Split by a whole string gives one more piece than there are non-overlapping matches. For
    /// example, the log "a b a" split by "a" gives three pieces, so the count is 2, and an empty
    /// log gives one piece, so 0.
    /// </summary>
    protected int Logged(string text) { return log.ToString().Split(text).Length - 1; }

    // Frames until the condition holds, for answers that come over the network.
    protected static void RunUntil(Func<bool> done)
    {
        // The loop runs at most 500 frames with 10 ms sleeps, about five seconds, so the
        // listener's background thread has time to answer. The assert after the loop fails the
        // test if the condition never held.
        for (int i = 0; i < 500 && !done(); i++)
        {
            Engine.Frame();
            Thread.Sleep(10);
        }
        Assert.True(done());
    }

    protected static void Complete(string sku) { GoogleIAB.completePurchase(sku, "signature of " + sku); }

    // The game's server on loopback: verifies each purchase with the given status, naming the
    // product that was posted.
    protected sealed class VerifyServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();

        public VerifyServer(ServerConstants.ResponceStatusCodes status = ServerConstants.ResponceStatusCodes.Success)
        {
            // Port 0 lets the system pick a free port, which is read and released so HttpListener
            // can bind it. The URL ends in "/" because listener prefixes require that.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            ServerConstants.ServerURL = "http://localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(ServerConstants.ServerURL);
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context = await listener.GetContextAsync();
                    // The form field purchaseData is echoed as productId. For example, a sku "x"
                    // gets {"status":N,"message":"checked","productId":"x"}, with N the status as
                    // a number.
                    string sku = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd())["purchaseData"];
                    byte[] reply = Encoding.UTF8.GetBytes("{\"status\":" + (int)status + ",\"message\":\"checked\",\"productId\":\"" + sku + "\"}");
                    context.Response.OutputStream.Write(reply);
                    context.Response.Close();
                }
            });
        }

        /// <summary>
        /// Tests hold the server in a using so it closes before the next test sets a new ServerURL.
        /// </summary>
        public void Dispose() { listener.Close(); }
    }
}
