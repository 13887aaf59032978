// Stand-in for the SendGrid v3 Web API on loopback: files each request's body in outbox/ and answers 202.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace SendGrid
{
    public static class SendGridServer
    {
        public static void Start(string prefix)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Directory.CreateDirectory("outbox");
            Task.Run(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    var id = Guid.NewGuid().ToString("N");
                    File.WriteAllText("outbox/" + id + ".json", new StreamReader(context.Request.InputStream).ReadToEnd());
                    // Answers 202 to any request, whatever its key, path or body, unlike the real
                    // API, which rejects a bad key.
                    context.Response.StatusCode = 202;
                    context.Response.Headers["X-Message-Id"] = id;
                    context.Response.Close();
                }
            });
        }
    }
}
