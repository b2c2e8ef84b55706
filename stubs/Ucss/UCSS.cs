// Stand-in for the UCSS web service library (namespace Ucss): UCSS.HTTP.GetUTF8String does a real HttpClient GET
// (or reads a file:// URL) on a background task, with its timeout, and calls back inside the frame loop (Engine.Post).
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Ucss
{
    public delegate void EventHandlerHTTPUTF8String(string text, string transactionId);
    public delegate void EventHandlerServiceError(string error, string transactionId);
    public delegate void EventHandlerServiceTimeOut(string transactionId);

    public static class UCSS
    {
        public static class HTTP
        {
            static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
            static int generation; // answers of requests made before Engine.Reset are dropped

            static HTTP() { Engine.onReset += () => Interlocked.Increment(ref generation); }

            public static string GetUTF8String(string url, EventHandlerHTTPUTF8String onOk, EventHandlerServiceError onError,
                EventHandlerServiceTimeOut onTimeOut, int timeoutSeconds)
            {
                string transactionId = Guid.NewGuid().ToString("N");
                int gen = generation;
                Action<Action> deliver = a => Engine.Post(() => { if (gen == generation) a(); });
                Task.Run(async () => {
                    using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds))) {
                        try {
                            string text;
                            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) {
                                text = await File.ReadAllTextAsync(new Uri(url).LocalPath, Encoding.UTF8, cts.Token);
                            } else {
                                using (HttpResponseMessage res = await client.GetAsync(url, cts.Token)) {
                                    if (!res.IsSuccessStatusCode) throw new HttpRequestException((int)res.StatusCode + " " + res.ReasonPhrase);
                                    text = Encoding.UTF8.GetString(await res.Content.ReadAsByteArrayAsync(cts.Token));
                                }
                            }
                            if (onOk != null) deliver(() => onOk(text, transactionId));
                        } catch (Exception) when (cts.IsCancellationRequested) {
                            if (onTimeOut != null) deliver(() => onTimeOut(transactionId));
                        } catch (Exception e) {
                            if (onError != null) deliver(() => onError(e.Message, transactionId));
                        }
                    }
                });
                return transactionId;
            }
        }
    }
}
