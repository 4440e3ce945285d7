/*
 * Checks how the game handles server answers by routing its HTTP traffic to a small in-process
 * responder that returns fixed bodies. A Replier points the http_proxy environment variable at its
 * own loopback port while it is alive and puts the earlier value back on Dispose, so each test
 * wraps its requests in a using block. The bodies cover news with presents and offers, text that
 * isn't JSON, empty answers, an image fetch that returns text, and signup and leaderboard replies
 * that don't parse.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// How the game takes what the server answers: news branches and sales, replies that don't parse.
/// </summary>
public class ServerReplyTests : GameTest
{
    private const string News = "Canvas/NewsBoard/Scroll/List/News(Clone)";
    private const string User = "Canvas/UserPanel/";

    /// <summary>
    /// Stands in the proxy's place and answers every request with the given bodies in turn, the
    /// last one repeated.
    /// </summary>
    private sealed class Replier : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free loopback port, which is read back after Start.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// The proxy setting from before the Replier took over, put back on Dispose; it may be
        /// null.
        /// </summary>
        private readonly string proxy = Environment.GetEnvironmentVariable("http_proxy");

        public Replier(params string[] bodies)
        {
            listener.Start();
            // Points http_proxy at this listener, so any client that honours the variable sends
            // its requests here.
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            // Runs on a background thread so it never keeps the process alive. Stopping the
            // listener in Dispose makes AcceptTcpClient throw SocketException, which ends the
            // loop.
            new Thread(() =>
            {
                try
                {
                    // The i-th connection gets body i, and once the list runs out the last body
                    // repeats. With bodies A and B, a third request gets B again.
                    for (int i = 0; ; i++)
                    {
                        // Handles one request per connection: the client is closed after each
                        // answer, in line with the Connection: close header.
                        using (var client = listener.AcceptTcpClient())
                        {
                            Answer(client.GetStream(), bodies[Math.Min(i, bodies.Length - 1)]);
                        }
                    }
                }
                catch (SocketException)
                {
                }
            }) { IsBackground = true }.Start();
        }

        private static void Answer(NetworkStream stream, string body)
        {
            var request = new StringBuilder();
            // Reads the request head one byte at a time until the blank line that ends the HTTP
            // headers.
            while (!request.ToString().Contains("\r\n\r\n"))
            {
                request.Append((char)stream.ReadByte());
            }
            // Lowercasing makes the header search case-insensitive.
            var head = request.ToString().ToLowerInvariant();
            var at = head.IndexOf("content-length:");
            if (at >= 0)
            {
                // 15 is the length of "content-length:", and the number runs to the next carriage
                // return. For "content-length: 42" this parses 42, and 42 body bytes are then read
                // and dropped.
                int length = int.Parse(head.Substring(at + 15, head.IndexOf('\r', at) - at - 15).Trim());
                for (int i = 0; i < length; i++)
                {
                    stream.ReadByte();
                }
            }
            // Content-Length counts UTF-8 bytes, not characters, so bodies with non-ASCII text get
            // the right length.
            var bytes = Encoding.UTF8.GetBytes(body);
            var reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(reply, 0, reply.Length);
            stream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            // Stopping the listener ends the accept thread, and then the earlier proxy value is
            // restored.
            listener.Stop();
            Environment.SetEnvironmentVariable("http_proxy", proxy);
        }
    }

    [Fact]
    public void OrdinaryGiftIsSignedItsLinkOpensAndEveryOfferSetsItsSalePrice()
    {
        const string page = "http://www.game-server.example/page";
        StartPlaying();
        // Item 0 is the offer entry, so the presents start at item 1: 30 coins, a link with no
        // coins, and 40 coins with a link. The offers are 10% on Coin_2 and 50% on Coin_5.
        using (new Replier("{\"present\":[" +
            "{\"title\":\"t\",\"presentId\":21,\"gift\":30,\"presentType\":\"ordinary\",\"description\":\"d\"}," +
            "{\"title\":\"l\",\"presentId\":22,\"gift\":0,\"presentType\":\"ordinary\",\"description\":\"d\",\"externalUrl\":\"" + page + "\"}," +
            "{\"title\":\"c\",\"presentId\":23,\"gift\":40,\"presentType\":\"ordinary\",\"description\":\"d\",\"externalUrl\":\"" + page + "\"}]," +
            "\"off\":[{\"title\":\"o\",\"description\":\"d\",\"percentage\":10,\"packageCode\":\"Coin_2\"}," +
            "{\"title\":\"o\",\"description\":\"d\",\"percentage\":50,\"packageCode\":\"Coin_5\"}]}"))
        {
            Host.Run("focus");
            Host.Wait(1);
            // Item 1 adds 30 (100 to 130) and signs its present id 21.
            Tap(News + "[1]/Button");
            Assert.Equal(130, Coins);
            Assert.True(MainData.IsCoinIdSigned(21));
            Tap(News + "[2]/Button");
            Assert.Contains(page, EngineHost.OpenedUrls);
            // Two taps on item 3 pay its 40 only once: 130 + 40 = 170.
            Tap(News + "[3]/Button");
            Tap(News + "[3]/Button");
            Assert.Equal(170, Coins);
            Tap("Canvas/NewsBoard/Close");

            // Refetching shows item 1 off and no longer a button. Item 0 then opens the shop with
            // each offer's sale price and percentage.
            Host.Run("focus");
            Host.Wait(1);
            var screen = Screen;
            Assert.Contains(Line(News + "[1]/Button", "button-off"), screen);
            Assert.DoesNotContain("button " + News + "[1]/Button", screen);
            Tap(News + "[0]/Button");
            Host.Wait(1);
            screen = Screen;
            Assert.Contains(Line("Canvas/Purchase/Sale2/Price", Fa("تومان") + "1800"), screen);
            Assert.Contains(Line("Canvas/Purchase/Sale5/Price", Fa("تومان") + "10000"), screen);
            Assert.Contains(Line("Canvas/Purchase/Sale5/Percent", "50%"), screen);
        }
    }

    [Fact]
    public void NewsThatDoesNotParseHidesTheBoard()
    {
        StartPlaying();
        // A body that isn't JSON must leave no news board, and the pack list stays usable.
        using (new Replier("{\"present\": not json"))
        {
            Host.Run("focus");
            Host.Wait(3);
            Assert.DoesNotContain("Canvas/NewsBoard", Screen);
            Assert.Contains("button " + Pack(0), Screen);
        }
    }

    [Fact]
    public void NewsWithNothingToShowEndsTheCheckAndABillboardThatDoesNotLoadStopsItsSpinner()
    {
        StartPlaying();
        var notification = Host.Find("Canvas/Notification").GetComponent<NotificationPanel>();
        var billboard = "{\"present\":[{\"title\":\"t\",\"presentId\":1,\"presentType\":\"ordinary\"," +
            "\"description\":\"d\",\"imageUrl\":\"http://www.game-server.example/news.png\"}]}";
        // Bodies are used in request order with the last one repeating, so the image fetch after
        // the billboard reply gets text that isn't an image.
        using (new Replier("", "{}", "{}", billboard, "not an image"))
        {
            // An empty reply and then an empty object both show no board.
            Host.Run("focus");
            Host.Wait(1);
            Assert.DoesNotContain("Canvas/NewsBoard", Screen);
            Host.Run("focus");
            Host.Wait(1);
            // A check started directly must end with IsChecking false when the reply has nothing
            // to show.
            MainData.Ins.StartCoroutine(notification.CheckForServerMessage(30, GameManager.cryptKey, GameManager.serverIP));
            Host.Wait(1);
            Assert.False(notification.IsChecking);
            Assert.DoesNotContain("Canvas/NewsBoard", Screen);
            Assert.Contains("button " + Pack(0), Screen);

            Host.Run("focus");
            Host.Wait(1);
            // The entry keeps its title, its billboard has an empty image name, and its loading
            // spinner is off after the failed load.
            Assert.Contains(Line(News + "[0]/Title", "t"), Screen);
            Assert.Contains("image  " + News + "[0]/Billboard", Screen);
            Assert.False(Host.Find(News + "[0]/Loading").activeSelf);
        }
    }

    [Fact]
    public void SignupAndLeaderboardRepliesThatDoNotParseAreSaid()
    {
        StartPlaying();
        Tap("Canvas/MainMenu/LeaderBoard");
        Host.Wait(1);
        Host.Type(User + "Name", "reader");
        // A signup reply that doesn't parse shows the try-again line together with the
        // no-connection line.
        using (new Replier("not json"))
        {
            Tap(User + "Commit");
            Host.Wait(1);
            Assert.Contains(Line(User + "Message", Fa("لطفا دوباره سعی کنید") + " | " + Fa("شما به اینترنت متصل نیستید")), Screen);
        }
        // Signup succeeds with user id 5. The next reply doesn't parse, which shows the data-error
        // message and removes the commit button.
        using (new Replier("{\"userId\":5}", "not json"))
        {
            Tap(User + "Commit");
            Host.Wait(1);
            Assert.Contains(Line(User + "Message", Fa("اشکال در داده دریافت شده از سرور")), Screen);
            Assert.DoesNotContain("button " + User + "Commit", Screen);
        }
    }
}
