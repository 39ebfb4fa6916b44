// Stands in for the game's servers (theme store API, theme bundle and thumbnail downloads, remote
// config files): an HttpListener on 127.0.0.1. GET /launcherzthemestore/rest/store/module/{id}
// answers a store module computed from data/catalogue.json, after checking the request's
// X-Signature (MD5 of "GET\n{path}\n{query}\n", lower-case hex); its download and thumbnail URLs
// point back at this server. Any other GET serves the file at that path under data/; in a .json
// file (a remote config) "{server}" stands for this server's address.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class StoreServer
    {
        private const string MODULE_API = "/launcherzthemestore/rest/store/module/";

        /// <summary>
        /// The data folder: stubs/Server/data, found by walking up from the program's folder, then
        /// from the current folder.
        /// </summary>
        public static string dataPath
        {
            get { return FindData(AppContext.BaseDirectory) ?? FindData(Directory.GetCurrentDirectory()); }
        }

        /// <summary>
        /// Listens on 127.0.0.1:port (0 = a free port) and returns the base URL, without a
        /// trailing slash.
        /// </summary>
        public static string Start(int port)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            string url = "http://127.0.0.1:" + port;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url + "/");
            listener.Start();
            listener.BeginGetContext(OnContext, listener);
            return url;
        }

        private static string FindData(string start)
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "stubs", "Server", "data");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }

        private static void OnContext(IAsyncResult result)
        {
            HttpListener listener = (HttpListener)result.AsyncState;
            HttpListenerContext context = listener.EndGetContext(result);
            listener.BeginGetContext(OnContext, listener);
            HttpListenerResponse response = context.Response;
            try
            {
                string path = context.Request.Url.AbsolutePath;
                if (path.StartsWith(MODULE_API))
                {
                    AnswerModule(context, path.Substring(MODULE_API.Length));
                }
                else
                {
                    string file = Path.Combine(dataPath, Uri.UnescapeDataString(path).TrimStart('/'));
                    if (File.Exists(file) && file.EndsWith(".json"))
                    {
                        Answer(response, 200, Encoding.UTF8.GetBytes(File.ReadAllText(file).Replace("{server}", context.Request.Url.GetLeftPart(UriPartial.Authority))));
                    }
                    else if (File.Exists(file))
                    {
                        Answer(response, 200, File.ReadAllBytes(file));
                    }
                    else
                    {
                        AnswerError(response, 404, "no file " + path);
                    }
                }
            }
            catch (Exception e)
            {
                Answer(response, 500, Encoding.UTF8.GetBytes(e.Message));
            }
        }

        private static void Answer(HttpListenerResponse response, int status, byte[] body)
        {
            response.StatusCode = status;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        private static void AnswerError(HttpListenerResponse response, int status, string message)
        {
            JsonObject body = new JsonObject { ["errorCode"] = status, ["errorMsg"] = message };
            Answer(response, status, Encoding.UTF8.GetBytes(body.ToJsonString()));
        }

        /// <summary>
        /// The module's entry (its update version and child modules) and, at the top of data, each
        /// child module with its contents, as the catalogue lists them.
        /// </summary>
        private static void AnswerModule(HttpListenerContext context, string moduleId)
        {
            string raw = context.Request.RawUrl;
            int query = raw.IndexOf('?');
            string toSign = "GET\n" + (query < 0 ? raw : raw.Substring(0, query)) + "\n" + (query < 0 ? string.Empty : raw.Substring(query + 1)) + "\n";
            if (context.Request.Headers["X-Signature"] != Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(toSign))))
            {
                AnswerError(context.Response, 403, "signature mismatch");
                return;
            }
            JsonNode catalogue = JsonNode.Parse(File.ReadAllText(Path.Combine(dataPath, "catalogue.json")));
            JsonObject module = catalogue["modules"][moduleId] as JsonObject;
            if (module == null)
            {
                AnswerError(context.Response, 404, "no module " + moduleId);
                return;
            }
            string baseUrl = context.Request.Url.GetLeftPart(UriPartial.Authority) + "/";
            JsonArray children = new JsonArray();
            JsonObject data = new JsonObject();
            data[moduleId] = new JsonObject { ["moduleId"] = moduleId, ["updateversion"] = module["version"].GetValue<int>(), ["childmodules"] = children };
            foreach (var list in (JsonObject)module["lists"])
            {
                children.Add(new JsonObject { ["moduleId"] = list.Key, ["moduleName"] = list.Value["name"].GetValue<string>() });
                JsonArray contents = new JsonArray();
                foreach (JsonNode id in (JsonArray)list.Value["items"])
                {
                    contents.Add(new JsonObject { ["contentInfo"] = Content(catalogue["items"][id.GetValue<string>()], id.GetValue<string>(), baseUrl) });
                }
                data[list.Key] = new JsonObject { ["moduleId"] = list.Key, ["moduleName"] = list.Value["name"].GetValue<string>(), ["contents"] = contents };
            }
            JsonObject answer = new JsonObject { ["errorCode"] = 0, ["data"] = data };
            Answer(context.Response, 200, Encoding.UTF8.GetBytes(answer.ToJsonString()));
        }

        /// <summary>
        /// One item: its package name, price and pay type, its bundle's URL and MD5, and its
        /// thumbnail's URL.
        /// </summary>
        private static JsonObject Content(JsonNode item, string id, string baseUrl)
        {
            string bundle = "bundles/" + id + ".zip";
            return new JsonObject
            {
                ["pkgname"] = "com.solitaire." + id,
                ["preview"] = baseUrl + "thumbs/" + id + ".png",
                ["downurl"] = baseUrl + bundle,
                ["paytype"] = item["paytype"].GetValue<int>(),
                ["price"] = item["price"].ToString(),
                ["versionName"] = Convert.ToHexStringLower(MD5.HashData(File.ReadAllBytes(Path.Combine(dataPath, bundle)))),
                ["versionNumber"] = item["version"].GetValue<int>()
            };
        }
    }
}
