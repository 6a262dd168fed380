// BloggerStub: a stand-in for Blogger's feed server (www.blogger.com/feeds) and Google's ClientLogin sign-in
// (www.google.com/accounts/ClientLogin), neither of which can be reached here, so that the project's own code runs
// with its real addresses. It is an HTTPS proxy on 127.0.0.1:PORT (the client sets HTTPS_PROXY=http://127.0.0.1:PORT):
// it answers CONNECT and serves the tunnel over TLS with a self-signed certificate for both hosts, made at start and
// written as PEM to CERT_FILE (the client sets SSL_CERT_FILE to it). It serves the one account in account.xml beside
// it, kept in memory and never written back. Usage: BloggerStub PORT CERT_FILE
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace BloggerStub {
    class Request {
        public string Method;
        public string Path;
        public Dictionary<string, string> Query;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string Body;
    }

    static class Program {
        private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        private static readonly XNamespace App = "http://purl.org/atom/app#";
        private const string LabelScheme = "http://www.blogger.com/atom/ns#";
        private const string FeedsUri = "https://www.blogger.com/feeds/";

        private static readonly object _Lock = new object();
        private static readonly HashSet<string> _Tokens = new HashSet<string>();
        private static XElement _Account;

        static void Main(string[] args) {
            _Account = XElement.Load(Path.Combine(AppContext.BaseDirectory, "account.xml"));
            var cert = CreateCertificate();
            File.WriteAllText(args[1], cert.ExportCertificatePem());
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            while (true) {
                var client = listener.AcceptTcpClient();
                Task.Run(() => Serve(client, cert));
            }
        }

        private static X509Certificate2 CreateCertificate() {
            var request = new CertificateRequest("CN=Blogger stand-in", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddDnsName("www.blogger.com");
            names.AddDnsName("www.google.com");
            request.CertificateExtensions.Add(names.Build());
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        }

        private static void Serve(TcpClient client, X509Certificate2 cert) {
            using (client) {
                try {
                    var plain = client.GetStream();
                    var connect = ReadRequest(plain);
                    if (connect == null || connect.Method != "CONNECT") return;
                    var host = connect.Path.Split(':')[0];
                    Write(plain, "HTTP/1.1 200 Connection Established\r\n\r\n");
                    using (var tls = new SslStream(plain)) {
                        tls.AuthenticateAsServer(cert);
                        Request request;
                        while ((request = ReadRequest(tls)) != null) {
                            var (status, type, body) = Handle(host, request);
                            var bytes = Encoding.UTF8.GetBytes(body);
                            Write(tls, $"HTTP/1.1 {status} {(HttpStatusCode)status}\r\nContent-Type: {type}\r\nContent-Length: {bytes.Length}\r\n\r\n");
                            tls.Write(bytes);
                        }
                    }
                } catch (IOException) {
                } catch (Exception e) {
                    Console.Error.WriteLine(e);
                }
            }
        }

        private static void Write(Stream stream, string text) {
            stream.Write(Encoding.ASCII.GetBytes(text));
        }

        /// <summary>Reads one request's line, headers and body; null when the connection is closed.</summary>
        private static Request ReadRequest(Stream stream) {
            var head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n")) {
                int b = stream.ReadByte();
                if (b < 0) return null;
                head.Append((char)b);
            }
            var lines = head.ToString().Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
            var first = lines[0].Split(' ');
            var target = first[1].Split('?', 2);
            var request = new Request { Method = first[0], Path = target[0], Query = ParseForm(target.Length > 1 ? target[1] : "") };
            foreach (var line in lines.Skip(1)) {
                var pair = line.Split(':', 2);
                request.Headers[pair[0].Trim()] = pair[1].Trim();
            }
            if (request.Headers.TryGetValue("Expect", out var expect) && expect == "100-continue") {
                Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
            }
            var body = new byte[request.Headers.TryGetValue("Content-Length", out var length) ? int.Parse(length) : 0];
            stream.ReadExactly(body);
            request.Body = Encoding.UTF8.GetString(body).TrimStart('\uFEFF');
            return request;
        }

        private static Dictionary<string, string> ParseForm(string text) {
            return text.Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Split('=', 2))
                .ToDictionary(x => x[0], x => Uri.UnescapeDataString(x.Length > 1 ? x[1].Replace('+', ' ') : ""));
        }

        private static (int, string, string) Handle(string host, Request request) {
            if (host == "www.google.com" && request.Method == "POST" && request.Path == "/accounts/ClientLogin") {
                return Login(ParseForm(request.Body));
            }
            if (host != "www.blogger.com" || !request.Path.StartsWith("/feeds/")) {
                return (404, "text/plain", "Not found");
            }
            lock (_Lock) {
                if (!request.Headers.TryGetValue("Authorization", out var auth)
                    || !_Tokens.Contains(auth.Replace("GoogleLogin auth=", ""))) {
                    return (401, "text/plain", "Authorization required");
                }
                return Feeds(request);
            }
        }

        private static (int, string, string) Login(Dictionary<string, string> form) {
            // Any non-empty Email and Passwd sign in here, unlike Google's ClientLogin, which
            // checks them against the account.
            if (string.IsNullOrEmpty(form.GetValueOrDefault("Email")) || string.IsNullOrEmpty(form.GetValueOrDefault("Passwd"))) {
                return (403, "text/plain", "Error=BadAuthentication\n");
            }
            var token = Guid.NewGuid().ToString("N");
            lock (_Lock) {
                _Tokens.Add(token);
            }
            return (200, "text/plain", $"SID={Guid.NewGuid():N}\nLSID={Guid.NewGuid():N}\nAuth={token}\n");
        }

        private static (int, string, string) Feeds(Request request) {
            var path = request.Path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (request.Method == "GET" && path.SequenceEqual(new[] { "feeds", "default", "blogs" })) {
                return Atom200(new XElement(Atom + "feed", new XElement(Atom + "id", "tag:blogger.com,1999:user.blogs"),
                    new XElement(Atom + "title", "Blogs"), new XElement(Atom + "updated", Now()),
                    _Account.Elements(Atom + "feed").Select(BlogEntry)));
            }
            var blog = _Account.Elements(Atom + "feed").FirstOrDefault(x => path.Length > 3 && (string)x.Element(Atom + "id") == path[1]);
            if (blog == null || path[2] != "posts" || path[3] != "default") {
                return (404, "text/plain", "Not found");
            }
            var rest = path.Skip(4).ToArray();
            if (request.Method == "GET" && (rest.Length == 0 || rest[0] == "-")) {
                return Query(blog, rest.Skip(1).Select(LabelTerm), request);
            }
            if (request.Method == "POST" && rest.Length == 0) {
                var post = new XElement(Atom + "entry", new XElement(Atom + "id",
                    blog.Elements(Atom + "entry").Select(x => (long)x.Element(Atom + "id")).DefaultIfEmpty(0).Max() + 1));
                Store(post, XElement.Parse(request.Body));
                blog.Add(post);
                return (201, "application/atom+xml", PostEntry(blog, post).ToString());
            }
            var found = blog.Elements(Atom + "entry").FirstOrDefault(x => rest.Length == 1 && (string)x.Element(Atom + "id") == rest[0]);
            if (found == null) {
                return (404, "text/plain", "Not found");
            }
            if (request.Method == "PUT") {
                Store(found, XElement.Parse(request.Body));
                return Atom200(PostEntry(blog, found));
            }
            if (request.Method == "DELETE") {
                found.Remove();
                return (200, "text/plain", "");
            }
            return (405, "text/plain", "Method not allowed");
        }

        /// <summary>A label segment of a query path, either "term" or "{scheme}term".</summary>
        private static string LabelTerm(string segment) {
            var label = Uri.UnescapeDataString(segment);
            return label.StartsWith("{") ? label.Substring(label.IndexOf('}') + 1) : label;
        }

        private static (int, string, string) Query(XElement blog, IEnumerable<string> labels, Request request) {
            var posts = blog.Elements(Atom + "entry");
            if (request.Headers.TryGetValue("If-Modified-Since", out var since)
                && !posts.Any(x => Date(x, "updated") > Parse(since))) {
                return (304, "text/plain", "");
            }
            var query = request.Query;
            posts = posts.Where(x => labels.All(label => Labels(x).Contains(label)));
            if (query.TryGetValue("q", out var words)) {
                posts = posts.Where(x => words.Split(' ', StringSplitOptions.RemoveEmptyEntries).All(word =>
                    ((string)x.Element(Atom + "title") + " " + (string)x.Element(Atom + "content")).Contains(word, StringComparison.OrdinalIgnoreCase)));
            }
            var author = _Account.Element(Atom + "author");
            if (query.TryGetValue("author", out var name) && name != (string)author.Element(Atom + "name") && name != (string)author.Element(Atom + "email")) {
                posts = Enumerable.Empty<XElement>();
            }
            if (query.TryGetValue("title", out var title)) {
                posts = query.GetValueOrDefault("title-exact") == "true"
                    ? posts.Where(x => (string)x.Element(Atom + "title") == title)
                    : posts.Where(x => ((string)x.Element(Atom + "title")).Contains(title));
            }
            if (query.TryGetValue("published-min", out var min)) {
                var from = Parse(min);
                posts = posts.Where(x => Date(x, "published") >= from);
            }
            if (query.TryGetValue("published-max", out var max)) {
                var to = Parse(max);
                posts = posts.Where(x => Date(x, "published") < to);
            }
            var start = query.TryGetValue("start-index", out var index) ? int.Parse(index) : 1;
            var count = query.TryGetValue("max-results", out var results) ? int.Parse(results) : 25;
            var id = (string)blog.Element(Atom + "id");
            return Atom200(new XElement(Atom + "feed", new XElement(Atom + "id", "tag:blogger.com,1999:blog-" + id + ".posts"),
                new XElement(Atom + "title", (string)blog.Element(Atom + "title")), new XElement(Atom + "updated", Now()),
                Link("self", "application/atom+xml", FeedsUri + id + "/posts/default"),
                posts.OrderByDescending(x => Date(x, "published")).Skip(start - 1).Take(count).Select(x => PostEntry(blog, x))));
        }

        /// <summary>Keeps what the client may set on a post, as the sent entry has it.</summary>
        private static void Store(XElement post, XElement sent) {
            var published = sent.Element(Atom + "published") ?? new XElement(Atom + "published", Now());
            var draft = sent.Descendants().Any(x => x.Name.LocalName == "draft" && x.Value == "yes");
            post.Elements().Where(x => x.Name != Atom + "id").Remove();
            post.Add(published, new XElement(Atom + "updated", Now()),
                new XElement(Atom + "title", (string)sent.Element(Atom + "title")),
                new XElement(Atom + "content", new XAttribute("type", (string)sent.Element(Atom + "content")?.Attribute("type") ?? "text"),
                    (string)sent.Element(Atom + "content")),
                sent.Elements(Atom + "category").Select(x => new XElement(Atom + "category", new XAttribute("term", (string)x.Attribute("term")))),
                draft ? new XElement(Atom + "draft", "yes") : null);
        }

        private static XElement BlogEntry(XElement blog) {
            var id = (string)blog.Element(Atom + "id");
            return new XElement(Atom + "entry", new XElement(Atom + "id", "tag:blogger.com,1999:user.blog-" + id),
                new XElement(Atom + "title", (string)blog.Element(Atom + "title")), new XElement(Atom + "updated", Now()),
                Link("self", "application/atom+xml", FeedsUri + "default/blogs/" + id),
                Link("alternate", "text/html", PageUrl(blog)),
                Link("http://schemas.google.com/g/2005#post", "application/atom+xml", FeedsUri + id + "/posts/default"),
                blog.Elements(Atom + "entry").SelectMany(Labels).Distinct().OrderBy(x => x, StringComparer.Ordinal).Select(Category));
        }

        private static XElement PostEntry(XElement blog, XElement post) {
            var id = (string)post.Element(Atom + "id");
            var uri = FeedsUri + (string)blog.Element(Atom + "id") + "/posts/default/" + id;
            var published = Date(post, "published");
            return new XElement(Atom + "entry", new XAttribute(XNamespace.Xmlns + "app", App.NamespaceName),
                new XElement(Atom + "id", "tag:blogger.com,1999:blog-" + (string)blog.Element(Atom + "id") + ".post-" + id),
                new XElement(Atom + "published", published.ToString("o")),
                new XElement(Atom + "updated", Date(post, "updated").ToString("o")),
                Labels(post).Select(Category),
                new XElement(Atom + "title", new XAttribute("type", "text"), (string)post.Element(Atom + "title")),
                new XElement(post.Element(Atom + "content")),
                Link("edit", "application/atom+xml", uri), Link("self", "application/atom+xml", uri),
                Link("alternate", "text/html", PageUrl(blog) + published.ToString("yyyy/MM/", CultureInfo.InvariantCulture) + "post-" + id + ".html"),
                new XElement(_Account.Element(Atom + "author")),
                post.Element(Atom + "draft") == null ? null : new XElement(App + "control", new XElement(App + "draft", "yes")));
        }

        private static IEnumerable<string> Labels(XElement post) {
            return post.Elements(Atom + "category").Select(x => (string)x.Attribute("term"));
        }

        private static DateTimeOffset Date(XElement post, string name) {
            return Parse((string)post.Element(Atom + name) ?? (string)post.Element(Atom + "published"));
        }

        private static DateTimeOffset Parse(string date) {
            return DateTimeOffset.Parse(date, CultureInfo.InvariantCulture);
        }

        private static string PageUrl(XElement blog) {
            return (string)blog.Elements(Atom + "link").First(x => (string)x.Attribute("rel") == "alternate").Attribute("href");
        }

        private static XElement Category(string term) {
            return new XElement(Atom + "category", new XAttribute("scheme", LabelScheme), new XAttribute("term", term));
        }

        private static XElement Link(string rel, string type, string href) {
            return new XElement(Atom + "link", new XAttribute("rel", rel), new XAttribute("type", type), new XAttribute("href", href));
        }

        private static string Now() {
            return DateTimeOffset.UtcNow.ToString("o");
        }

        private static (int, string, string) Atom200(XElement element) {
            return (200, "application/atom+xml", element.ToString());
        }
    }
}
