// Replacement for Bing's SOAP API 2.2 (Search with the Image source), on 127.0.0.1: it finds the pictures of a
// folder whose file names hold every word of the query, answers them a page at a time by the request's Offset
// and Count with the Total, and serves each picture and a thumbnail of it.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace ServerReplacements
{
    /// <summary>
    /// Unlike Bing, which searches the web, this server answers only with the files in its folder
    /// whose names, ignoring case, contain every word of the query. An empty query gets no results.
    /// The results are sorted by file name, and each thumbnail is made from the file itself.
    /// </summary>
    public sealed class BingServer : LocalServer
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Search = "http://schemas.microsoft.com/LiveSearch/2008/03/Search";
        private readonly string folder;

        public BingServer(string folder)
        {
            this.folder = folder;
        }

        public string Url
        {
            get { return BaseUrl + "soap.asmx"; }
        }

        protected override void Handle(HttpListenerContext context)
        {
            var path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            if (context.Request.HttpMethod == "POST")
                Answer(context, 200, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(Respond(XDocument.Parse(Encoding.UTF8.GetString(ReadBody(context)))).ToString()));
            else if (path.StartsWith("/pictures/", StringComparison.Ordinal) && File.Exists(Picture(path)))
                Answer(context, 200, "image/jpeg", File.ReadAllBytes(Picture(path)));
            else if (path.StartsWith("/thumbnails/", StringComparison.Ordinal) && File.Exists(Picture(path)))
                Answer(context, 200, "image/jpeg", Thumbnail(Picture(path)));
            else
                Answer(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
        }

        private string Picture(string path)
        {
            return Path.Combine(folder, Path.GetFileName(path));
        }

        private XDocument Respond(XDocument request)
        {
            var parameters = request.Descendants(Search + "parameters").First();
            var query = (string)parameters.Element(Search + "Query") ?? "";
            var image = parameters.Element(Search + "Image");
            var offset = image == null ? 0 : (int?)image.Element(Search + "Offset") ?? 0;
            var count = image == null ? 10 : (int?)image.Element(Search + "Count") ?? 10;
            var words = query.ToLowerInvariant().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var found = words.Length == 0 ? new string[0] : Directory.GetFiles(folder).Select(Path.GetFileName)
                .Where(f => words.All(w => Path.GetFileNameWithoutExtension(f).ToLowerInvariant().Contains(w))).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            var results = found.Skip(offset).Take(count).Select(f =>
            {
                var result = new XElement(Search + "ImageResult",
                    new XElement(Search + "Title", Path.GetFileNameWithoutExtension(f)),
                    new XElement(Search + "MediaUrl", BaseUrl + "pictures/" + Uri.EscapeDataString(f)),
                    new XElement(Search + "Url", BaseUrl + "pictures/" + Uri.EscapeDataString(f)));
                var info = Info(Path.Combine(folder, f));
                if (info != null)
                    result.Add(new XElement(Search + "Width", info.Value.Width), new XElement(Search + "Height", info.Value.Height));
                result.Add(new XElement(Search + "Thumbnail", new XElement(Search + "Url", BaseUrl + "thumbnails/" + Uri.EscapeDataString(f))));
                return result;
            });
            return new XDocument(new XElement(Soap + "Envelope", new XElement(Soap + "Body",
                new XElement(Search + "SearchResponse", new XElement(Search + "parameters",
                    new XElement(Search + "Version", "2.2"),
                    new XElement(Search + "Image",
                        new XElement(Search + "Total", found.Length.ToString(CultureInfo.InvariantCulture)),
                        new XElement(Search + "Offset", offset.ToString(CultureInfo.InvariantCulture)),
                        new XElement(Search + "Results", results)))))));
        }

        private static ImageInfo? Info(string file)
        {
            using (var stream = File.OpenRead(file))
                return ImageInfo.FromStream(stream);
        }

        /// <summary>
        /// The picture scaled down to at most 160 pixels a side, as a JPEG.
        /// </summary>
        private static byte[] Thumbnail(string file)
        {
            ImageResult picture;
            using (var stream = File.OpenRead(file))
                picture = ImageResult.FromStream(stream, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            var scale = Math.Min(1.0, 160.0 / Math.Max(picture.Width, picture.Height));
            int width = Math.Max(1, (int)(picture.Width * scale)), height = Math.Max(1, (int)(picture.Height * scale));
            var data = new byte[width * height * 4];
            for (var y = 0; y < height; y++)
                for (var x = 0; x < width; x++)
                    Array.Copy(picture.Data, 4 * ((int)(y / scale) * picture.Width + (int)(x / scale)), data, 4 * (y * width + x), 4);
            using (var output = new MemoryStream())
            {
                new ImageWriter().WriteJpg(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, output, 85);
                return output.ToArray();
            }
        }
    }
}
